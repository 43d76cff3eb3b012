// Stand-in of the game's server: the current cup and event (Catalogue), their pools, joins, scores, standings,
// positions and ghosts; Store.Tick ends them when their time is up.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    /// <summary>
    /// Registers the cup and event endpoints on the route builder, each handler taking the caller
    /// from the context and working on the current Store.Cup or Store.Event. Scores live in Store
    /// under a kind, CupScore or EventScore, together with a pool id, so cup and event scores on
    /// the same map stay apart, and each score post re-ranks its own pool. Cup handlers look a pool
    /// up by the id the client sends, while the event score post also forces the map to the event's
    /// first map.
    /// </summary>
    public static class ContestApi
    {
        /// <summary>
        /// Kinds passed to Store.Post and Store.On to keep cup and event scores apart, even on the
        /// same map.
        /// </summary>
        const int CupScore = 1, EventScore = 2;

        public static void Map(IEndpointRouteBuilder app)
        {
            app.Get("cup/", c => Store.CupPreviewOf(c.MeId));
            // The first item must be the current cup's id; the second goes to Store.Join together
            // with the cup's participant cap.
            app.Post<CQ<string, int, int>>("cup/join/", (c, q) =>
            {
                c.Need(q.FirstItem == Store.Cup.Id, "This cup is over");
                var pool = Store.Join(Store.Cup, c.MeId, q.SecondItem, Catalogue.Config.CupMaxParticipants);
                PlayerHub.Push(c.MeId, "updateCups", new Result<Player>(Store.Public(c.Me)));
                return pool.Id;
            });
            app.Get("cup/scoreboards/", c => Store.Standings(CupPool(c, c.Q("cupPoolId"))));
            app.Get("cup/positions/", c =>
            {
                var pool = CupPool(c, c.Q("cupPoolId"));
                var user = c.Q("userId") ?? c.MeId;
                // One entry per cup map, in Cup.MapIds order: the place of userId (or the caller)
                // by ascending total within the pool, starting at 1, or null when there is no
                // score on that map. For example, totals 50, 48 and 52 with the user at 48 give 1.
                return Store.Cup.MapIds.Select(id =>
                {
                    var ranked = Store.On(id, CupScore, pool.Id).OrderBy(x => x.H.Total).ToList();
                    int i = ranked.FindIndex(x => x.H.Player.Id == user);
                    return i < 0 ? (int?)null : i + 1;
                }).ToList();
            });
            app.Post<CQ<BaseHighscore, ResponseScoreFilter>>("highscore/cup/nor", (c, q) =>
            {
                var pool = CupPool(c, q.FirstItem.CupPoolId);
                // The caller must belong to the pool and the map must be one of the cup's. The
                // score's player is then taken from the server's record, not from the client's
                // data.
                c.Need(pool.Members.Contains(c.MeId) && Store.Cup.MapIds.Contains(q.FirstItem.MapId), "Not in this cup");
                bool lap, total;
                q.FirstItem.Player = c.Me.P;
                // Post reports through lap and total whether the best lap and the total improved.
                // The cup and pool ids are stamped on the stored highscore after it is posted.
                var s = Store.Post(q.FirstItem, CupScore, pool.Id, out lap, out total);
                s.H.CupId = Store.Cup.Id; s.H.CupPoolId = pool.Id;
                var r = Store.Rank<NewPostCupScoreResult>(Store.On(s.H.MapId, CupScore, pool.Id), c.MeId, q.SecondItem.SortBy, q.SecondItem.Limit, q.SecondItem.Offset, null, null);
                r.BestLapImproved = lap; r.TotalImproved = total; r.ScoreboardItems = Store.Standings(pool); r.Player = Store.Public(c.Me);
                return r;
            });
            app.Get("highscore/cup/", c =>
            {
                // The pool id comes from the query, or else from the caller's pool in the current
                // cup; when the caller has none, the Id of a fresh Pool is looked up instead.
                var poolId = c.Q("cupPoolId") ?? (Store.PoolOf(Store.Cup, c.MeId) ?? new Pool()).Id;
                var pool = Store.Cup.Pools.FirstOrDefault(p => p.Id == poolId);
                // With no matching pool, the map's cup scores are ranked without the pool filter,
                // and the standings are sent empty.
                var scores = pool == null ? Store.On(c.Q("mapId"), CupScore) : Store.On(c.Q("mapId"), CupScore, pool.Id);
                var r = Store.Rank<CupScoreResult>(scores, c.MeId, RaceApi.Sort(c), c.I("limit", 10), c.N("offset"), null, c.Q("friendIds"));
                r.ScoreboardItems = pool == null ? new List<CupStandingItem>() : Store.Standings(pool);
                return r;
            });
            // Other players' ghosts in the pool, fastest total first, at most count of them (10 by
            // default); scores without a ghost are skipped.
            app.Get("ghost/cup/pool/", c => Store.On(c.Q("mapId"), CupScore, CupPool(c, c.Q("cupPoolId")).Id)
                .Where(x => x.Ghost != null && x.H.Player.Id != c.MeId).OrderBy(x => x.H.Total).Take(c.I("count", 10)).Select(x => x.Ghost).ToList());

            app.Get("event/", c => Store.EventPreviewOf(Store.Event, c.MeId));
            app.Post<CQ<string>>("event/join/", (c, q) =>
            {
                c.Need(q.FirstItem == Store.Event.Id, "This event is over");
                return Store.Join(Store.Event, c.MeId, 0, Catalogue.Config.EventMaxParticipants).Id;
            });
            app.Get("event/stats/", c =>
            {
                var pool = EventPool(c, c.Q("eventPoolId"));
                return new EventStatistics { Participants = pool.Members.Count, TopScores = Store.EventBoard(pool).Take(3).Select(x => x.Highscore).ToList() };
            });
            app.Post<CQ<BaseHighscore, ResponseScoreFilter>>("highscore/event/", (c, q) =>
            {
                var pool = EventPool(c, q.FirstItem.EventPoolId);
                c.Need(pool.Members.Contains(c.MeId), "Not in this event");
                bool lap, total;
                // The map is always the event's first map, whatever the client sent.
                q.FirstItem.Player = c.Me.P; q.FirstItem.MapId = Store.Event.MapIds[0];
                var s = Store.Post(q.FirstItem, EventScore, pool.Id, out lap, out total);
                s.H.EventId = Store.Event.Id; s.H.EventPoolId = pool.Id;
                var board = Store.EventBoard(pool);
                // The caller's position is found by the new highscore's id on the board; the mini
                // board holds Limit entries, or 10 when Limit is zero or negative.
                return new PostEventScoreResult { HighscoreId = s.H.Id, PlayerPosition = board.First(x => x.Highscore.Id == s.H.Id).Position, MiniScoreboard = board.Take(q.SecondItem.Limit > 0 ? q.SecondItem.Limit : 10).ToList() };
            });
            app.Get("highscore/event/", c =>
            {
                // Unlike the cup lookups, a missing or unknown pool id falls back to the caller's
                // own pool, and having no pool gives an empty ranking.
                var pool = Store.Event.Pools.FirstOrDefault(p => p.Id == c.Q("eventPoolId")) ?? Store.PoolOf(Store.Event, c.MeId);
                var scores = pool == null ? Enumerable.Empty<Score>() : Store.On(Store.Event.MapIds[0], EventScore, pool.Id);
                return Store.Rank<ScoreResult>(scores, c.MeId, RaceApi.Sort(c), c.I("limit", 10), c.N("offset"), null, c.Q("friendIds"));
            });
            // Keeps EventBoard order and maps each row back to its stored Score by highscore
            // reference to reach the ghost; at most count ghosts are returned (4 by default).
            app.Get("ghost/event/", c => Store.EventBoard(EventPool(c, c.Q("eventPoolId"))).Select(x => Store.Scores.First(s => s.H == x.Highscore))
                .Where(x => x.Ghost != null && x.H.Player.Id != c.MeId).Take(c.I("count", 4)).Select(x => x.Ghost).ToList());
        }

        /// <summary>
        /// Shared lookup for handlers that need an existing pool of the current cup; c.Need is
        /// given a false condition when the id matches none of them.
        /// </summary>
        static Pool CupPool(Ctx c, string id)
        {
            var pool = Store.Cup.Pools.FirstOrDefault(p => p.Id == id);
            c.Need(pool != null, "No such cup pool");
            return pool;
        }

        static Pool EventPool(Ctx c, string id)
        {
            var pool = Store.Event.Pools.FirstOrDefault(p => p.Id == id);
            c.Need(pool != null, "No such event pool");
            return pool;
        }
    }
}
