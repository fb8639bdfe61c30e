/*
 * Runs one session's channel. Connect opens a WebSocket for the session id and starts a background
 * loop that parses each text message into a NotificationPacketDto and raises Data. Api sends
 * commands as HTTP GET queries through the parent client's HttpClient. Call Connect before relying
 * on Data, and call Disconnect before Dispose so that the loop is stopped and a close frame is
 * sent. Messages that fail to parse are dropped.
 */
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Device.UcOne.Client.Dto;
using Device.UcOne.Client.Dto.Common;
using Device.UcOne.Extensions;
using Device.UcOne.Properties;
using Newtonsoft.Json;
using UC.Common.Extensions;
using UC.Common.Misc;

namespace Device.UcOne.Client {
    public class UcOneChannel : IDisposable {
        public static class Commands {
            public const string SubscribeEvents  = "SubscribeEvents";
            public const string RequestContacts  = "RequestContacts";
            public const string RequestGroups    = "RequestGroups";
            public const string StartCommunication = "StartCommunication";
            public const string CallAnswer       = "CallAnswer";
            public const string CallHangup       = "CallHangup";
            public const string CallHold         = "CallHold";
            public const string CallSendDtmf     = "CallSendDtmf";

        }

        /// <summary>
        /// Shared by all instances; with TypeNameHandling.None, Json.NET ignores "$type" metadata
        /// in incoming messages.
        /// </summary>
        private static readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings {
            TypeNameHandling = TypeNameHandling.None,
        };
        /// <summary>
        /// Registers NotificationJsonConverter once, before any instance parses a packet, so every
        /// parse in RawData goes through it.
        /// </summary>
        static UcOneChannel() {
            _serializerSettings.Converters.Add(new NotificationJsonConverter());
        }
        private readonly ClientWebSocket _ws = new ClientWebSocket();
        /// <summary>
        /// Handle to the read loop; it is null before Connect and after Disconnect.
        /// </summary>
        private RunningTask _rt;
        
        public UcOneChannel(UcOneClient parent, string sessionId) {
            Parent = parent;
            SessionId = sessionId;
        }

        public class ChannelDataEventArgs : EventArgs {
            private readonly string _raw;

            public ChannelDataEventArgs(string raw) {
                _raw = raw;
            }
            
            public bool IsUnknown => NotificationPacket == null;
            public string Raw => _raw;
            public NotificationPacketDto NotificationPacket { get; set; }
        }
        public event EventHandler<ChannelDataEventArgs> Data;

        public UcOneClient Parent { get; }
        public string SessionId { get; }
        /// <summary>
        /// Builds the query from the command and the session id, then copies in the caller's pairs;
        /// the indexer assignment lets a caller's key replace either base entry. The response body
        /// is discarded, and a non-success status makes GetStringAsync throw.
        /// </summary>
        public async Task Api(string cmd, Dictionary<string, string> parameters = null) {
            var data = new Dictionary<string, string> {
                { Resources.UcOneChannel_Api_cmd_, cmd },
                { Resources.UcOneChannel_Api_session_id, SessionId }
            };
            if (parameters != null)
                foreach (var kvp in parameters)
                    data[kvp.Key] = kvp.Value;

            // Unescapify runs on the already-encoded query text, swapping one resource string for
            // another before it is appended to the base address.
            var uri = Resources.UcOneChannel_Api_http_localhost_5505_api_ +
                      Unescapify(data.ToQueryString());
            
            await Parent.GetClient().GetStringAsync(uri);
        }
        /// <summary>
        /// Skips empty messages. Parse errors and exceptions thrown by Data handlers are both
        /// swallowed, so one bad message or faulty handler cannot end the read loop.
        /// </summary>
        private Task RawData(string d) {
            if (d.IsNullOrEmpty()) return Task.CompletedTask;
            var e = new ChannelDataEventArgs(d);
            try {
                e.NotificationPacket = JsonConvert.DeserializeObject<NotificationPacketDto>(d, _serializerSettings);
                Data?.Invoke(this, e);
            }
            catch {
                /* ignore */
            }
            return Task.CompletedTask;
        }
        private static string Unescapify(string str) {
            return str.ReplaceAll(new Dictionary<string, string> {
                { Resources.UcOneChannel_Unescapify__session_id_Replace_, Resources.UcOneChannel_Unescapify__session_id_ },
            });
        }
        /// <summary>
        /// Receives its cancellation token from RunningTask; canceling that token is how Disconnect
        /// ends the loop.
        /// </summary>
        private Task ReadLoop(CancellationToken ct) {
            return _ws.ReadForeverAsync(ct, RawData);
        }
        public async Task Connect() {
            // The read loop is started only after the handshake succeeds, so a failed connect
            // leaves _rt null.
            await _ws.ConnectAsync(new Uri(string.Format(Resources.UcOneChannel_Connect_ws_localhost_5505_channel_session_id___0_, SessionId)), CancellationToken.None);
            _rt = RunningTask.Start(ReadLoop, null);
        }
        /// <summary>
        /// Stops the read loop before closing the socket's output. The nested finally blocks still
        /// send the close frame if waiting on the loop throws, and clearing _rt makes a second call
        /// skip the loop step.
        /// </summary>
        public async Task Disconnect() {
            try {
                if (_rt != null) {
                    try {
                        await _rt.CancelAndWait(true);
                    }
                    finally {
                        _rt.Dispose();
                        _rt = null;
                    }
                }
            }
            finally {
                await (_ws?.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, Resources.UcOneChannel_Disconnect_Normalclosure, CancellationToken.None) ?? Task.CompletedTask);
            }
        }
        #region IDisposable

        /// <summary>
        /// Only releases the socket; stopping the loop and sending the close frame are Disconnect's
        /// work.
        /// </summary>
        public void Dispose() {
            _ws?.Dispose();
        }

        #endregion
    }
}
