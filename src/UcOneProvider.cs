/*
 * Profile provider registered under the Unify provider id. It owns a UcOneClient built from the
 * default HttpClient factory and disposes it along with itself. The profile lookups ignore the
 * credentials and return fixed placeholder data: one user profile and one deskphone device
 * profile, both marked "?". Password changes are not supported.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Device.UcOne.Client;
using UC.Common;
using UC.Common.Core;
using UC.Common.Device;
using UC.Common.Networking;

namespace Device.UcOne {
    /// <summary>
    ///     Special provider for UC-One WebSocket-based protocol (and a specific implementation).
    /// </summary>
    public class UcOneProvider : IProfileProvider {
        private readonly UcOneClient _client;

        public UcOneProvider() {
            // The HttpClient passes into UcOneClient's ownership and is disposed through it in
            // Dispose.
            _client = new UcOneClient(HttpClientFactory.Default.CreateHttpClient(null));
        }

        public string Id => DeviceConstants.StdProviders.Unify;

        public Task<UserProfile> GetUserProfile(LoginCredentials credentials) {
            var result = new UserProfile {
                Department = "?",
                UserId = "?"
            };

            return Task.FromResult(result);
        }

        /// <summary>
        /// Always returns a one-element array holding the placeholder deskphone.
        /// </summary>
        public Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials) {
            var deskphone = new DeviceProfile("?") { DeviceType = DeviceType.Deskphone };

            return Task.FromResult(new[] { deskphone });
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword) {
            throw new NotSupportedException();
        }
        #region IDisposable

        public void Dispose() {
            _client?.Dispose();
        }

        #endregion
    }
}
