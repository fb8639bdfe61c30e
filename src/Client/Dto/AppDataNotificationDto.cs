/*
 * Notification tagged "ApplicationData" whose parameters carry a process id, read as a 64-bit
 * integer from "process_id".
 */
using Newtonsoft.Json;
using Utilities;

namespace Device.UcOne.Client.Dto {
    [NotificationName("ApplicationData")]
    public class AppDataNotificationDto : NotificationWithParametersDto<AppDataNotificationDto.ParametersDto> {
        public class ParametersDto {
            [JsonProperty("process_id")]
            public long ProcessId { get; set; }
        }
    }
}
