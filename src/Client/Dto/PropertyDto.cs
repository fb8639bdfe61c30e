/*
 * One key/value pair, nested one level under a property member in the JSON.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto;

public class PropertyDto
{
    [JsonProperty("property")]
    public InnerProperty Property { get; set; }


    public class InnerProperty
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
