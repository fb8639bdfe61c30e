/*
 * Exercises the device's session lifecycle against the local API server. One KeepAlive on a ready
 * device keeps a single session. A refused registration leaves a network error until a later
 * KeepAlive succeeds, and a sign-out closes the session so the next KeepAlive opens a new one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LocalApi;
using UC.Common.Device;
using Xunit;

namespace Device.UcOne.Tests
{
    public class ConnectTests
    {
        [Fact]
        public async Task KeepAliveOpensOneSessionAndKeepsIt()
        {
            using var api = new LocalApiServer();
            var device = await Harness.ReadyDevice();
            await device.KeepAlive();

            Assert.True(device.IsReady);
            var requests = api.Requests.ToArray();
            // Connecting sends exactly these three commands, in any order, and the second
            // KeepAlive adds none.
            Assert.Equal(new[] { af.ao.R(), af.ao.t(), af.ao.U() }.OrderBy(c => c), requests.Select(r => r["cmd"]).OrderBy(c => c));
            Assert.Single(requests.Select(r => r["session_id"]).Distinct());
            // One parameter of this command joins three values with semicolons.
            Assert.Equal(af.ao.S() + ";" + af.ao.s() + ";" + af.ao.T(), requests.Single(r => r["cmd"] == af.ao.R())[af.ao.r()]);
            await device.Unload(false);
            await Harness.Until(() => api.OpenChannels == 0);
        }

        [Fact]
        public async Task RefusedRegistrationFailsUntilAccepted()
        {
            using var api = new LocalApiServer();
            var device = new UcOneDevice();
            await device.Load(new DeviceLoadInfo());
            LocalApiServer.RefuseRegistration = true;
            try
            {
                // ThrowsAsync demands exactly Exception, not a subclass. The static flag is reset
                // in finally so it cannot leak into other tests.
                await Assert.ThrowsAsync<Exception>(() => device.KeepAlive());
            }
            finally
            {
                LocalApiServer.RefuseRegistration = false;
            }
            Assert.False(device.IsReady);
            // After the failure the device reports NetworkError, and the channel it opened is
            // closed again.
            Assert.Equal(HookState.NetworkError, device.State);
            await Harness.Until(() => api.OpenChannels == 0);

            await device.KeepAlive();
            Assert.True(device.IsReady);
            await device.Unload(false);
        }

        [Fact]
        public async Task SignOutClosesTheSessionUntilTheNextKeepAlive()
        {
            using var api = new LocalApiServer();
            var device = await Harness.ReadyDevice();

            await api.Send("{\"notification\":{\"event\":\"SignedOut\"}}");
            await Harness.Until(() => !device.IsReady && api.OpenChannels == 0);
            await device.KeepAlive();
            Assert.True(device.IsReady);
            // Two distinct session ids show that the KeepAlive after sign-out opened a fresh
            // session instead of reusing the old one.
            Assert.Equal(2, api.Requests.Select(r => r["session_id"]).Distinct().Count());
            await device.Unload(false);
        }
    }
}
