// Stand-in of the game's server: published maps per slot, ratings, tours and bosses, ghosts, and the highscores of
// tours and my-tracks ranked from the stored times, plus the league table.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class RaceApi
    {
        // ScoreType: Tour 0, Cup 1, Event 2, TargetTime 3 (the creator's publish run), MyTracks 4.
        const int Tour = 0, TargetTime = 3, MyTracks = 4;
        static readonly Random rnd = new Random();

        public static void Map(IEndpointRouteBuilder app)
        {
            app.Post<PublishData>("map/", (c, d) =>
            {
                c.Need(d.MapData != null && d.Highscore != null && d.Slot >= 0 && d.Slot < Catalogue.Config.MaxPlayerPublicMaps, "Map, highscore and a free slot are needed");
                var old = Store.Slot(c.MeId, d.Slot);
                if (old != null) old.Listed = false;
                var m = d.MapData;
                m.Id = Store.NewId(); m.TargetTime = d.Highscore.Total;
                Store.Maps[m.Id] = new MapState { Map = m, CreatorId = c.MeId, Slot = d.Slot, Listed = true, LastClaimed = DateTime.UtcNow, Published = DateTime.UtcNow };
                d.Highscore.MapId = m.Id; d.Highscore.Player = c.Me.P;
                bool lap, total;
                var s = Store.Post(d.Highscore, TargetTime, null, out lap, out total);
                if (d.GhostCarData != null) Attach(s, d.GhostCarData);
                return m;
            });

            app.Get("map/clear/", c =>
            {
                var m = Store.Slot(c.MeId, c.I("slot"));
                if (m == null) return null;
                m.Listed = false;
                return m.Map;
            });

            app.Post<CQ<string>>("map/rating/", (c, q) =>
            {
                MapState m;
                c.Need(Store.Maps.TryGetValue(q.FirstItem ?? "", out m), "No such map");
                m.Votes.Add(c.MeId);
                return m.Votes.Count;
            });

            app.Post<GhostCarData>("ghost/", (c, g) =>
            {
                var s = g.Highscore == null ? null : Store.Scores.FirstOrDefault(x => x.H.Id == g.Highscore.Id);
                c.Need(s != null && s.H.Player.Id == c.MeId, "No such highscore of yours");
                return Attach(s, g).Id;
            });
            app.Get("ghost/personal/", c => GhostOf(Store.Best(c.MeId, c.Q("mapId"), Type(c.Q("scoreType")), null)));
            app.Get("ghost/target/", c => GhostOf(Store.On(c.Q("mapId"), TargetTime).FirstOrDefault()));
            app.Get("ghost/friends/", c =>
            {
                var ids = (c.Q("friendIds") ?? "").Split(',');
                return Store.On(c.Q("mapId"), Type(c.Q("scoreType"))).Where(x => ids.Contains(x.H.Player.Id) && x.Ghost != null).Select(x => x.Ghost).ToList();
            });

            app.Post<CQ<string, string>>("tour/", (c, q) =>
            {
                var s = c.Me;
                s.Tours++;
                foreach (var id in (q.SecondItem ?? "").Split(','))
                {
                    var best = Store.Best(s.P.Id, id, Tour, null);
                    if (best != null && best.Tier.HasValue) s.TourTiers[best.Tier.Value]++;
                }
                return "Tour " + s.Tours + " finished";
            });
            app.Post<CQ<string, string>>("tour/leave/", (c, q) => (q.SecondItem ?? "").Split(',').Where(x => x.Length > 0).ToList());

            app.Get("tour/preview/", c =>
            {
                var me = c.MeId;
                if (c.Q("mapIds") != null)
                    return c.Q("mapIds").Split(',').Where(Store.Maps.ContainsKey).Select(id => (TourMapPreview)Store.Preview(Store.Maps[id], me, true)).ToList();
                var pool = Store.Maps.Values.Where(m => m.Listed && m.CreatorId != me).OrderBy(x => rnd.Next()).ToList();
                var fresh = pool.Where(m => !(c.B("excludePlayed") && Store.Best(me, m.Map.Id, Tour, null) != null))
                    .Where(m => !(c.B("excludeCleared") && Store.Best(me, m.Map.Id, Tour, null) != null && Store.Best(me, m.Map.Id, Tour, null).Tier == 0)).ToList();
                return fresh.Concat(pool.Except(fresh)).Take(Catalogue.TourLength + c.I("count")).Select(m => (TourMapPreview)Store.Preview(m, me, true)).ToList();
            });

            app.Get("tour/competitors/", c => Store.On(c.Q("mapId"), Tour).Concat(Store.On(c.Q("mapId"), TargetTime))
                .Where(x => x.Ghost != null && x.H.Player.Id != c.MeId).OrderBy(x => x.H.Total).Take(3)
                .Select((x, i) => new TourCompetitor { GhostCar = x.Ghost, CoinPrize = At(Catalogue.Config.TourRewardCoins, i) }).ToList());

            app.Get("tour/boss/", c =>
            {
                MapState m;
                c.Need(Store.Maps.TryGetValue(c.Q("mapId") ?? "", out m), "No such boss map");
                var best = Store.Scores.Where(x => x.H.MapId == m.Map.Id && x.Ghost != null).OrderBy(x => x.H.Total).FirstOrDefault();
                var ghost = best != null ? best.Ghost : new GhostCarData
                {
                    Id = "ghost-" + m.Map.Id, ScoreType = TargetTime, Version = "1", Data = Catalogue.Run(m.Map),
                    Highscore = new BaseHighscore { Id = "score-" + m.Map.Id, MapId = m.Map.Id, Player = Catalogue.Creator, BestLap = m.Map.TargetTime / m.Map.Laps, Total = m.Map.TargetTime }
                };
                return new CQ<MapData, GhostCarData> { FirstItem = m.Map, SecondItem = ghost };
            });
            app.Post<CQ<int, string>>("tour/boss/nor", (c, q) =>
            {
                var s = c.Me;
                s.Bosses.Add(q.FirstItem);
                var m = Catalogue.BossLeagueMultipliers;
                s.M.LeagueMultiplier = m[Math.Min(s.Bosses.Max(), m.Length - 1)];
                Store.MultipliersChanged(s);
                return Api.Json(new Result<MultiplierData>(Store.Multipliers(s)));
            });

            app.Post<CQ<BaseHighscore, ResponseScoreFilter>>("highscore/mytracks/", (c, q) =>
            {
                bool lap, total;
                q.FirstItem.Player = c.Me.P;
                var s = Store.Post(q.FirstItem, MyTracks, null, out lap, out total);
                var r = Store.Rank<PostScoreResult>(Store.On(s.H.MapId, MyTracks), c.MeId, q.SecondItem.SortBy, q.SecondItem.Limit, q.SecondItem.Offset, "League", null);
                r.BestLapImproved = lap; r.TotalImproved = total;
                return r;
            });

            app.Post<CQ<BaseHighscore, ResponseScoreFilter, int>>("highscore/tour/nor", (c, q) =>
            {
                bool lap, total;
                q.FirstItem.Player = c.Me.P;
                var s = Store.Post(q.FirstItem, Tour, null, out lap, out total);
                int tier = q.ThirdItem;
                if (!s.Tier.HasValue || tier < s.Tier) s.Tier = tier;
                var cfg = Catalogue.Config; var mul = Store.Multipliers(c.Me);
                float reward = mul.RewardMultiplierTimeLeft.HasValue ? mul.RewardMultiplier : 1f;
                Store.AddStats(c.Me, (int)(At(cfg.TourRewardCoins, tier) * reward * mul.CoinMultiplier * mul.LeagueMultiplier), 0,
                    At(cfg.TourRewardExperiences, tier), (int)(At(cfg.TourRewardLeaguePoints, tier) * reward));
                return new NewPostTourScoreResult { HighScoreId = s.H.Id, RewardTier = tier, Player = Store.Public(c.Me) };
            });

            app.Get("highscore/tour/", c =>
            {
                var r = Store.Rank<TourScoreResult>(Store.On(c.Q("mapId"), Tour), c.MeId, Sort(c), c.I("limit", 10), c.N("offset"), c.Q("filterBy"), c.Q("friendIds"));
                var mine = Store.Best(c.MeId, c.Q("mapId"), Tour, null);
                r.RewardTier = mine == null ? null : mine.Tier;
                return r;
            });

            app.Get("league/stats/", c =>
            {
                var s = Store.PlayerOf(c.Q("userId")) ?? c.Me;
                int league = Store.LeagueCap(s.P.LeaguePoints).LeagueIndex;
                var table = Store.Players.Values.Where(x => Store.LeagueCap(x.P.LeaguePoints).LeagueIndex == league).OrderByDescending(x => x.P.LeaguePoints)
                    .Select((x, i) => new LeagueScore { Position = i + 1, Player = Store.CompactOf(x.P.Id) }).ToList();
                return new LeagueStatistics { PlayerScore = table.First(x => x.Player.Id == s.P.Id), LeagueScores = table.Take(Catalogue.Config.LeaguePoolMaxSize).ToList() };
            });
        }

        public static int Sort(Ctx c) { return c.Q("sortBy") == "BestLap" || c.Q("sortBy") == "0" ? 0 : 1; }

        public static int Type(string scoreType)
        {
            int i;
            if (int.TryParse(scoreType, out i)) return i;
            var names = new[] { "Tour", "Cup", "Event", "TargetTime", "MyTracks" };
            return Math.Max(0, Array.IndexOf(names, scoreType));
        }

        public static GhostCarData Attach(Score s, GhostCarData g)
        {
            s.Ghost = new GhostCarData { Id = s.Ghost != null ? s.Ghost.Id : Store.NewId(), Highscore = s.H, Data = g.Data, Version = g.Version, ScoreType = s.Type, GhostType = g.GhostType };
            return s.Ghost;
        }

        static GhostCarData GhostOf(Score s) { return s == null ? null : s.Ghost; }

        public static int At(string csv, int i) { var a = csv.Split(','); return i >= 0 && i < a.Length ? int.Parse(a[i]) : 0; }
    }
}
