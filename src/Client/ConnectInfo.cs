/*
 * JSON body that UcOneClient.Connect posts to open a session: an id, a version, and string tables
 * keyed by language, then by string key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.UcOne.Client {
    public sealed class ConnectInfo {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("localized_strings")]
        public Dictionary<string, Dictionary<string, string>> LocalizedStrings = new();
    }
}
