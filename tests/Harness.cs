/*
 * Shared test helpers that build a loaded and connected device, fetch its telephony feature, and
 * poll for conditions that asynchronous notifications make true.
 */
using System;
using System.Threading.Tasks;
using UC.Common.Device;
using UC.Common.Device.Features;
using Xunit;

// The tests share the local API's port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Device.UcOne.Tests
{
    internal static class Harness
    {
        public static async Task<UcOneDevice> ReadyDevice(string externalTel = null)
        {
            var device = new UcOneDevice();
            await device.Load(new DeviceLoadInfo { ExternalTel = externalTel });
            await device.KeepAlive();
            return device;
        }

        public static TelephonyFeature<UcOneDevice> Telephony(UcOneDevice device)
        {
            return (TelephonyFeature<UcOneDevice>)device.GetFeature(FeatureType.Telephony);
        }

        public static async Task Until(Func<bool> condition)
        {
            // Polls up to 100 times, 50 ms apart, about five seconds in all. The final Assert then
            // reports a timeout as a test failure.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(condition());
        }
    }
}
