// Replaces BestHTTP.SignalR (Connection, Hub, the message types, IAuthenticationProvider as the game calls them)
// by handing on to the ASP.NET Core SignalR client: each hub is reached at "<connection uri>/<hub name>".
// Hub calls and server pushes travel for real; a value sent that is a string, number or bool arrives as itself,
// an object or array as a Newtonsoft JToken. Every event and callback runs on the engine's main thread, where the
// state changes too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.SignalR.Authentication;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;

namespace BestHTTP.SignalR
{
    public enum ConnectionStates { Initial, Authenticating, Negotiating, Connecting, Connected, Reconnecting, Closed }

    public enum RequestTypes { Negotiate, Connect }

    public delegate void OnConnectedDelegate(Connection connection);
    public delegate void OnClosedDelegate(Connection connection);
    public delegate void OnErrorDelegate(Connection connection, string error);
    public delegate void OnStateChanged(Connection connection, ConnectionStates oldState, ConnectionStates newState);
    public delegate void OnNonHubMessageDelegate(Connection connection, object data);
    public delegate void OnPrepareRequestDelegate(Connection connection, HTTPRequest req, RequestTypes type);

    public class Connection
    {
        readonly Hub hub;
        readonly HubConnection hubConnection;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly SynchronizationContext main = UnityEngine.Engine.MainThread;

        public Connection(Uri uri, Hub hub)
        {
            Uri = uri;
            this.hub = hub;
            hubConnection = new HubConnectionBuilder()
                .WithUrl(uri.ToString().TrimEnd('/') + "/" + hub.Name, o => o.Headers = headers)
                .WithAutomaticReconnect()
                .Build();
            // A lost connection is retried (Reconnecting, then Reconnected or, when that fails, closed).
            hubConnection.Reconnecting += e => Post(() => { if (State == ConnectionStates.Connected) { SetState(ConnectionStates.Reconnecting); OnReconnecting?.Invoke(this); } });
            hubConnection.Reconnected += id => Post(() => { if (State == ConnectionStates.Reconnecting) { SetState(ConnectionStates.Connected); OnReconnected?.Invoke(this); } });
            hubConnection.Closed += e => Post(() => { if (State == ConnectionStates.Connected || State == ConnectionStates.Reconnecting) Lost(e == null ? null : e.Message); });
            hub.Attach(this);
        }

        public Uri Uri { get; }
        public ConnectionStates State { get; private set; }
        public IAuthenticationProvider AuthenticationProvider { get; set; }
        public OnPrepareRequestDelegate RequestPreparator { get; set; }

        public event OnConnectedDelegate OnConnected;
        public event OnClosedDelegate OnClosed;
        public event OnErrorDelegate OnError;
        public event OnStateChanged OnStateChanged;
#pragma warning disable CS0067 // the ASP.NET Core protocol has no non-hub messages
        public event OnNonHubMessageDelegate OnNonHubMessage;
#pragma warning restore CS0067
        public event OnConnectedDelegate OnReconnected;
        public event OnConnectedDelegate OnReconnecting;

        public Hub this[string hubName] { get { return string.Equals(hub.Name, hubName, StringComparison.OrdinalIgnoreCase) ? hub : null; } }

        public void Open()
        {
            if (State != ConnectionStates.Initial && State != ConnectionStates.Closed) return;
            SetState(ConnectionStates.Connecting);
            try
            {
                // The headers that the preparator and the authentication provider add go with every request.
                var request = new HTTPRequest(Uri);
                RequestPreparator?.Invoke(this, request, RequestTypes.Connect);
                AuthenticationProvider?.PrepareRequest(request, RequestTypes.Connect);
                headers.Clear();
                foreach (var h in request.Headers) headers[h.Key] = h.Value;
            }
            catch (Exception e) { Lost(e.Message); return; }
            hubConnection.StartAsync().ContinueWith(t => Post(() =>
            {
                if (State != ConnectionStates.Connecting) return;
                if (t.IsFaulted) { Lost(t.Exception.GetBaseException().Message); return; }
                SetState(ConnectionStates.Connected);
                OnConnected?.Invoke(this);
            }));
        }

        public void Close()
        {
            if (State == ConnectionStates.Closed) return;
            SetState(ConnectionStates.Closed);
            hubConnection.StopAsync();
            OnClosed?.Invoke(this);
        }

        void Lost(string error)
        {
            SetState(ConnectionStates.Closed);
            if (error != null) OnError?.Invoke(this, error);
            OnClosed?.Invoke(this);
        }

        void SetState(ConnectionStates state)
        {
            ConnectionStates old = State;
            State = state;
            OnStateChanged?.Invoke(this, old, state);
        }

        internal Task Post(Action action)
        {
            main.Post(_ => action(), null);
            return Task.CompletedTask;
        }

        internal void Listen(string method, OnMethodCallCallbackDelegate callback)
        {
            hubConnection.On(method, new[] { typeof(object) }, (args, state) =>
            {
                var message = new MethodCallMessage(hub.Name, method, args.Select(Token).ToArray());
                return Post(() => callback(hub, message));
            }, null);
        }

        internal bool Invoke(ClientMessage message, OnMethodResultDelegate onResult)
        {
            if (State != ConnectionStates.Connected) return false;
            hubConnection.InvokeCoreAsync(message.Method, typeof(object), message.Args ?? new object[0]).ContinueWith(t => Post(() =>
            {
                if (t.IsFaulted) UnityEngine.Debug.LogWarning("SignalR call " + message.Method + " failed: " + t.Exception.GetBaseException().Message);
                else onResult?.Invoke(hub, message, new ResultMessage(Token(t.Result)));
            }));
            return true;
        }

        // A string, number or bool comes as itself; an object or array as a JToken.
        static object Token(object value)
        {
            JToken token = value is JsonElement e ? JToken.Parse(e.GetRawText()) : value == null ? null : JToken.FromObject(value);
            return token is JValue v ? v.Value : token;
        }
    }
}

namespace BestHTTP.SignalR.Hubs
{
    public delegate void OnMethodCallCallbackDelegate(Hub hub, MethodCallMessage methodCall);
    public delegate void OnMethodResultDelegate(Hub hub, ClientMessage originalMessage, ResultMessage result);

    public class Hub
    {
        readonly Dictionary<string, OnMethodCallCallbackDelegate> handlers = new Dictionary<string, OnMethodCallCallbackDelegate>();
        Connection connection;

        public Hub(string name) { Name = name; }

        public string Name { get; }

        public void On(string method, OnMethodCallCallbackDelegate callback)
        {
            handlers[method] = callback;
            connection?.Listen(method, callback);
        }

        /// <summary>Calls a hub method; the result comes to onResult. False when the connection is not open.</summary>
        public bool Call(string method, OnMethodResultDelegate onResult, params object[] args)
        {
            return connection != null && connection.Invoke(new ClientMessage(this, method, args), onResult);
        }

        internal void Attach(Connection owner)
        {
            connection = owner;
            foreach (var h in handlers) owner.Listen(h.Key, h.Value);
        }
    }
}

namespace BestHTTP.SignalR.Messages
{
    using BestHTTP.SignalR.Hubs;

    public struct ClientMessage
    {
        public readonly Hub Hub;
        public readonly string Method;
        public readonly object[] Args;

        public ClientMessage(Hub hub, string method, object[] args)
        {
            Hub = hub;
            Method = method;
            Args = args;
        }
    }

    /// <summary>A server push: Arguments are the values sent (strings, numbers, bools as themselves, objects as JTokens).</summary>
    public sealed class MethodCallMessage
    {
        public MethodCallMessage(string hub, string method, object[] arguments)
        {
            Hub = hub;
            Method = method;
            Arguments = arguments;
        }

        public string Hub { get; }
        public string Method { get; }
        public object[] Arguments { get; }
    }

    /// <summary>The answer to a hub call: ReturnValue is the value returned (a string as itself, an object as a JToken).</summary>
    public sealed class ResultMessage
    {
        public ResultMessage(object returnValue) { ReturnValue = returnValue; }

        public object ReturnValue { get; }
    }
}

namespace BestHTTP.SignalR.Authentication
{
    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);

    /// <summary>Only PrepareRequest is used: it adds headers to the connection's requests (pre-authentication is not done).</summary>
    public interface IAuthenticationProvider
    {
        void PrepareRequest(HTTPRequest request, RequestTypes type);
    }
}
