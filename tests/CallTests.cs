/*
 * Drives a ready device's telephony feature through the local API server. Notifications pushed
 * with Send must create, update and remove calls in the call hub, and feature methods must appear
 * as recorded requests.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LocalApi;
using UC.Common.Device.Features;
using Xunit;

namespace Device.UcOne.Tests
{
    public class CallTests
    {
        /// <summary>
        /// Host address used by every notification; the tests expect the phone number "+4930555" to
        /// be taken from it.
        /// </summary>
        private const string Address = "ao.f.9+4930555@host";

        /// <summary>
        /// Builds the JSON text of a call notification whose parameters carry the shared address
        /// plus the given direction and state.
        /// </summary>
        private static string Notification(string eventName, string direction, string state)
        {
            return "{\"notification\":{\"event\":\"" + eventName + "\",\"parameters\":{\"address\":\"" + Address +
                   "\",\"direction\":\"" + direction + "\",\"state\":\"" + state + "\"}}}";
        }

        [Fact]
        public async Task IncomingCallIsTrackedUntilReleased()
        {
            using var api = new LocalApiServer();
            var device = await Harness.ReadyDevice();
            var hub = Harness.Telephony(device).CallHub;

            await api.Send(Notification("NewCall", "incoming", af.ao.H()));
            await Harness.Until(() => hub.Calls.Count == 1);
            var call = Assert.IsType<UcOneCall>(hub.Calls[0]);
            Assert.Equal((Address, CallState.Queued, CallDirection.Inbound, "+4930555"), (call.HostId, call.State, call.Direction, call.Caller.Phone));

            // The state is sent upper-cased, so reaching Ringing shows that the state match
            // ignores case.
            await api.Send(Notification("CallState", "incoming", af.ao.i().ToUpperInvariant()));
            await Harness.Until(() => call.State == CallState.Ringing);
            // An unrecognised state such as "elsewhere" keeps the call in the hub but marks it
            // Unknown.
            await api.Send(Notification("CallState", "incoming", "elsewhere"));
            await Harness.Until(() => call.State == CallState.Unknown);
            // This state ends tracking, so the call is removed from the hub.
            await api.Send(Notification("CallState", "incoming", af.ao.G()));
            await Harness.Until(() => hub.Calls.Count == 0);
            await device.Unload(false);
        }

        [Fact]
        public async Task DialWaitsForTheNewCall()
        {
            using var api = new LocalApiServer();
            var device = await Harness.ReadyDevice();

            var dialing = Harness.Telephony(device).MakeCallAsync(new PreparedNumber("+49 30 1234"));
            // Waiting for the dial request first makes the NewCall notification arrive while
            // MakeCallAsync is still waiting, so the returned call is the one it creates.
            await Harness.Until(() => api.Requests.Any(r => r["cmd"] == af.ao.ad()));
            await api.Send(Notification("NewCall", af.ao.g(), af.ao.H()));
            var call = await dialing;

            var request = api.Requests.Single(r => r["cmd"] == af.ao.ad());
            // The number goes out as typed, spaces included, while the call's Called phone comes
            // from the notification address, not from the dialled text.
            Assert.Equal(("+49 30 1234", af.ao.aF()), (request[af.ao.aE()], request[af.ao.ae()]));
            Assert.Equal((CallState.InDialing, CallDirection.Outbound, "+4930555"), (call.State, call.Direction, call.Called.Phone));
            await device.Unload(false);
        }

        [Fact]
        public async Task DialWithoutNewCallTimesOutAndTheNextDialWaitsAgain()
        {
            using var api = new LocalApiServer();
            var device = await Harness.ReadyDevice();

            // With no NewCall the first dial times out. The second dial must send its own request
            // and wait afresh, hence the count of two dial requests.
            await Assert.ThrowsAsync<TimeoutException>(() => Harness.Telephony(device).MakeCallAsync(new PreparedNumber("1")));
            var dialing = Harness.Telephony(device).MakeCallAsync(new PreparedNumber("2"));
            await Harness.Until(() => api.Requests.Count(r => r["cmd"] == af.ao.ad()) == 2);
            await api.Send(Notification("NewCall", af.ao.g(), af.ao.H()));
            Assert.Equal(Address, (await dialing).HostId);
            await device.Unload(false);
        }

        [Fact]
        public async Task ControlsSendTheirCommands()
        {
            using var api = new LocalApiServer();
            var device = await Harness.ReadyDevice();
            var telephony = Harness.Telephony(device);

            await telephony.Answer(null);
            await telephony.Hangup(null);
            await telephony.Hold(null);
            await telephony.Unhold(null);
            await telephony.SendDigits(null, "12#");
            // TransferBlind is refused without sending a request, which is why only five commands
            // are expected.
            await Assert.ThrowsAsync<NotSupportedException>(() => telephony.TransferBlind(null, new PreparedNumber("1"), null));

            // Skip(3) drops the three requests sent while connecting. Each remaining request is
            // reduced to its command plus two parameter values, which are empty for Answer and
            // Hangup.
            var requests = api.Requests.Skip(3).Select(r => r["cmd"] + " " + r[af.ao.aa()] + r[af.ao.ac()]);
            Assert.Equal(new[] { af.ao.Z() + " ", af.ao.z() + " ", af.ao.aA() + " " + af.ao.aB(), af.ao.aA() + " " + af.ao.ab(), af.ao.aC() + " 12#" }, requests);
            await device.Unload(false);
        }
    }
}
