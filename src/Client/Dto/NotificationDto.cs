/*
 * Base of every notification class, holding the raw event name string.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto;

public class NotificationDto
{
    [JsonProperty("event")]
    public string Event { get; set; }
}
