/*
 * Deserializes a notification object into the class its event field names, using a name-to-class
 * map built once by reflection; writing always throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utilities;

namespace Device.UcOne.Client.Dto.Common;

public class NotificationJsonConverter : JsonConverter
{
    /// <summary>
    /// Only NotificationDto subclasses that carry NotificationName are mapped, so the generic base
    /// is skipped. Lookups are case-sensitive, and a repeated name makes ToDictionary throw.
    /// </summary>
    private static readonly Dictionary<string, Type> NotificationsMap = typeof(NotificationPacketDto).Assembly.GetTypes()
        .Where(type => type.IsSubclassOf(typeof(NotificationDto)))
        .Select(type => new
        {
            Type = type, Attribute = type
                .GetCustomAttributes<NotificationNameAttribute>().FirstOrDefault()
        })
        .Where(entry => entry.Attribute is not null)
        .ToDictionary(entry => entry.Attribute.Name(), entry => entry.Type);

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
        JsonSerializer serializer)
    {
        var obj = JObject.Load(reader);
        var eventName = obj.Value<string>(Constants.ApiKeys.EventName);
        // An unmapped event name raises NotSupportedException carrying that name. The whole
        // object, not just its parameters, is bound to the chosen class.
        if (NotificationsMap.TryGetValue(eventName, out var type)) return obj.ToObject(type);
        throw new NotSupportedException(eventName);
    }

    public override bool CanConvert(Type objectType)
    {
        return typeof(NotificationDto).IsAssignableFrom(objectType);
    }
}
