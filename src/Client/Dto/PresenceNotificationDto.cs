/*
 * Presence event for a contact id, with location, status and free status text; Statuses lists
 * known status values.
 */
using Newtonsoft.Json;
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("Presence")]
public class PresenceNotificationDto : NotificationWithParametersDto<PresenceNotificationDto.ParametersDto>
{
    public class ParametersDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Unlike most keys in these classes, these three JSON names start with a capital letter.
        /// </summary>
        [JsonProperty("Location")]
        public string Location { get; set; }

        [JsonProperty("PresenceStatus")]
        public string PresenceStatus { get; set; }

        [JsonProperty("StatusText")]
        public string StatusText { get; set; }
    }

    /// <summary>
    /// Lowercase values to compare against PresenceStatus; other values still deserialize as
    /// strings.
    /// </summary>
    public static class Statuses
    {
        public const string BusyInCall = "busyincall";
        public const string Online = "online";
    }
}
