/*
 * HTTP side of the session handshake. Connect posts a ConnectInfo as JSON to the connect endpoint,
 * reads the session id from the reply, and wraps it in a new UcOneChannel that shares this
 * client's HttpClient for later Api calls. The returned channel is not yet connected, so its own
 * Connect must be called to open the socket and start receiving.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UC.Common.Extensions;
using Device.UcOne.Properties;

namespace Device.UcOne.Client {
    public class UcOneClient : IDisposable {
        public const string DefaultUuid = "0e2d4055-1254-47e4-be1d-1e5f1f197d01",
                            BaseUrl     = "http://localhost:5505",
                            ConnectUri  = "http://localhost:5505/connect",
                            ApiUrl      = "http://localhost:5505/api",
                            WsUrlFmt    = "ws://localhost:5505/channel?session_id={0}";

        /// <summary>
        /// One static instance is shared by every ConnectDefault call. Its dictionaries are
        /// mutable, so any change to them affects later connects. It holds a single language table
        /// with three string entries.
        /// </summary>
        public static readonly ConnectInfo DefaultConnectInfo = new ConnectInfo {
            Uuid = DefaultUuid,
            Version = Resources.UcOneClient_DefaultConnectInfo_Version_1_1_1,
            LocalizedStrings = new Dictionary<string, Dictionary<string, string>> {
                {
                    Resources.UcOneClient_DefaultConnectInfo_en,
                    new Dictionary<string, string> {
                        { Resources.UcOneClient_DefaultConnectInfo_UserBusy, Resources.UcOneClient_DefaultConnectInfo_User_is_busy },
                        { Resources.UcOneClient_DefaultConnectInfo_CallerCanceled, Resources.UcOneClient_DefaultConnectInfo_Caller_canceled },
                        { Resources.UcOneClient_DefaultConnectInfo_Unknown, Resources.UcOneClient_DefaultConnectInfo_Unknown }
                    }
                }
            }
        };

        /// <summary>
        /// Owned by this client: Dispose disposes it. Channels created here use it for their Api
        /// calls, so they stop working once it is disposed.
        /// </summary>
        private readonly HttpClient _client;

        public UcOneClient(HttpClient client) {
            _client = client;
        }

        internal HttpClient GetClient() => _client;

        public Task<UcOneChannel> ConnectDefault() {
            return Connect(DefaultConnectInfo);
        }
        /// <summary>
        /// Each call opens a fresh session and returns a separate channel; nothing here tracks
        /// earlier channels.
        /// </summary>
        public async Task<UcOneChannel> Connect(ConnectInfo info) {
            var result = await _client.PostJsonForResultAs<ConnectionResult>(ConnectUri, info);
            return new UcOneChannel(this, result.SessionId);
        }
        #region IDisposable

        public void Dispose() {
            _client?.Dispose();
        }

        #endregion
    }
}
