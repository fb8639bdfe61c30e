/*
 * Checks that UcOneProvider returns a user profile, exactly one Deskphone device profile, and
 * refuses ChangePassword with NotSupportedException.
 */
using System;
using System.Threading.Tasks;
using UC.Common;
using UC.Common.Device;
using Xunit;

namespace Device.UcOne.Tests
{
    public class ProviderTests
    {
        [Fact]
        public async Task ReportsOneDeskphoneAndRefusesPasswordChange()
        {
            using var provider = new UcOneProvider();
            // Empty credentials are enough for both profile calls.
            var credentials = new LoginCredentials();

            Assert.NotNull(await provider.GetUserProfile(credentials));
            Assert.Equal(DeviceType.Deskphone, Assert.Single(await provider.GetDeviceProfiles(credentials)).DeviceType);
            await Assert.ThrowsAsync<NotSupportedException>(() => provider.ChangePassword(credentials, "old", "new"));
        }
    }
}
