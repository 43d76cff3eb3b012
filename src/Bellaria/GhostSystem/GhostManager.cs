using System;
using System.Collections.Generic;
using System.Threading;
using Bellaria.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RaceCentral.Azure.Models;
using UnityEngine;

namespace Bellaria.GhostSystem
{
    /// <summary>
    /// Sits on the player's car: records it from each race start to the finish, and replays the
    /// ghosts added for the race on copies of GhostCarPrefab, on the same race clock.
    /// </summary>
    public class GhostManager : GhostBase
    {
        public static new GhostManager Instance { get { return GhostBase.Instance as GhostManager; } }

        /// <summary>
        /// The recording format: the DataPoints as JSON of their fields.
        /// </summary>
        public static string Version { get { return "1"; } }

        public GameObject GhostCarPrefab;

        private static readonly JsonSerializerSettings fieldsOnly = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
        };

        private class Ghost
        {
            public Transform Car;
            public DataPoint[] Points;
        }

        private readonly List<Ghost> ghosts = new List<Ghost>();
        private readonly object sync = new object();
        private SynchronizationContext mainThread;
        private bool recorded;
        private float nextSample;

        protected override void Start()
        {
            base.Start();
            mainThread = SynchronizationContext.Current;
        }

        public override void StartAction()
        {
            base.StartAction();
            lock (sync)
            {
                DataPoints = new List<DataPoint>();
            }
            nextSample = 0;
            Active = true;
        }

        public override void StopAction()
        {
            Active = false;
            recorded = true;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (!GameManager.IsRaceStart)
            {
                recorded = false;
            }
            else if (!Active && !recorded)
            {
                StartAction();
            }
            if (Active && GameManager.IsRaceFinish)
            {
                StopAction();
            }
            if (!Active)
            {
                return;
            }
            float time = GetRaceTimeStamp();
            if (time >= nextSample)
            {
                TempPosition = myTransform.position;
                TempRotation = myTransform.eulerAngles;
                lock (sync)
                {
                    DataPoints.Add(new DataPoint { Time = time, Position = new BellariaVector3(TempPosition), Rotation = new BellariaVector3(TempRotation) });
                }
                nextSample += DataCollectionPerSecond;
            }
            foreach (Ghost ghost in ghosts)
            {
                Place(ghost, time);
            }
        }

        /// <summary>
        /// Adds a car that drives the recording in ghost.Data during the race.
        /// </summary>
        public void AddGhost(GhostCarData ghost)
        {
            if (string.IsNullOrEmpty(ghost.Data))
            {
                return;
            }
            DataPoint[] points = JsonConvert.DeserializeObject<DataPoint[]>(ghost.Data, fieldsOnly);
            GameObject car = Instantiate(GhostCarPrefab);
            Ghost added = new Ghost { Car = car.transform, Points = points };
            ghosts.Add(added);
            Place(added, 0);
        }

        /// <summary>
        /// The recording of the player's run; empty when nothing was recorded.
        /// </summary>
        public string GetGhostDataAsString()
        {
            DataPoint[] points;
            lock (sync)
            {
                if (DataPoints == null || DataPoints.Count == 0)
                {
                    return string.Empty;
                }
                points = DataPoints.ToArray();
            }
            return JsonConvert.SerializeObject(points, fieldsOnly);
        }

        /// <summary>
        /// Serializes on the calling (worker) thread and hands the result to the main thread.
        /// </summary>
        public void GetGhostDataAsStringAsync(Action<string> callback)
        {
            string data = GetGhostDataAsString();
            if (mainThread != null)
            {
                mainThread.Post(state => callback(data), null);
            }
            else
            {
                callback(data);
            }
        }

        /// <summary>
        /// Puts the ghost car where its recording was at the given time, between two samples.
        /// </summary>
        private static void Place(Ghost ghost, float time)
        {
            DataPoint[] p = ghost.Points;
            if (p.Length == 0)
            {
                return;
            }
            int i = 0;
            while (i < p.Length - 1 && p[i + 1].Time <= time)
            {
                i++;
            }
            DataPoint a = p[i];
            DataPoint b = p[Math.Min(i + 1, p.Length - 1)];
            float t = b.Time > a.Time ? Mathf.Clamp01((time - a.Time) / (b.Time - a.Time)) : 0;
            ghost.Car.position = Vector3.Lerp(a.Position.Vector3, b.Position.Vector3, t);
            ghost.Car.rotation = Quaternion.Lerp(Quaternion.Euler(a.Rotation.Vector3), Quaternion.Euler(b.Rotation.Vector3), t);
        }
    }
}
