/*
 * Fills the selected boss's map and ghost car with the tutorial track. The track comes either from
 * GetTutorialMap, which asks the tour API for a fixed id, or from StartManager's tutorial-load
 * event while this component is enabled. Both paths end in the same callback, which only prints
 * log lines on failure.
 */
using UnityEngine;
using RaceCentral.Azure.Models;

namespace RaceCentral.System {
	public class TutorialBackendHandler : MonoBehaviour {

		// static singleton
		private static TutorialBackendHandler _instance;
		public static TutorialBackendHandler instance {
			get {
				if (_instance == null)
					_instance = FindObjectOfType<TutorialBackendHandler> ();
				return _instance;
			}
		}

		void OnEnable ()
		{
			// The tutorial track is taken over once its data download has finished loading
			StartManager.OnTutorialLoadFinished += TutorialTrackCallback;

		}

		void OnDisable ()
		{
			// Removes the handler subscribed in OnEnable, so the static event stops calling a
			// disabled handler.
			StartManager.OnTutorialLoadFinished -= TutorialTrackCallback;
		}

		public void GetTutorialMap()
		{
			RaceCentralClient.TourApi.GetBoss("20f932c2-f031-4c69-9148-c8eb22b45fcc", TutorialTrackCallback);
		}

		void TutorialTrackCallback(Bellaria.Azure.Result<CustomQuery<MapData,GhostCarData>> response) {
			if (response.Success) {
                //Tutorial Track
                BossManager.Instance.SelectedBoss.BossMap = response.Data.FirstItem;
                BossManager.Instance.SelectedBoss.BossGhost = response.Data.SecondItem;

            }
			else
            {
				print("responce is null");
				print("Fail get map!");
            }            
		}

	}
}
