/*
 * Checks that NotificationJsonConverter maps a notification's event name to its typed DTO. Also
 * checks that the WebSocket read loop returns once the local API closes the channel.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Device.UcOne.Client;
using Device.UcOne.Client.Dto;
using Device.UcOne.Client.Dto.Common;
using Device.UcOne.Extensions;
using LocalApi;
using Newtonsoft.Json;
using Xunit;

namespace Device.UcOne.Tests
{
    public class NotificationParsingTests
    {
        /// <summary>
        /// Type names are not read from the JSON, so the converter alone picks the type.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            Converters = { new NotificationJsonConverter() }
        };

        private static NotificationDto Parse(string eventName, string parameters = "{}")
        {
            // Wraps the event and its parameters in a notification packet, then returns the parsed
            // inner notification.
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
            // Event names match by exact case, so "registration" parses while "Registration"
            // throws. ThrowsAny also accepts subclasses of NotSupportedException.
            Assert.ThrowsAny<NotSupportedException>(() => Parse("Registration"));
        }

        [Fact]
        public async Task ReadLoopEndsWhenTheAppClosesTheChannel()
        {
            using var api = new LocalApiServer();
            using var client = new UcOneClient(new HttpClient());
            var channel = await client.ConnectDefault();
            using var ws = new ClientWebSocket();
            // The WebSocket URL is the opened channel's session id substituted into WsUrlFmt.
            await ws.ConnectAsync(new Uri(string.Format(UcOneClient.WsUrlFmt, channel.SessionId)), CancellationToken.None);
            var messages = new List<string>();
            var loop = ws.ReadForeverAsync(CancellationToken.None, m => { messages.Add(m); return Task.CompletedTask; });
            // The read loop hands each text message to the callback, and one arriving message
            // shows the loop is running before the channel is closed.
            await Harness.Until(() => messages.Count == 1);

            await api.Close();
            // Awaiting the loop proves it ends on close without throwing, and no further message
            // is delivered.
            await loop;
            Assert.Single(messages);
        }
    }
}
