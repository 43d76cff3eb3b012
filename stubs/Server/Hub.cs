// Stand-in of the game's server: the SignalR hub PlayerHub (ASP.NET Core SignalR, JSON protocol) at <address>signalr/PlayerHub.
// Each connection with a login token joins its player's group. Server methods ResetStats and GetClock return, and
// the pushes helloWorld, updatePlayer, updateMultipliers, updateCups, cupEnded, eventEnded carry, one string
// argument: the JSON of a Result envelope {"Data":...,"Error":null}, as the client's DeserializeSignalrResponse reads.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace Server
{
    public class PlayerHub : Hub
    {
        public static IHubContext<PlayerHub> HubContext;

        /// <summary>Sends a push to every connection of one player; the result is serialized at once (under the store lock).</summary>
        public static void Push(string userId, string method, object result)
        {
            if (HubContext != null) HubContext.Clients.Group(userId).SendAsync(method, JsonConvert.SerializeObject(result));
        }

        PlayerState Me()
        {
            var u = Api.UserFor(Context.GetHttpContext());
            return u == null ? null : Store.PlayerOf(u.Id);
        }

        public override async Task OnConnectedAsync()
        {
            string nick;
            lock (Store.Gate) { var s = Me(); nick = s == null ? null : s.P.Nickname; if (s != null) Context.Items["id"] = s.P.Id; }
            if (Context.Items.ContainsKey("id")) await Groups.AddToGroupAsync(Context.ConnectionId, (string)Context.Items["id"]);
            await Clients.Caller.SendAsync("helloWorld", JsonConvert.SerializeObject(new Result<string>("Hello " + (nick ?? "guest"))));
        }

        public string ResetStats()
        {
            lock (Store.Gate)
            {
                var s = Me();
                if (s == null) throw new HubException("Unauthorized");
                Store.ResetStats(s);
                return JsonConvert.SerializeObject(new Result<Player>(Store.Public(s)));
            }
        }

        public string GetClock() { return JsonConvert.SerializeObject(new Result<DateTime>(DateTime.UtcNow)); }
    }
}
