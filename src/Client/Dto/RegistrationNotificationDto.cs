/*
 * Registration event whose single flag says whether registration was accepted.
 */
using Newtonsoft.Json;
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("registration")]
public class RegistrationNotificationDto : NotificationWithParametersDto<RegistrationNotificationDto.ParametersDto>
{
    public class ParametersDto
    {
        /// <summary>
        /// Stays false when the field is absent.
        /// </summary>
        [JsonProperty("accepted")]
        public bool Accepted { get; set; }
    }
}
