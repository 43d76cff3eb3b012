/*
 * Serializable pair of a tutorial map and its ghost, read by DataUtils.LoadTutorialTrackData.
 */
using RaceCentral.Azure.Models;
using System;

namespace RaceCentral
{
    [Serializable]    
    public class OfflineTutorialTrack
    {
        public MapData TutorialMap;        
        public GhostCarData Ghost;                
    }
}
