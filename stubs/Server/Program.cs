// Stand-in of the game's server: ASP.NET Core on 127.0.0.1, REST under <address>api/ (token in X-ZUMO-AUTH) and the
// SignalR hub PlayerHub at <address>signalr/PlayerHub (also <address>signalr), all in memory (Store.cs).
// Start: `dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT` (or ASPNETCORE_URLS; default
// http://127.0.0.1:5080), or in-process: Program.Start(url) (port 0 = a free one), Program.Address(app), Program.Stop(app).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Server
{
    public static class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        static Timer ticker;

        public static void Main(string[] args)
        {
            var app = Build(args, null);
            app.Run();
        }

        /// <summary>Starts the stand-in on url (port 0 picks a free one) and returns the running app; Address(app) is its base.</summary>
        public static WebApplication Start(string url)
        {
            var app = Build(new string[0], url);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static void Stop(WebApplication app)
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        /// <summary>The base address the client is pointed at, ending in "/" (MobileApp appends "api/...").</summary>
        public static string Address(WebApplication app) { return app.Urls.First().TrimEnd('/') + "/"; }

        static WebApplication Build(string[] args, string url)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSignalR();
            if (url != null) builder.WebHost.UseUrls(url);
            else if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls(DefaultUrl);
            var app = builder.Build();

            // The client joins paths by concatenation ("tour//nor", "<address>/signalr"): collapse repeated slashes
            // and drop a trailing one before routing.
            app.Use((ctx, next) =>
            {
                var p = Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/");
                ctx.Request.Path = p.Length > 1 ? p.TrimEnd('/') : p;
                return next(ctx);
            });
            app.UseRouting();
            app.UseWebSockets();

            app.MapGet("/api/test", () => Results.Content("\"OK\"", "application/json"));
            PlayerApi.Map(app);
            RaceApi.Map(app);
            ContestApi.Map(app);
            TeamApi.Map(app);
            app.MapFallback(() => Results.Content(Api.Json(new BadRequest { Message = "No such endpoint" }), "application/json", null, 404));
            app.MapHub<PlayerHub>("/signalr");
            app.MapHub<PlayerHub>("/signalr/playerhub");

            PlayerHub.HubContext = app.Services.GetRequiredService<IHubContext<PlayerHub>>();
            if (ticker == null) ticker = new Timer(_ => { lock (Store.Gate) Store.Tick(); }, null, 1000, 1000);
            return app;
        }
    }

    /// <summary>Refuses a request: the reply is a BadRequest JSON {"Message": ...} as MobileApp parses it.</summary>
    public class Refused : Exception { public int Status; public Refused(string message, int status = 400) : base(message) { Status = status; } }

    /// <summary>One request as the endpoint handlers see it: query values and the player whose token came with it.</summary>
    public class Ctx
    {
        public HttpContext Http; public User U; public PlayerState Me;
        public string Q(string key) { var v = Http.Request.Query[key]; return v.Count == 0 ? null : v[0]; }
        public int I(string key, int fallback = 0) { int i; return int.TryParse(Q(key), out i) ? i : fallback; }
        public int? N(string key) { int i; return int.TryParse(Q(key), out i) ? i : (int?)null; }
        public bool B(string key) { return string.Equals(Q(key), "True", StringComparison.OrdinalIgnoreCase); }
        public string Base { get { return Http.Request.Scheme + "://" + Http.Request.Host + "/"; } }
        public string MeId { get { return Me == null ? null : Me.P.Id; } }
        public void Need(bool ok, string message) { if (!ok) throw new Refused(message); }
    }

    public static class Api
    {
        /// <summary>The token MobileApp (X-ZUMO-AUTH) or a SignalR client (Bearer, access_token) sends.</summary>
        public static string Token(HttpContext http)
        {
            string t = http.Request.Headers["X-ZUMO-AUTH"];
            if (string.IsNullOrEmpty(t)) { string a = http.Request.Headers["Authorization"]; if (a != null && a.StartsWith("Bearer ")) t = a.Substring(7); }
            if (string.IsNullOrEmpty(t)) t = http.Request.Query["access_token"];
            return t;
        }

        public static User UserFor(HttpContext http)
        {
            var t = Token(http);
            return string.IsNullOrEmpty(t) ? null : Store.Users.Values.FirstOrDefault(x => x.Token == t);
        }

        public static string Json(object o) { return JsonConvert.SerializeObject(o); }

        static IResult Reply(HttpContext http, string body, bool auth, Func<Ctx, string, object> handle)
        {
            try
            {
                lock (Store.Gate)
                {
                    Store.Tick();
                    var ctx = new Ctx { Http = http, U = UserFor(http) };
                    ctx.Me = ctx.U == null ? null : Store.PlayerOf(ctx.U.Id);
                    if (auth && ctx.U == null) throw new Refused("Unauthorized", 401);
                    if (auth && ctx.Me == null && http.Request.Path != "/api/player/login") throw new Refused("Player not logged in", 401);
                    return Results.Content(Json(handle(ctx, body)), "application/json");
                }
            }
            catch (Refused r) { return Results.Content(Json(new BadRequest { Message = r.Message }), "application/json", null, r.Status); }
            catch (JsonException e) { return Results.Content(Json(new BadRequest { Message = "Bad request body: " + e.Message }), "application/json", null, 400); }
        }

        public static void Get(this IEndpointRouteBuilder app, string path, Func<Ctx, object> f, bool auth = true)
        {
            app.MapGet("/api/" + path.TrimEnd('/'), (HttpContext http) => Reply(http, null, auth, (c, b) => f(c)));
        }

        public static void Delete(this IEndpointRouteBuilder app, string path, Func<Ctx, object> f)
        {
            app.MapDelete("/api/" + path.TrimEnd('/'), (HttpContext http) => Reply(http, null, true, (c, b) => f(c)));
        }

        public static void Post<T>(this IEndpointRouteBuilder app, string path, Func<Ctx, T, object> f, bool auth = true)
        {
            app.MapPost("/api/" + path.TrimEnd('/'), async (HttpContext http) =>
            {
                string body;
                using (var r = new StreamReader(http.Request.Body)) body = await r.ReadToEndAsync();
                return Reply(http, body, auth, (c, b) =>
                {
                    var item = string.IsNullOrWhiteSpace(b) ? default(T) : JsonConvert.DeserializeObject<T>(b);
                    c.Need(item != null, "Request body missing");
                    return f(c, item);
                });
            });
        }
    }
}
