/*
 * JSON shape of a call's parameters, shared by the new-call and call-state notifications.
 * Direction and State arrive as plain strings, and the nested classes hold known values to compare
 * them against.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto;

public class CallParametersDto
{
    [JsonProperty("address")]
    public string Address { get; set; }

    [JsonProperty("contact_id")]
    public long ContactId { get; set; }

    [JsonProperty("direction")]
    public string Direction { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("state")]
    public string State { get; set; }


    public static class Directions
    {
        public const string Outgoing = "outgoing";
        public const string Incoming = "incoming";
    }

    /// <summary>
    /// Known State values only; any other string still deserializes, since State is a plain string.
    /// </summary>
    public static class States
    {
        public const string Open = "open";
        public const string Closed = "closed";
        public const string Ringing = "ringing";
        public const string OnHold = "onhold";
    }
}
