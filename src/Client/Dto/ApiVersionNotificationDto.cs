/*
 * Notification tagged "APIVersion" whose parameters carry one version string, read from the JSON
 * "version" field.
 */
using System;
using Newtonsoft.Json;
using Utilities;

namespace Device.UcOne.Client.Dto {
    [NotificationName("APIVersion")]
    public class ApiVersionNotificationDto : NotificationWithParametersDto<ApiVersionNotificationDto.ParametersDto> {
        public class ParametersDto {
            [JsonProperty("version")]
            string Version { get; set; }
        }
    }
}
