/*
 * Session-capabilities event; the capabilities arrive as one unparsed string, kept as is for the
 * caller to interpret.
 */
using Newtonsoft.Json;
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("SessionCapabilities")]
public class
    SessionCapabilitiesNotificationDto : NotificationWithParametersDto<SessionCapabilitiesNotificationDto.ParametersDto>
{
    public class ParametersDto
    {
        [JsonProperty("capabilities")]
        public string Capabilities { get; set; }
    }
}
