// Stand-in of the game's server: the only made-up data it serves, in one place: a new player's defaults, the
// config and the level/league caps sent at player login, the tour and boss maps with the boss's run, and the current cup and event.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Server
{
    public class RaceCentralConfig
    {
        public int ServerState;
        public float CarPriceMultiplier = 1, CarUpgradePriceMultiplier = 1, IapCoinAmountMultiplier = 1, IapTicketAmountMultiplier = 1;
        public string TourTimeMultipliers = "1,1.1,1.25,1.5", TourRewardCoins = "400,250,150,50", TourRewardExperiences = "100,60,40,20",
            TourRewardLeaguePoints = "20,12,6,2", TourFinishRewardCoins = "1000,600,300,100", TourFinishRewardExperiences = "200,120,60,20",
            TourFinishRewardLeaguePoints = "40,24,12,4";
        public int TourLeavePriceLeaguePoints = 10, TourRetryFee = 1;
        public string RandomNames = "Racer,Drifter,Speedy,Apex,Turbo,Nitro";
        public string CupRewardLeaguePoints = "50,30,20,10,5", CupRewardCoins = "2000,1200,800,400,200", CupRewardExperiences = "300,200,150,100,50";
        public int CupMaxParticipants = 10, CupRetryFee = 1; public float CupExperienceMultiplier = 1.5f;
        public string EventRewardLeaguePoints = "40,25,15,5", EventRewardCards = "3,2,1,1", EventRewardExperiences = "250,150,100,50";
        public int EventRentFee = 2, EventRetryFee = 1, EventMaxParticipants = 20; public float EventExperienceMultiplier = 1.2f;
        public string ValidBlocks = "1,2,3,5,6,7,9,10,11,12,13,14,15,16,17,19,20,21,22,23,24";
        public int TicketExpirationMins = 60, MapExpirationDays = 14, NickNameChangesAllowed = 1, LeaguePoolMaxSize = 50, MaxPlayerPublicMaps = 3,
            StartCoins = 1000, StartTickets = 10, EventLengthHours = 24, EventSessionLengthSeconds = 300, CupUnlockLevel = 3, EventUnlockLevel = 5,
            TrackEditorUnlockLevel = 2;
    }

    public static class Catalogue
    {
        public static readonly RaceCentralConfig Config = new RaceCentralConfig();
        public const string DefaultAvatar = "Avatar0", WelcomeTitle = "Welcome!", WelcomeText = "Race, build and publish your own tracks.";
        public static readonly CompactPlayer Creator = new CompactPlayer { Id = "tracks", Nickname = "Track Team", CountryCode = "US" };

        // LevelRewardType flags as the client splits them: Car 1, Money 2, TrackTheme 4, TrackBlock 8, TrackSizeUpgrade 16, Tickets 32.
        public static readonly List<LevelCap> LevelCaps = Enumerable.Range(0, 31).Select(l => new LevelCap
        {
            Id = "level-" + l, Level = l, ExperienceNeeded = 50 * l * (l + 1),
            LevelRewardType = l == 0 ? 0 : 2 | (l % 5 == 0 ? 32 : 0) | (l % 3 == 0 ? 8 : 0) | (l % 10 == 0 ? 16 : 0)
        }).ToList();

        // LeagueRank: Sunday 0, Bronze 1, Silver 2, Gold 3, Platinum 4, Legends 5; LeagueRankLevel from 1.
        public static readonly List<LeagueRankCap> LeagueCaps = new[] { 0, 50, 100, 150, 250, 350, 450, 600, 800, 1000, 1300, 1600, 1900, 2500 }
            .Select((lp, i) => new LeagueRankCap { LeagueIndex = i, LeaguePointsNeeded = lp, LeagueRank = i == 0 ? 0 : i == 13 ? 5 : (i - 1) / 3 + 1, LeagueRankLevel = i == 0 || i == 13 ? 1 : (i - 1) % 3 + 1 }).ToList();

        public const float BaseTargetTime = 40f;
        // A random tour has three tracks (as the tutorial tours) plus the count the client asks for (it draws 0..2).
        public const int TourLength = 3;
        public static readonly float[] BossLeagueMultipliers = { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f };
        public static TimeSpan CupLength = TimeSpan.FromHours(24), EventLength = TimeSpan.FromHours(Config.EventLengthHours);
        public const string CupName = "Daily Cup", EventName = "Weekend Event", EventCarCode = "Street3";
        public static readonly List<string> CupMapIds = new List<string> { "tour-1", "tour-2", "tour-3" };
        public const string EventMapId = "tour-4";
        public static readonly int[] CupPoints = { 25, 18, 15, 12, 10, 8, 6, 4, 2, 1 };
        public const int CupSpecialPrize = 1, CupEntryFee = 1, CupSpecialEntryFee = 3, TeamMaxMembers = 20;
        public const int MyTrackCoinsPerHour = 20, MyTrackMaxCoins = 200, TargetTimeLeaguePoints = 5;
        /// <summary>A new track is locked (raced by others, not editable) this long after its publish.</summary>
        public static readonly TimeSpan MyTrackLockTime = TimeSpan.FromHours(1);

        /// <summary>Five tour maps: rectangular loops of different sizes on the 14×14 grid.</summary>
        public static IEnumerable<MapState> TourMaps()
        {
            int[][] boxes = { new[] { 3, 4, 10, 8 }, new[] { 2, 3, 11, 9 }, new[] { 4, 2, 9, 11 }, new[] { 2, 5, 11, 8 }, new[] { 3, 3, 10, 10 } };
            return boxes.Select((b, i) => State(Loop("tour-" + (i + 1), "Tour Track " + (i + 1), b[0], b[1], b[2], b[3]), i % 3));
        }

        public static IEnumerable<MapState> BossMaps()
        {
            return Enumerable.Range(1, 5).Select(i => State(Loop("boss-" + i, "Boss Track " + i, 2 + i % 2, 2, 11 - i % 2, 10), 0, false));
        }

        static MapState State(MapData m, int tourType, bool listed = true)
        {
            return new MapState { Map = m, CreatorId = Creator.Id, Slot = -1, Listed = listed, TourMapType = tourType, LastClaimed = DateTime.UtcNow };
        }

        /// <summary>A made-up run of a loop map's laps in its target time, as the client uploads one (JSON of GhostManager's DataPoints):
        /// from the start line (rotation 0-3: right, up, left, down) along the road to the next cell not yet driven, at each cell's
        /// centre where the game builds it (50 units a cell scaled 0.6, the grid beginning two cells before the road), heading on.</summary>
        public static string Run(MapData m)
        {
            int[] block = m.BlockCharacters.Split(',').Select(int.Parse).ToArray(), rot = m.RotationCharacters.Split(',').Select(int.Parse).ToArray();
            int[] dx = { 1, 0, -1, 0 }, dy = { 0, -1, 0, 1 };
            Func<int, int, bool> road = (x, y) => x >= 0 && y >= 0 && x < 14 && y < 14 && block[y * 14 + x] != 18 && block[y * 14 + x] != 0;
            var cells = Enumerable.Range(0, block.Length).Where(i => road(i % 14, i / 14)).ToList();
            int start = Array.IndexOf(block, 2), x0 = cells.Min(i => i % 14) - 2, y0 = cells.Min(i => i / 14) - 2, laps = Math.Max(m.Laps, 1);
            var lap = new List<int> { start };
            for (int d = rot[start]; d >= 0; )
            {
                int c = lap[lap.Count - 1] + dx[d] + 14 * dy[d];
                lap.Add(c);
                d = Enumerable.Range(0, 4).FirstOrDefault(k => road(c % 14 + dx[k], c / 14 + dy[k]) && !lap.Contains(c + dx[k] + 14 * dy[k]), -1);
            }
            float dt = m.TargetTime / laps / lap.Count;
            return JsonConvert.SerializeObject(Enumerable.Range(0, laps * lap.Count + 1).Select(k =>
            {
                int c = lap[k % lap.Count], n = lap[(k + 1) % lap.Count];
                return new
                {
                    Time = k * dt, Position = new { x = ((c % 14 - x0) * 50 + 25) * 0.6f, y = -((c / 14 - y0) * 50 + 25) * 0.6f, z = 0f },
                    Rotation = new { x = 0f, y = 0f, z = (float)((Math.Atan2(c / 14 - n / 14, n % 14 - c % 14) * 180 / Math.PI + 360) % 360) }
                };
            }));
        }

        /// <summary>A loop from (x0,y0) to (x1,y1): straights (type 1), corners (type 3), start line (type 2) on the top
        /// row; the rest background (18). Cell index y*14+x.</summary>
        static MapData Loop(string id, string name, int x0, int y0, int x1, int y1)
        {
            var block = Enumerable.Repeat(18, 196).ToArray(); var rot = new int[196];
            Action<int, int, int, int> set = (x, y, b, r) => { block[y * 14 + x] = b; rot[y * 14 + x] = r; };
            for (int x = x0 + 1; x < x1; x++) { set(x, y0, 1, 0); set(x, y1, 1, 0); }
            for (int y = y0 + 1; y < y1; y++) { set(x0, y, 1, 1); set(x1, y, 1, 1); }
            set(x0, y0, 3, 1); set(x1, y0, 3, 0); set(x1, y1, 3, 3); set(x0, y1, 3, 2); set(x0 + 2, y0, 2, 0);
            Func<int[], string> csv = a => string.Join(",", a);
            int cells = 2 * (x1 - x0 + y1 - y0);
            return new MapData
            {
                Id = id, Name = name, BlockCharacters = csv(block), RotationCharacters = csv(rot), TypeCharacters = csv(new int[196]), DecorationCharacters = csv(new int[196]),
                TargetTime = BaseTargetTime * cells / 20f, TrackValue = cells, Laps = 3
            };
        }
    }
}
