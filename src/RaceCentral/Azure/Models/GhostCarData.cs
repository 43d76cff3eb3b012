/*
 * Recorded ghost run stored as a string, with its highscore, version and score and ghost types.
 */
using System;

namespace RaceCentral.Azure.Models
{
    public class GhostCarData
    {
        public GhostCarData()
        {

        }

        public string Id { get; set; }

        public BaseHighscore Highscore { get; set; }

        public string Version { get; set; }

        public string Data { get; set; }

        public ScoreType ScoreType { get; set; }

        public GhostType GhostType { get; set; }
    }
}
