/*
 * Reply to the connect post; its session id names the channel that UcOneClient.Connect then
 * builds.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client {
    public sealed class ConnectionResult {
        [JsonProperty("session_id")]
        public string SessionId { get; set; }
    }
}
