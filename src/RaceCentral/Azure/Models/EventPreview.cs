/*
 * Describes an event as it is listed: ids, name, map preview, session length in seconds,
 * participation flag, vehicle and time left.
 */
using System;

namespace RaceCentral.Azure.Models
{
    public class EventPreview
    {
        public EventPreview()
        {

        }

        public string EventId { get; set; }

        public string EventPoolId { get; set; }

        public MapPreview MapPreview { get; set; }

        public string Name { get; set; }

        public int SessionLengthSeconds { get; set; }

        public bool Participated { get; set; }

        public VehicleData VehicleData { get; set; }

        public TimeSpan TimeLeft { get; set; }
    }
}
