/*
 * Subscribed-events event; the event list arrives as one string and is not split here.
 */
using Newtonsoft.Json;
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("SubscribedEvents")]
public class
    SubscribedEventsNotificationDto : NotificationWithParametersDto<SubscribedEventsNotificationDto.ParametersDto>
{
    public class ParametersDto
    {
        [JsonProperty("events")]
        public string Events { get; set; }
    }
}
