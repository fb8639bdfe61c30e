/*
 * Adds a typed parameters object to a notification; T gives its shape.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto;

public class NotificationWithParametersDto<T> : NotificationDto
    where T : class
{
    [JsonProperty("parameters")]
    public T Parameters { get; set; }
}
