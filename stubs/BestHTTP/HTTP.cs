// Replaces Best HTTP's HTTPRequest/HTTPResponse (the members the game calls) with System.Net.Http.HttpClient.
// Send returns the request itself; Dispose does not cancel it; the callback and the state change run on the
// engine's main thread; the request is an IEnumerator that runs until the request has finished.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest : IEnumerator, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20) })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public byte[] RawData { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        internal IEnumerable<KeyValuePair<string, string>> Headers { get { return headers; } }

        public HTTPRequest Send()
        {
            // The state goes straight to Processing here. Best HTTP first sets Queued and only
            // moves to Processing once its manager picks the request up.
            State = HTTPRequestStates.Processing;
            SynchronizationContext main = UnityEngine.Engine.MainThread;
            Task.Run(async () =>
            {
                HTTPRequestStates state;
                HTTPResponse response = null;
                Exception error = null;
                using (var timeout = new CancellationTokenSource(Timeout))
                {
                    try
                    {
                        response = await Run(timeout.Token);
                        state = HTTPRequestStates.Finished;
                    }
                    catch (Exception e)
                    {
                        error = e;
                        state = timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut
                            : IsConnectTimeout(e) ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
                    }
                }
                main.Post(_ =>
                {
                    Response = response;
                    Exception = error;
                    State = state;
                    Callback?.Invoke(this, response);
                }, null);
            });
            return this;
        }

        async Task<HTTPResponse> Run(CancellationToken token)
        {
            using (var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri))
            {
                if (RawData != null) message.Content = new ByteArrayContent(RawData);
                foreach (var h in headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage reply = await client.SendAsync(message, token))
                {
                    byte[] data = await reply.Content.ReadAsByteArrayAsync(token);
                    return new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase, data);
                }
            }
        }

        static bool IsConnectTimeout(Exception e)
        {
            for (; e != null; e = e.InnerException) if (e is TimeoutException) return true;
            return false;
        }

        // Best HTTP's Dispose only frees buffers: a sent request still finishes and calls back.
        public void Dispose() { }

        // As a coroutine: one frame per MoveNext until the request has reached a final state.
        public object Current { get { return null; } }
        public bool MoveNext() { return State < HTTPRequestStates.Finished; }
        public void Reset() { throw new NotSupportedException(); }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
    }
}
