/*
 * Contact-properties event, whose parameters hold an id, a capability string and key/value
 * properties read through a string indexer.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Utilities;

namespace Device.UcOne.Client.Dto;

[NotificationName("ContactProperties")]
public class
    ContactPropertiesNotificationDto : NotificationWithParametersDto<ContactPropertiesNotificationDto.ParametersDto>
{
    public class ParametersDto
    {
        [JsonProperty("comms_caps")]
        public string CommsCaps { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("properties")]
        public PropertyDto[] Properties { get; set; }

        /// <summary>
        /// Returns the value of the first property whose key matches ignoring case, so "Name" finds
        /// "name". Returns null when Properties is null or no key matches.
        /// </summary>
        [JsonIgnore]
        public string this[string key] =>
            Properties?.FirstOrDefault(a => a.Property.Key.Equals(key, StringComparison.OrdinalIgnoreCase)
                                          )?.Property.Value;
    }
}
