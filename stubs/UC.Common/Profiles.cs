// Stand-in for the host framework's profile provider contract, which the host calls on a plug-in.
using System;
using System.Threading.Tasks;
using UC.Common.Core;

namespace UC.Common
{
    public interface IProfileProvider : IDisposable
    {
        string Id { get; }

        Task<UserProfile> GetUserProfile(LoginCredentials credentials);

        Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials);

        Task ChangePassword(LoginCredentials credentials, string oldPassword, string newPassword);
    }

    public class LoginCredentials
    {
    }
}

namespace UC.Common.Core
{
    public class UserProfile
    {
        public string Department { get; set; }

        public string UserId { get; set; }
    }

    public class DeviceProfile
    {
        public DeviceProfile(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public Device.DeviceType DeviceType { get; set; }
    }
}
