using System;
using Device.UcOne.Client.Dto;
using Device.UcOne.Client.Dto.Common;
using Newtonsoft.Json;
using Xunit;

namespace Device.UcOne.Tests
{
    public class NotificationParsingTests
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            Converters = { new NotificationJsonConverter() }
        };

        private static NotificationDto Parse(string eventName, string parameters = "{}")
        {
            var packet = "{\"notification\":{\"event\":\"" + eventName + "\",\"parameters\":" + parameters + "}}";
            return JsonConvert.DeserializeObject<NotificationPacketDto>(packet, Settings).Notification;
        }

        [Fact]
        public void PicksTheTypeByEventName()
        {
            Assert.IsType<ApiVersionNotificationDto>(Parse("APIVersion"));
            Assert.Equal(42, Assert.IsType<AppDataNotificationDto>(Parse("ApplicationData", "{\"process_id\":42}")).Parameters.ProcessId);
            Assert.IsType<CallMuteStateNotificationDto>(Parse("CallMuteState"));
            Assert.IsType<HeartbeatNotificationDto>(Parse("heartbeat"));
            Assert.True(Assert.IsType<RegistrationNotificationDto>(Parse("registration", "{\"accepted\":true}")).Parameters.Accepted);
            Assert.Equal("ringing", Assert.IsType<NewCallNotificationDto>(Parse("NewCall", "{\"state\":\"ringing\"}")).Parameters.State);
            Assert.ThrowsAny<NotSupportedException>(() => Parse("Registration"));
        }
    }
}
