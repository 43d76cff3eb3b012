// Stand-in of the game's server: everything it keeps, in memory, behind one lock; the catalogue (a new player's
// defaults, config, caps, tour and boss maps, the current cup and event) is the only made-up data and lives in
// Catalogue.cs. Every change of a stored player or multiplier is pushed over the hub (Hub.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public class User { public string Id, Password, Token; }
    public class PlayerState
    {
        public Player P; public MultiplierData M = new MultiplierData(); public DateTime? RewardEnd; public DateTime LastLogin;
        public int NickChanges, Tours, Cups; public int[] TourTiers = new int[4], CupPlaces = new int[3];
        public Mailbox Mail = new Mailbox(); public HashSet<int> Bosses = new HashSet<int>();
    }
    public class MapState { public MapData Map; public string CreatorId; public int Slot; public bool Listed; public int TourMapType; public DateTime LastClaimed, Published; public HashSet<string> Votes = new HashSet<string>(); }
    public class Score { public BaseHighscore H; public int Type; public string Pool; public GhostCarData Ghost; public int? Tier; }
    public class Pool { public string Id; public int CarClass; public List<string> Members = new List<string>(); }
    public class Contest { public string Id, Name; public int Number; public DateTime End; public List<string> MapIds; public List<Pool> Pools = new List<Pool>(); }
    public class Team { public TeamData D; public List<TeamMember> Members = new List<TeamMember>(); }

    public static class Store
    {
        public static readonly object Gate = new object();
        public static Dictionary<string, User> Users = new Dictionary<string, User>();
        public static Dictionary<string, PlayerState> Players = new Dictionary<string, PlayerState>();
        public static Dictionary<string, MapState> Maps = new Dictionary<string, MapState>();
        public static List<Score> Scores = new List<Score>();
        public static Dictionary<string, Team> Teams = new Dictionary<string, Team>();
        public static List<PlayerGameData> Backups = new List<PlayerGameData>();
        public static List<object> Errors = new List<object>();
        public static Contest Cup, Event;
        static readonly Random rnd = new Random();

        static Store() { Reset(); }

        /// <summary>Empties the store and lays the catalogue anew (tests use it between runs).</summary>
        public static void Reset()
        {
            lock (Gate)
            {
                Users.Clear(); Players.Clear(); Maps.Clear(); Scores.Clear(); Teams.Clear(); Backups.Clear(); Errors.Clear();
                foreach (var m in Catalogue.TourMaps().Concat(Catalogue.BossMaps()))
                    Maps[m.Map.Id] = m;
                Cup = NewContest("cup", 1, Catalogue.CupName, Catalogue.CupLength, Catalogue.CupMapIds);
                Event = NewContest("event", 1, Catalogue.EventName, Catalogue.EventLength, new List<string> { Catalogue.EventMapId });
            }
        }

        static Contest NewContest(string kind, int n, string name, TimeSpan length, List<string> maps)
        {
            return new Contest { Id = kind + "-" + n, Number = n, Name = name + " #" + n, End = DateTime.UtcNow + length, MapIds = maps };
        }

        public static string NewId() { return Guid.NewGuid().ToString(); }

        public static PlayerState PlayerOf(string id) { PlayerState p; return id != null && Players.TryGetValue(id, out p) ? p : null; }

        /// <summary>A new player's defaults.</summary>
        public static PlayerState NewPlayer(string id, string countryCode)
        {
            var c = Catalogue.Config;
            var names = c.RandomNames.Split(',');
            var s = new PlayerState
            {
                P = new Player { Id = id, Nickname = names[rnd.Next(names.Length)] + rnd.Next(1000, 10000), CountryCode = countryCode, AvatarCode = Catalogue.DefaultAvatar, Coins = c.StartCoins, Tickets = c.StartTickets },
                LastLogin = DateTime.UtcNow
            };
            s.Mail.ServerMessages.Add(new ServerMessageData { Title = Catalogue.WelcomeTitle, Text = Catalogue.WelcomeText });
            Players[id] = s;
            return s;
        }

        public static void ResetStats(PlayerState s)
        {
            s.P.Coins = Catalogue.Config.StartCoins; s.P.Tickets = Catalogue.Config.StartTickets; s.P.Experience = 0; s.P.LeaguePoints = 0;
            Changed(s);
        }

        /// <summary>Applies currency deltas (multipliers are the client's part) and pushes the player.</summary>
        public static void AddStats(PlayerState s, int coins, int tickets, int xp, int lp)
        {
            s.P.Coins += coins; s.P.Tickets += tickets; s.P.Experience += xp; s.P.LeaguePoints += lp;
            Changed(s);
        }

        public static void Changed(PlayerState s) { PlayerHub.Push(s.P.Id, "updatePlayer", new Result<Player>(Public(s))); }

        public static MultiplierData Multipliers(PlayerState s)
        {
            var m = s.M;
            m.RewardMultiplierTimeLeft = s.RewardEnd.HasValue && s.RewardEnd > DateTime.UtcNow ? s.RewardEnd - DateTime.UtcNow : (TimeSpan?)null;
            return m;
        }

        public static void MultipliersChanged(PlayerState s) { PlayerHub.Push(s.P.Id, "updateMultipliers", new Result<MultiplierData>(Multipliers(s))); }

        /// <summary>The player as sent to the client, its team part filled from the stored team.</summary>
        public static Player Public(PlayerState s)
        {
            var t = TeamOf(s.P.Id);
            var m = t == null ? null : t.Members.First(x => x.Player.Id == s.P.Id);
            s.P.TeamData = t == null || m.TeamRole == 3 ? null : Compact(t);
            s.P.TeamRole = t == null ? (int?)null : m.TeamRole;
            return s.P;
        }

        public static CompactPlayer CompactOf(string id)
        {
            var s = PlayerOf(id);
            if (s == null) return Catalogue.Creator;
            return new CompactPlayer { Id = s.P.Id, Nickname = s.P.Nickname, LeaguePoints = s.P.LeaguePoints, FacebookId = s.P.FacebookId, CountryCode = s.P.CountryCode, AvatarCode = s.P.AvatarCode };
        }

        #region League

        public static LeagueRankCap LeagueCap(int lp) { return Catalogue.LeagueCaps.Where(x => lp >= x.LeaguePointsNeeded).Last(); }

        #endregion

        #region Teams

        public static Team TeamOf(string userId) { return Teams.Values.FirstOrDefault(t => t.Members.Any(m => m.Player.Id == userId)); }

        public static TeamCompactData Compact(Team t)
        {
            var members = t.Members.Where(m => m.TeamRole != 3).ToList();
            return new TeamCompactData { Id = t.D.Id, Name = t.D.Name, AvatarCode = t.D.AvatarCode, CountryCode = t.D.CountryCode, Score = TeamScore(t), TeamParticipantIds = members.Select(m => m.Player.Id).ToList() };
        }

        public static int TeamScore(Team t) { return t.Members.Where(m => m.TeamRole != 3).Sum(m => PlayerOf(m.Player.Id).P.LeaguePoints); }

        public static TeamData Full(Team t, bool withRequests)
        {
            var c = Compact(t);
            foreach (var m in t.Members) m.Player = CompactOf(m.Player.Id);
            return new TeamData
            {
                Id = c.Id, Name = c.Name, AvatarCode = c.AvatarCode, CountryCode = c.CountryCode, Score = c.Score, TeamParticipantIds = c.TeamParticipantIds,
                Description = t.D.Description, Visibility = t.D.Visibility, MaxMembers = Catalogue.TeamMaxMembers,
                TeamMembers = t.Members.Where(m => withRequests || m.TeamRole != 3).ToList()
            };
        }

        #endregion

        #region Scores

        /// <summary>The stored best of one player on one map for one score type (and pool), made on first use.</summary>
        public static Score Best(string userId, string mapId, int type, string pool)
        {
            return Scores.FirstOrDefault(x => x.H.Player.Id == userId && x.H.MapId == mapId && x.Type == type && x.Pool == pool);
        }

        /// <summary>Keeps the better lap and total of h; says which improved.</summary>
        public static Score Post(BaseHighscore h, int type, string pool, out bool lapImproved, out bool totalImproved)
        {
            h.Player = CompactOf(h.Player != null ? h.Player.Id : null);
            var s = Best(h.Player.Id, h.MapId, type, pool);
            if (s == null)
            {
                h.Id = NewId();
                s = new Score { H = h, Type = type, Pool = pool };
                Scores.Add(s);
                lapImproved = totalImproved = true;
                return s;
            }
            lapImproved = h.BestLap < s.H.BestLap; totalImproved = h.Total < s.H.Total;
            if (lapImproved) s.H.BestLap = h.BestLap;
            if (totalImproved) { s.H.Total = h.Total; s.H.VehicleData = h.VehicleData; }
            s.H.Player = h.Player;
            return s;
        }

        /// <summary>Ranks scores by sortBy (0 best lap, 1 total), positions from 1; filter: "League" keeps the asking
        /// player's league, friend ids (or "EMPTY") keep only those players.</summary>
        public static T Rank<T>(IEnumerable<Score> scores, string me, int sortBy, int limit, int? offset, string filterBy, string friendIds) where T : ScoreResult, new()
        {
            var list = scores.OrderBy(x => sortBy == 0 ? x.H.BestLap : x.H.Total).ToList();
            foreach (var x in list) if (PlayerOf(x.H.Player.Id) != null) x.H.Player = CompactOf(x.H.Player.Id);
            if (filterBy == "League" && PlayerOf(me) != null)
            {
                int league = LeagueCap(PlayerOf(me).P.LeaguePoints).LeagueIndex;
                list = list.Where(x => PlayerOf(x.H.Player.Id) == null || LeagueCap(PlayerOf(x.H.Player.Id).P.LeaguePoints).LeagueIndex == league).ToList();
            }
            if (friendIds != null)
            {
                var ids = friendIds == "EMPTY" ? new string[0] : friendIds.Split(',');
                list = list.Where(x => ids.Contains(x.H.Player.Id)).ToList();
            }
            var items = list.Select((x, i) => new ScoreboardItem { Position = i + 1, Highscore = x.H }).ToList();
            return new T { PlayerScore = items.FirstOrDefault(x => x.Highscore.Player.Id == me), Scores = items.Skip(offset ?? 0).Take(limit > 0 ? limit : 10).ToList() };
        }

        public static IEnumerable<Score> On(string mapId, int type, string pool = null)
        {
            return Scores.Where(x => x.H.MapId == mapId && x.Type == type && (pool == null || x.Pool == pool));
        }

        #endregion

        #region Maps

        public static int CurrentCoins(MapState m)
        {
            return Math.Min(Catalogue.MyTrackMaxCoins, (int)((DateTime.UtcNow - m.LastClaimed).TotalHours * Catalogue.MyTrackCoinsPerHour));
        }

        public static MapState Slot(string userId, int slot) { return Maps.Values.FirstOrDefault(m => m.CreatorId == userId && m.Slot == slot && m.Listed); }

        public static MapPreview Preview(MapState m, string me, bool tour, int type = 0, string pool = null)
        {
            var mine = Best(me, m.Map.Id, type, pool);
            var p = tour ? new TourMapPreview { PlayerTier = mine == null ? null : mine.Tier, TourMapType = m.TourMapType, ScoresOnMap = On(m.Map.Id, 0).Count() } : new MapPreview();
            p.IsCompleted = mine != null; p.MapData = m.Map; p.Creator = CompactOf(m.CreatorId); p.Score = m.Votes.Count;
            return p;
        }

        #endregion

        #region Cups and events

        public static Pool PoolOf(Contest c, string userId) { return c.Pools.FirstOrDefault(p => p.Members.Contains(userId)); }

        public static Pool Join(Contest c, string userId, int carClass, int max)
        {
            var pool = PoolOf(c, userId);
            if (pool != null) return pool;
            pool = c.Pools.FirstOrDefault(p => p.CarClass == carClass && p.Members.Count < max);
            if (pool == null) c.Pools.Add(pool = new Pool { Id = c.Id + "-pool-" + (c.Pools.Count + 1), CarClass = carClass });
            pool.Members.Add(userId);
            return pool;
        }

        /// <summary>Cup standings of a pool: per map, positions by total give Catalogue.CupPoints; members sorted by sum.</summary>
        public static List<CupStandingItem> Standings(Pool pool)
        {
            var sums = pool.Members.ToDictionary(m => m, m => 0);
            foreach (var mapId in Cup.MapIds)
            {
                var ranked = On(mapId, 1, pool.Id).OrderBy(x => x.H.Total).ToList();
                for (int i = 0; i < ranked.Count; i++)
                    if (sums.ContainsKey(ranked[i].H.Player.Id)) sums[ranked[i].H.Player.Id] += i < Catalogue.CupPoints.Length ? Catalogue.CupPoints[i] : 0;
            }
            return sums.OrderByDescending(x => x.Value).Select(x => new CupStandingItem { Player = Public(PlayerOf(x.Key)), Score = x.Value }).ToList();
        }

        public static List<ScoreboardItem> EventBoard(Pool pool)
        {
            return On(Event.MapIds[0], 2, pool.Id).OrderBy(x => x.H.BestLap).Select((x, i) => new ScoreboardItem { Position = i + 1, Highscore = x.H }).ToList();
        }

        /// <summary>Ends the cup or event whose time is up: results and rewards into the mailboxes, pushes, next one.</summary>
        static int At(string csv, int i) { return RaceApi.At(csv, i); }

        public static void Tick()
        {
            var c = Catalogue.Config;
            if (DateTime.UtcNow >= Cup.End)
            {
                var ended = Cup;
                Cup = NewContest("cup", ended.Number + 1, Catalogue.CupName, Catalogue.CupLength, Catalogue.CupMapIds);
                foreach (var pool in ended.Pools)
                {
                    var standings = Standings(pool);
                    for (int i = 0; i < standings.Count; i++)
                    {
                        var s = PlayerOf(standings[i].Player.Id);
                        int r = standings[i].Score > 0 ? i : -1;
                        s.Cups++;
                        if (r >= 0 && r < 3) s.CupPlaces[r]++;
                        s.Mail.CupResults.Add(new CupResultData
                        {
                            Name = ended.Name, Position = i + 1, Score = standings[i].Score,
                            RewardData = new RewardData { RewardId = NewId(), Coins = At(c.CupRewardCoins, r), LeaguePoints = At(c.CupRewardLeaguePoints, r), Experience = At(c.CupRewardExperiences, r) }
                        });
                        PlayerHub.Push(s.P.Id, "cupEnded", new Result<string>(ended.Id));
                        PlayerHub.Push(s.P.Id, "updateCups", new Result<Player>(Public(s)));
                    }
                }
            }
            if (DateTime.UtcNow >= Event.End)
            {
                var ended = Event;
                Event = NewContest("event", ended.Number + 1, Catalogue.EventName, Catalogue.EventLength, new List<string> { Catalogue.EventMapId });
                foreach (var pool in ended.Pools)
                {
                    var board = EventBoard(pool);
                    foreach (var id in pool.Members)
                    {
                        var s = PlayerOf(id);
                        var mine = board.FirstOrDefault(x => x.Highscore.Player.Id == id);
                        int i = mine == null ? -1 : mine.Position - 1;
                        s.Mail.EventResults.Add(new EventResultData
                        {
                            Name = ended.Name, Position = mine == null ? board.Count + 1 : i + 1, Time = mine == null ? 0 : mine.Highscore.BestLap,
                            RewardData = new RewardData { RewardId = NewId(), LeaguePoints = At(c.EventRewardLeaguePoints, i), Experience = At(c.EventRewardExperiences, i), Tickets = At(c.EventRewardCards, i) }
                        });
                        PlayerHub.Push(id, "eventEnded", new Result<EventPreview>(EventPreviewOf(ended, id)));
                    }
                }
            }
        }

        public static CupPreview CupPreviewOf(string me)
        {
            var pool = PoolOf(Cup, me);
            var c = Catalogue.Config;
            Func<string, int[]> arr = csv => csv.Split(',').Select(int.Parse).ToArray();
            return new CupPreview
            {
                CupId = Cup.Id, CupPoolId = pool == null ? null : pool.Id, Name = Cup.Name, Participated = pool != null,
                CarClass = pool == null ? (int?)null : pool.CarClass, SpecialPrize = Catalogue.CupSpecialPrize, EntryFee = Catalogue.CupEntryFee, SpecialEntryFee = Catalogue.CupSpecialEntryFee,
                PrizeContainers = new List<PriceContainer> { new PriceContainer { CoinPrizes = arr(c.CupRewardCoins), LeaguePointPrizes = arr(c.CupRewardLeaguePoints), ExperiencePrizes = arr(c.CupRewardExperiences) } },
                MapPreviews = Cup.MapIds.Select(id => Preview(Maps[id], me, false, 1, pool == null ? "" : pool.Id)).ToList(),
                Expired = DateTime.UtcNow >= Cup.End, TimeLeft = Left(Cup)
            };
        }

        public static EventPreview EventPreviewOf(Contest e, string me)
        {
            var pool = PoolOf(e, me);
            return new EventPreview
            {
                EventId = e.Id, EventPoolId = pool == null ? null : pool.Id, Name = e.Name, MapPreview = Preview(Maps[e.MapIds[0]], me, false, 2, pool == null ? "" : pool.Id),
                SessionLengthSeconds = Catalogue.Config.EventSessionLengthSeconds, Participated = pool != null,
                VehicleData = new VehicleData { Code = Catalogue.EventCarCode }, TimeLeft = Left(e)
            };
        }

        static TimeSpan Left(Contest c) { var t = c.End - DateTime.UtcNow; return t > TimeSpan.Zero ? t : TimeSpan.Zero; }

        #endregion
    }
}
