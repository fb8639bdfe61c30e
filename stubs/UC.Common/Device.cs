// Stand-in for the host framework's device model: what the plug-in uses, and the entry points
// (Load, Unload, KeepAlive) through which the host drives a device.
using System;
using System.Threading.Tasks;
using UC.Common.Contacts;

namespace UC.Common.Device
{
    public enum DeviceType
    {
        UcOne,
        Deskphone
    }

    public enum HookState
    {
        Ok,
        NetworkError
    }

    public enum FeatureType
    {
        Telephony
    }

    public interface IFeature
    {
    }

    public class KeepAliveState
    {
    }

    public class DeviceLoadInfo
    {
        public string ExternalTel { get; set; }
    }

    public static class DeviceConstants
    {
        public static class StdProviders
        {
            public const string Unify = "Unify";
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DeviceDescriptionAttribute : Attribute
    {
        public DeviceDescriptionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public DeviceType DeviceType { get; set; }

        public string Author { get; set; }
    }

    public abstract class DeviceBase
    {
        protected DeviceBase(DeviceType type)
        {
            DeviceType = type;
        }

        public DeviceType DeviceType { get; }

        public DeviceLoadInfo LoadInfo { get; private set; }

        public bool IsReady { get; protected set; }

        public HookState State { get; private set; }

        public Contact OwnerContactInt { get; protected set; }

        public Contact OwnerContactExt { get; protected set; }

        public Task<object> Load(DeviceLoadInfo info)
        {
            LoadInfo = info;
            return InnerLoad(info);
        }

        public Task Unload(bool reset)
        {
            return InnerUnload(reset);
        }

        public Task KeepAlive()
        {
            return KeepAliveProc(new KeepAliveState());
        }

        protected void ReadyState(bool ready, HookState state = HookState.Ok)
        {
            IsReady = ready;
            State = state;
        }

        protected Contact CreateContact(ContactInfo info)
        {
            return new Contact(info);
        }

        protected abstract Task<object> InnerLoad(DeviceLoadInfo cfg);

        protected abstract Task InnerUnload(bool reset);

        protected abstract Task KeepAliveProc(KeepAliveState state);

        public abstract IFeature GetFeature(FeatureType type);
    }
}

namespace UC.Common.Contacts
{
    public class ContactInfo
    {
        public ContactInfo(string phone, string name = null)
        {
            Phone = phone;
            Name = name;
        }

        public string Phone { get; }

        public string Name { get; }
    }

    public class Contact
    {
        public Contact(ContactInfo info)
        {
            Phone = info.Phone;
            Name = info.Name;
        }

        public string Phone { get; }

        public string Name { get; }
    }
}
