/*
 * Map records: a compact id, name and optional lock time, extended with layout strings, target
 * time, value and lap count.
 */
using System;

namespace RaceCentral.Azure.Models
{
    public class CompactMapData
    {
        public CompactMapData()
        {

        }

        public string Id { get; set; }

        public string Name { get; set; }

        public TimeSpan? LockTime { get; set; }
    }

    public class MapData : CompactMapData
    {
        public MapData() 
        {

        }

        /// <summary>
        /// The layout is stored as four parallel character strings.
        /// </summary>
        public string BlockCharacters { get; set; }

        public string RotationCharacters { get; set; }

        public string TypeCharacters { get; set; }
        
        public string DecorationCharacters { get; set; }

        public float TargetTime { get; set; }

        public int TrackValue { get; set; }

        public int Laps { get; set; }
    }
}
