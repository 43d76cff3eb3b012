// Stand-in of the game's server: accounts (register, login with token), the player and its stats, my-tracks
// slots and coins, multipliers, mailbox, game-data backups and error reports.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class PlayerApi
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            app.Post<AuthRequest>("register/", (c, r) =>
            {
                c.Need(!string.IsNullOrEmpty(r.UserId) && !string.IsNullOrEmpty(r.Password), "UserId and Password are needed");
                c.Need(!Store.Users.ContainsKey(r.UserId), "User already registered");
                Store.Users[r.UserId] = new User { Id = r.UserId, Password = r.Password };
                return new AuthRequest { UserId = r.UserId, Password = r.Password, IsMobile = r.IsMobile, Platform = r.Platform, ApiVersion = r.ApiVersion, LoginVersion = r.LoginVersion, ServerUrl = c.Base };
            }, false);

            app.Post<AuthRequest>("login/", (c, r) =>
            {
                User u;
                if (r.UserId == null || !Store.Users.TryGetValue(r.UserId, out u) || u.Password != r.Password) throw new Refused("Wrong user id or password", 401);
                u.Token = Store.NewId();
                return new MobileAppUser { AuthenticationToken = u.Token, UserId = u.Id, SignalrId = u.Id, ServerUrl = c.Base };
            }, false);

            app.Post<CQ<string>>("player/login/", (c, q) =>
            {
                var s = c.Me ?? Store.NewPlayer(c.U.Id, q.FirstItem);
                var since = DateTime.UtcNow - s.LastLogin;
                s.LastLogin = DateTime.UtcNow;
                return new LoginPlayerResult
                {
                    Player = Store.Public(s), LevelCaps = Catalogue.LevelCaps, LeagueRankCaps = Catalogue.LeagueCaps, MultiplierData = Store.Multipliers(s),
                    RaceCentralConfig = Catalogue.Config, TimeSinceLastLogin = since, IsNicknameChangeAllowed = s.NickChanges < Catalogue.Config.NickNameChangesAllowed
                };
            });

            app.Post<object>("error/", (c, e) => { Store.Errors.Add(e); return null; }, false);

            app.Post<PlayerStats>("player/updatestats/", (c, st) =>
            {
                var s = Store.PlayerOf(st.id) ?? c.Me;
                c.Need(s == c.Me, "Stats of another player");
                Store.AddStats(s, st.coins, st.tickets, st.experience, st.leaguePoints);
                return Api.Json(new Result<CQ<string, Player>>(new CQ<string, Player> { FirstItem = Store.NewId(), SecondItem = Store.Public(s) }));
            });

            app.Post<Player>("player/", (c, p) =>
            {
                var s = c.Me;
                c.Need(p.Id == null || p.Id == s.P.Id, "Profile of another player");
                if (p.Nickname != null && p.Nickname != s.P.Nickname) s.NickChanges++;
                s.P.Nickname = p.Nickname ?? s.P.Nickname; s.P.AvatarCode = p.AvatarCode; s.P.CountryCode = p.CountryCode ?? s.P.CountryCode; s.P.FacebookId = p.FacebookId;
                Store.Changed(s);
                return Store.Public(s);
            });

            app.Get("player/facebook/", c =>
            {
                var fb = (c.Q("fbIds") ?? "").Split(',');
                return Store.Players.Values.Where(s => s.P.FacebookId != null && fb.Contains(s.P.FacebookId)).Select(s => s.P.Id).ToList();
            });

            app.Get("player/gamercard/", c =>
            {
                var s = Store.PlayerOf(c.Q("userId"));
                c.Need(s != null, "No such player");
                var t = Store.TeamOf(s.P.Id);
                var cp = Store.CompactOf(s.P.Id);
                return new PublicPlayer
                {
                    Id = cp.Id, Nickname = cp.Nickname, LeaguePoints = cp.LeaguePoints, FacebookId = cp.FacebookId, CountryCode = cp.CountryCode, AvatarCode = cp.AvatarCode,
                    Experience = s.P.Experience, TeamData = t == null ? null : Store.Full(t, false), CupsFinishedTotal = s.Cups, Cup1stPlaces = s.CupPlaces[0], Cup2ndPlaces = s.CupPlaces[1],
                    Cup3rdPlaces = s.CupPlaces[2], ToursTotalCount = s.Tours, TourGoldTiers = s.TourTiers[0], TourSilverTiers = s.TourTiers[1], TourBronzeTiers = s.TourTiers[2], TourConsolationTiers = s.TourTiers[3]
                };
            });

            app.Get("player/mytracks/public/", c => { var m = Store.Slot(c.Q("userId"), c.I("slot")); return new BaseMyTrack { MapData = m == null ? null : m.Map, Slot = c.I("slot") }; });
            app.Get("player/mytracks/compact/", c =>
            {
                // An empty slot has no track: the client then shows it empty and edits it offline.
                var m = Store.Slot(c.Q("userId"), c.I("slot"));
                c.Need(m != null, "No track in this slot");
                return MyTrackOf(m, new MyTrack { Slot = c.I("slot") });
            });
            app.Get("player/mytracks/full/", c =>
            {
                MapState m;
                c.Need(Store.Maps.TryGetValue(c.Q("mapId") ?? "", out m), "No such map");
                var target = Store.On(m.Map.Id, 3).FirstOrDefault();
                var others = Store.On(m.Map.Id, 4).Where(x => x.H.Player.Id != m.CreatorId).ToList();
                var st = MyTrackOf(m, new MyTrackStatistics { Slot = m.Slot });
                st.TotalPlayers = others.Count; st.Wins = others.Count(x => target != null && x.H.Total >= target.H.Total); st.Loses = others.Count - st.Wins;
                st.WasInCup = Store.Cup.MapIds.Contains(m.Map.Id); st.WasInEvent = Store.Event.MapIds.Contains(m.Map.Id);
                st.TotalVotes = m.Votes.Count; st.MaxVotes = Math.Max(1, st.TotalPlayers);
                return st;
            });

            app.Post<CQ<string>>("player/mytracks/claim/", (c, q) =>
            {
                MapState m;
                c.Need(Store.Maps.TryGetValue(q.FirstItem ?? "", out m) && m.CreatorId == c.MeId, "Not your map");
                var reward = new RewardData { RewardId = Store.NewId(), Coins = Store.CurrentCoins(m) };
                // The claim starts the income again; the client pays the coins itself through updatestats.
                m.LastClaimed = DateTime.UtcNow;
                return reward;
            });

            app.Get("map/getcoins/", c =>
            {
                var m = Store.Slot(c.MeId, c.I("slot"));
                return Api.Json(new Result<CQ<int, int>>(new CQ<int, int> { FirstItem = c.I("slot"), SecondItem = m == null ? 0 : Store.CurrentCoins(m) }));
            });

            app.Get("player/search/", c =>
            {
                var name = c.Q("userName") ?? "";
                return Store.Players.Values.Where(s => s.P.Nickname != null && s.P.Nickname.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).Select(Store.Public).ToList();
            });

            app.Post<CQ<float>>("player/updateadmultiplier", (c, q) => { c.Me.M.AdMultiplier = q.FirstItem; Store.MultipliersChanged(c.Me); return Store.Multipliers(c.Me); });
            app.Post<CQ<float, int>>("player/updaterewardmultiplier", (c, q) =>
            {
                c.Me.M.RewardMultiplier = q.FirstItem; c.Me.RewardEnd = DateTime.UtcNow.AddHours(q.SecondItem);
                Store.MultipliersChanged(c.Me);
                return Store.Multipliers(c.Me);
            });

            app.Get("player/mailbox/", c => { var s = Store.PlayerOf(c.Q("userId")) ?? c.Me; c.Need(s == c.Me, "Mailbox of another player"); return s.Mail; });
            app.Post<CQ<string>>("player/mailbox/claim/nor", (c, q) =>
            {
                var mail = c.Me.Mail;
                var cup = mail.CupResults.FirstOrDefault(x => x.RewardData != null && x.RewardData.RewardId == q.FirstItem);
                var ev = mail.EventResults.FirstOrDefault(x => x.RewardData != null && x.RewardData.RewardId == q.FirstItem);
                var reward = cup != null ? cup.RewardData : ev != null ? ev.RewardData : mail.MyTracksRewards.FirstOrDefault(x => x.RewardId == q.FirstItem);
                c.Need(reward != null, "No such reward");
                // The claim marks the reward taken; the client pays it out itself through updatestats.
                mail.CupResults.Remove(cup); mail.EventResults.Remove(ev); mail.MyTracksRewards.Remove(reward);
                return reward.RewardId;
            });

            app.Post<PlayerGameData>("gamedata/", (c, d) =>
            {
                Store.Backups.RemoveAll(b => b.UserId == d.UserId || Same(b, d.FacebookId, d.GoogleId));
                d.TicketId = Store.NewId();
                d.TimeLeft = TimeSpan.FromMinutes(Catalogue.Config.TicketExpirationMins);
                Store.Backups.Add(d);
                return d;
            });
            app.Get("gamedata/", c => Store.Backups.LastOrDefault(b => Same(b, c.Q("FacebookId"), c.Q("GoogleId"))));
            app.Delete("gamedata/", c => { int n = Store.Backups.RemoveAll(b => Same(b, c.Q("FacebookId"), c.Q("GoogleId"))); return n + " deleted"; });
        }

        static T MyTrackOf<T>(MapState m, T t) where T : MyTrack
        {
            if (m == null) return t;
            var owner = Store.PlayerOf(m.CreatorId);
            t.MapData = m.Map; t.Slot = m.Slot; t.CurrentLeagueRank = owner == null ? 0 : Store.LeagueCap(owner.P.LeaguePoints).LeagueRank;
            t.TargetTimeLeaguePoints = Catalogue.TargetTimeLeaguePoints; t.CoinsPerHour = Catalogue.MyTrackCoinsPerHour; t.MaxCoins = Catalogue.MyTrackMaxCoins;
            t.CurrentCoins = Store.CurrentCoins(m); t.LastClaimed = m.LastClaimed; t.RefreshTime = DateTime.UtcNow.AddHours(1);
            var locked = m.Published + Catalogue.MyTrackLockTime - DateTime.UtcNow;
            m.Map.LockTime = locked > TimeSpan.Zero ? locked : TimeSpan.Zero;
            return t;
        }

        static bool Same(PlayerGameData b, string facebookId, string googleId)
        {
            return (facebookId != null && b.FacebookId == facebookId) || (googleId != null && b.GoogleId == googleId);
        }
    }
}
