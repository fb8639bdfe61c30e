// Stand-in for the host framework's telephony feature and call hub: what the plug-in overrides
// and calls, and the entry points (MakeCallAsync, Answer, Unhold) through which the host drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UC.Common.Contacts;

namespace UC.Common.Device.Features
{
    public enum CallState
    {
        Unknown,
        InDialing,
        Queued,
        Ringing,
        Released,
        Conferenced
    }

    public enum CallDirection
    {
        Inbound,
        Outbound
    }

    public enum UpdateCallAction
    {
        Default
    }

    public class DialingEndpoint
    {
    }

    public class PreparedNumber
    {
        public PreparedNumber(string dialString)
        {
            DialString = dialString;
        }

        public string DialString { get; }
    }

    public class CallUpdateInfo
    {
        public CallUpdateInfo(string hostId, CallState state)
        {
            HostId = hostId;
            State = state;
        }

        public string HostId { get; }

        public CallState State { get; }

        public bool IsCallerOwner { get; set; }

        public Contact Caller { get; set; }

        public bool IsCalledOwner { get; set; }

        public Contact Called { get; set; }

        public CallDirection Direction { get; set; }
    }

    public class Call
    {
        public Call(IFeature feature, CallUpdateInfo info)
        {
            HostId = info.HostId;
            Update(info);
        }

        public string HostId { get; }

        public CallState State { get; internal set; }

        public CallDirection Direction { get; private set; }

        public bool IsCallerOwner { get; private set; }

        public Contact Caller { get; private set; }

        public bool IsCalledOwner { get; private set; }

        public Contact Called { get; private set; }

        internal void Update(CallUpdateInfo info)
        {
            State = info.State;
            Direction = info.Direction;
            IsCallerOwner = info.IsCallerOwner;
            IsCalledOwner = info.IsCalledOwner;
            Caller = info.Caller ?? Caller;
            Called = info.Called ?? Called;
        }
    }

    public class CallHub
    {
        private readonly Func<CallUpdateInfo, Call> _createCall;
        private readonly List<Call> _calls = new List<Call>();

        public CallHub(Func<CallUpdateInfo, Call> createCall)
        {
            _createCall = createCall;
        }

        public IReadOnlyList<Call> Calls
        {
            get
            {
                lock (_calls)
                {
                    return _calls.ToArray();
                }
            }
        }

        public Call UpdateCall(CallUpdateInfo info, UpdateCallAction action)
        {
            lock (_calls)
            {
                var call = _calls.FirstOrDefault(c => c.HostId == info.HostId);
                if (call == null)
                {
                    call = _createCall(info);
                    _calls.Add(call);
                }
                else
                {
                    call.Update(info);
                }
                return call;
            }
        }

        public void RemoveCallByHostId(string hostId, bool release)
        {
            lock (_calls)
            {
                foreach (var call in _calls.Where(c => c.HostId == hostId).ToArray())
                {
                    if (release)
                    {
                        call.State = CallState.Released;
                    }
                    _calls.Remove(call);
                }
            }
        }
    }

    public abstract class TelephonyFeature<TDevice> : IFeature
        where TDevice : DeviceBase
    {
        protected TelephonyFeature(TDevice device)
        {
            Device = device;
            CallHub = new CallHub(CreateCall);
        }

        public TDevice Device { get; }

        public CallHub CallHub { get; }

        public Task<Call> MakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint = null)
        {
            return InnerMakeCallAsync(destination, dialingEndpoint);
        }

        public Task Answer(Call call, DialingEndpoint dialingEndpoint = null)
        {
            return InnerAnswer(call, dialingEndpoint);
        }

        public Task Unhold(Call call)
        {
            return InnerUnhold(call);
        }

        public abstract Call CreateCall(CallUpdateInfo info);

        protected abstract Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null);

        protected abstract Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint);

        protected abstract Task InnerUnhold(Call call);

        public abstract Task Hangup(Call call);

        public abstract Task Hold(Call call);

        public abstract Task SendDigits(Call call, string digits);

        public abstract Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint);

        public abstract Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint);
    }
}
