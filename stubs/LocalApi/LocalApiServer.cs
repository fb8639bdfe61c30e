// Stand-in for the communicator app's local API on localhost:5505, as far as the plug-in uses it:
// POST /connect opens a session, /channel is the session's WebSocket, GET /api takes a command.
// The app's events are played by hand: each line typed on standard input (or given to Send) goes,
// as it is, to every open channel. Commands are printed, never interpreted.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LocalApi
{
    public class LocalApiServer : IDisposable
    {
        /// <summary>
        /// Set by the --refuse option: the app then refuses the registration of each channel.
        /// </summary>
        public static bool RefuseRegistration;

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, bool> _sessions = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<WebSocket, string> _channels = new ConcurrentDictionary<WebSocket, string>();
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        public LocalApiServer()
        {
            _listener.Prefixes.Add("http://localhost:5505/");
            _listener.Start();
            _ = AcceptLoop();
        }

        /// <summary>
        /// The query of each /api request of a known session, in the order they came.
        /// </summary>
        public ConcurrentQueue<NameValueCollection> Requests { get; } = new ConcurrentQueue<NameValueCollection>();

        public int OpenChannels => _channels.Count;

        public static async Task Main(string[] args)
        {
            RefuseRegistration = args.Contains("--refuse");
            using var api = new LocalApiServer();
            Console.WriteLine("Local API on http://localhost:5505/; each line typed here goes to every open channel.");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                await api.Send(line);
            }
        }

        public async Task Send(string message)
        {
            foreach (var ws in _channels.Keys)
            {
                await SendTo(ws, message);
            }
        }

        /// <summary>
        /// Ends every open channel normally, as the app does when it stops.
        /// </summary>
        public async Task Close()
        {
            foreach (var ws in _channels.Keys)
            {
                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            }
        }

        private async Task SendTo(WebSocket ws, string message)
        {
            await _sendLock.WaitAsync();
            try
            {
                await ws.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (WebSocketException)
            {
                // The client has gone; the channel's read loop removes it.
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                try
                {
                    _ = Handle(await _listener.GetContextAsync());
                }
                catch (Exception) when (!_listener.IsListening)
                {
                }
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var sessionId = request.QueryString["session_id"];
            var known = sessionId != null && _sessions.ContainsKey(sessionId);
            var response = "";
            switch (request.Url.AbsolutePath)
            {
                case "/connect" when request.HttpMethod == "POST":
                    sessionId = Guid.NewGuid().ToString("N");
                    _sessions[sessionId] = true;
                    Console.WriteLine("connect: session " + sessionId);
                    response = "{\"session_id\": \"" + sessionId + "\"}";
                    break;
                case "/channel" when known && request.IsWebSocketRequest:
                    await Channel((await context.AcceptWebSocketAsync(null)).WebSocket, sessionId);
                    return;
                case "/api" when known && request.HttpMethod == "GET":
                    Requests.Enqueue(request.QueryString);
                    Console.WriteLine("api: " + string.Join(" ", request.QueryString.AllKeys.Select(k => k + "=" + request.QueryString[k])));
                    break;
                default:
                    context.Response.StatusCode = 404;
                    break;
            }
            var body = Encoding.UTF8.GetBytes(response);
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }

        /// <summary>
        /// Registers the client on the new channel, then keeps it open until the client closes it.
        /// </summary>
        private async Task Channel(WebSocket ws, string sessionId)
        {
            Console.WriteLine("channel open: session " + sessionId);
            _channels[ws] = sessionId;
            await SendTo(ws, "{\"notification\":{\"event\":\"registration\",\"parameters\":{\"accepted\":" + (RefuseRegistration ? "false" : "true") + "}}}");
            try
            {
                var buffer = new byte[4096];
                while ((await ws.ReceiveAsync(buffer, CancellationToken.None)).MessageType != WebSocketMessageType.Close)
                {
                }
                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            }
            catch (WebSocketException)
            {
            }
            _channels.TryRemove(ws, out _);
            Console.WriteLine("channel closed: session " + sessionId);
        }

        public void Dispose()
        {
            _listener.Close();
            foreach (var ws in _channels.Keys)
            {
                ws.Abort();
            }
        }
    }
}
