/*
 * Gives editor code a single handler that is found lazily in the scene, and logs whether a
 * track-piece purchase result from the backend succeeded.
 */
using Bellaria.Azure;

using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using RaceCentral.Azure.Models;
using System;
using RaceCentral.Azure;

namespace RaceCentral.Trackeditor
{
    public class TrackeditorBackendHandler : MonoBehaviour
    {
        static TrackeditorBackendHandler _instance;

        public GameObject LoadingMask;

        public static TrackeditorBackendHandler instance
        {
            get
            {
                // The first access searches the scene and caches the result; if the result is
                // null, the next access searches again.
                if (_instance == null)
                {
                    _instance = GameObject.FindObjectOfType<TrackeditorBackendHandler>();
                }
                return _instance;
            }
        }

        public void BuyTrackPiecesCallBack(Result<Player> player)
        {
            // Only the Success flag is read; the returned Player data is not used here.
            if (player.Success)
            {
                Debug.Log("Osto onnistui!");
            }
            else
            {
                Debug.Log("Palikan osto epäonnistui!!!");
            }
          
        }
    }
}
