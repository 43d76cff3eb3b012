// Stand-in of the game's server: teams with members and roles (Creator 0, Administrator 1, Normal 2, Invited 3 =
// a join request), joins, leaves, kicks, promotions, and rankings by the members' league points.
using System.Linq;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class TeamApi
    {
        const int Creator = 0, Admin = 1, Normal = 2, Invited = 3;
        const int Public = 0, InviteOnly = 1, Hidden = 2;

        public static void Map(IEndpointRouteBuilder app)
        {
            app.Get("team/search/", c =>
            {
                var name = c.Q("teamName") ?? "";
                return Store.Teams.Values.Where(t => t.D.Visibility != Hidden && t.D.Name.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) >= 0).Select(Store.Compact).ToList();
            });
            app.Get("team/rankings/global/", c =>
            {
                var ranked = Store.Teams.Values.OrderByDescending(Store.TeamScore).ToList();
                var mine = Store.TeamOf(c.MeId);
                int i = ranked.IndexOf(mine);
                return new TeamRankingsData { TeamDatas = ranked.Take(50).Select(Store.Compact).ToList(), CurrentTeamPosition = i < 0 ? (int?)null : i + 1, CurrentTeamData = mine == null ? null : Store.Compact(mine) };
            });
            app.Get("team/", c =>
            {
                Team t;
                c.Need(Store.Teams.TryGetValue(c.Q("teamId") ?? "", out t), "No such team");
                return Store.Full(t, c.B("isAdmin") && Role(t, c.MeId) <= Admin);
            });
            app.Post<TeamData>("team/", (c, d) =>
            {
                c.Need(!string.IsNullOrWhiteSpace(d.Name), "The team needs a name");
                c.Need(!Store.Teams.Values.Any(t => t.D.Name == d.Name), "This team name is taken");
                c.Need(Store.TeamOf(c.MeId) == null, "You are already in a team");
                d.Id = Store.NewId();
                var team = new Team { D = d };
                team.Members.Add(new TeamMember { Player = Store.CompactOf(c.MeId), TeamRole = Creator });
                Store.Teams[d.Id] = team;
                Store.Changed(c.Me);
                return Store.Full(team, true);
            });
            app.Post<CQ<string, string>>("team/join/", (c, q) =>
            {
                Team t;
                c.Need(Store.Teams.TryGetValue(q.FirstItem ?? "", out t), "No such team");
                var user = Store.PlayerOf(q.SecondItem) ?? c.Me;
                c.Need(Store.TeamOf(user.P.Id) == null, "Already in a team");
                c.Need(t.D.Visibility != Hidden, "This team takes no members");
                c.Need(t.Members.Count(m => m.TeamRole != Invited) < Catalogue.TeamMaxMembers, "This team is full");
                t.Members.Add(new TeamMember { Player = Store.CompactOf(user.P.Id), TeamRole = t.D.Visibility == Public ? Normal : Invited });
                Store.Changed(user);
                return Store.Full(t, false);
            });
            app.Post<TeamData>("team/leave/", (c, d) =>
            {
                var t = Store.TeamOf(c.MeId);
                c.Need(t != null && t.D.Id == d.Id, "Not in this team");
                var me = t.Members.First(m => m.Player.Id == c.MeId);
                t.Members.Remove(me);
                var next = t.Members.Where(m => m.TeamRole != Invited).OrderBy(m => m.TeamRole).FirstOrDefault();
                if (me.TeamRole == Creator && next != null) { next.TeamRole = Creator; Store.Changed(Store.PlayerOf(next.Player.Id)); }
                if (next == null) { Store.Teams.Remove(t.D.Id); foreach (var m in t.Members) Store.Changed(Store.PlayerOf(m.Player.Id)); t.Members.Clear(); }
                Store.Changed(c.Me);
                return Store.Full(t, false);
            });
            Admin_("team/promote/", (t, m) => { if (m.TeamRole == Normal) m.TeamRole = Admin; });
            Admin_("team/kick/", (t, m) => { if (m.TeamRole != Creator) t.Members.Remove(m); });
            Admin_("team/decline/", (t, m) => { if (m.TeamRole == Invited) t.Members.Remove(m); });
            Admin_("team/accept/", (t, m) => { if (m.TeamRole == Invited) m.TeamRole = Normal; });

            void Admin_(string path, System.Action<Team, TeamMember> act)
            {
                app.Post<CQ<string>>(path, (c, q) =>
                {
                    var t = Store.TeamOf(c.MeId);
                    c.Need(t != null && Role(t, c.MeId) <= Admin, "Only the team's creator or an administrator may do this");
                    var m = t.Members.FirstOrDefault(x => x.Player.Id == q.FirstItem);
                    c.Need(m != null, "No such member");
                    act(t, m);
                    Store.Changed(Store.PlayerOf(q.FirstItem));
                    return Store.Full(t, true);
                });
            }
        }

        static int Role(Team t, string userId) { var m = t.Members.FirstOrDefault(x => x.Player.Id == userId); return m == null ? int.MaxValue : m.TeamRole; }
    }
}
