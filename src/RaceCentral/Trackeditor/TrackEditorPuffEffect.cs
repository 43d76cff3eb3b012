using System.Collections.Generic;
using UnityEngine;

namespace RaceCentral.Trackeditor
{
    /// <summary>
    /// The puff of dust on the editor grid where a piece was just placed: the editor collects the
    /// cells' positions and then plays the puff on each.
    /// </summary>
    public class TrackEditorPuffEffect : MonoBehaviour
    {
        public GameObject PuffEffect;
        public float EffectLifeTime = 1f;

        public List<Vector3> EffectPositions = new List<Vector3>();

        public void StartPlayingEffets()
        {
            foreach (Vector3 position in EffectPositions)
            {
                GameObject puff = Instantiate(PuffEffect, position, Quaternion.identity);
                Destroy(puff, EffectLifeTime);
            }
            EffectPositions.Clear();
        }

        public void ClearEffects()
        {
            EffectPositions.Clear();
        }
    }
}
