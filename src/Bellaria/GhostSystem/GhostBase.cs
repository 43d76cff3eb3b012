/*
 * Abstract base for a ghost component that keeps its own race clock. LateUpdate adds each frame's
 * delta time to CurrentTime, and StartAction records StartTime. Subclasses read elapsed time
 * through GetRaceTimeStamp and must implement StopAction.
 */
using System.Collections.Generic;
using UnityEngine;
using Bellaria.Core;

namespace Bellaria.GhostSystem
{
	public abstract class GhostBase : MonoBehaviour
	{
		private static GhostBase _instance;

		public static GhostBase Instance
		{
			get 
			{
				if (_instance == null)
				{
					// FindObjectOfType<GhostBase> matches any concrete subclass and returns the
					// first one found.
					_instance = FindObjectOfType<GhostBase>();
				}
			
				return _instance;
			}
		}

		protected GhostBase() {}
	
		public string TrackName = string.Empty;
		public List<DataPoint> DataPoints;
		public float DataCollectionPerSecond = 0.1f;
		public bool Active = false;
		protected float CurrentTime = 0;
		protected float StartTime = 0;
		protected Vector3 TempPosition = Vector3.zero;
		protected Vector3 TempRotation = Vector3.zero;
		protected Transform myTransform;

	
		//LifeCycle Methods

		protected virtual void Start ()
		{
			// A subclass that overrides Start must call base.Start, or myTransform stays null.
			myTransform = GetComponent<Transform> ();
		}
	
		void Update () {
		
		}

		public virtual void StartAction()
		{
			StartTime = CurrentTime;
		}
	
		protected virtual void LateUpdate()
		{
			CurrentTime += Time.deltaTime;
		}
	
		/// <summary>
		/// Returns seconds since the last StartAction. Example: StartAction at CurrentTime 12.5,
		/// followed by 3 s of frames, gives 3.0.
		/// </summary>
		protected float GetRaceTimeStamp()
		{
			return CurrentTime - StartTime;
		}
	
		public abstract void StopAction();
	}
}
