/*
 * Outer wrapper whose notification member holds one event object.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto;

public class NotificationPacketDto
{
    [JsonProperty("notification")]
    public NotificationDto Notification { get; set; }
}
