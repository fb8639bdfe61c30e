/*
 * Connects a telephony device to a UcOne channel over HTTP and turns its notifications into call
 * and contact updates. The keep-alive cycle opens the channel on demand under an async lock, waits
 * for a registration notification and then sends startup API calls; unload and sign-out tear the
 * channel down through the same lock. Every incoming notification passes through ProcessMessage.
 * If a caller is waiting for that notification type, the caller receives it through a wait table
 * with one slot per type; otherwise it is dispatched by type to the handlers registered in the
 * constructor. A nested telephony feature sends call commands over the shared channel and uses the
 * same wait table to pair a dial request with its new-call notification.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using UC.Common;
using UC.Common.Branding;
using UC.Common.Contacts;
using UC.Common.Core;
using UC.Common.Device;
using UC.Common.Device.Features;
using UC.Common.Extensions;
using UC.Common.Localization;
using UC.Common.Logging;
using UC.Common.Misc;
using UC.Common.Networking;
using UC.Common.Windows.Native;
using Device.UcOne.Client;
using Device.UcOne.Client.Dto;

namespace Device.UcOne
{
    /// <summary>
    /// Registers the device under the same Type constant that the constructor passes to the base
    /// class.
    /// </summary>
    [DeviceDescription("UcOne", DeviceType = Type, Author = "Jane Doe")]
    public class UcOneDevice : DeviceBase, IDisposable
    {
        public const DeviceType Type = DeviceType.UcOne;

        /// <summary>
        /// Passed to GetResultWithin when waiting for the registration notification after
        /// connecting.
        /// </summary>
        private const int RegistrationTimeout = 10000;
        /// <summary>
        /// Passed to GetResultWithin when waiting for the new-call notification that follows a dial
        /// request.
        /// </summary>
        private const int InvocationTimeout = 10000;

        public const string DefaultCallId = "0";


        #region SafeActions
        /// <summary>
        /// Routes each known notification to the handler registered for its runtime type; filled
        /// once in the constructor.
        /// </summary>
        private readonly ActionMapper _handlerMapper = new ActionMapper();
        #endregion

        #region Instance

        /// <summary>
        /// Holds the single live channel, or null when disconnected. Opening and closing replace it
        /// through UpdateObject, and call commands read it through the reader-lock methods.
        /// </summary>
        private readonly AsyncLocked<UcOneChannel> _channelLocker = new AsyncLocked<UcOneChannel>();

        /// <summary>
        /// At most one pending waiter per notification type. ProcessMessage removes the entry and
        /// completes it, so a waited-for notification skips the normal handlers.
        /// </summary>
        private readonly ConcurrentDictionary<Type, TaskCompletionSource<object>> _waitCollection = new ConcurrentDictionary<Type, TaskCompletionSource<object>>();
        #endregion

        public UcOneDevice()
            : base(Type)
        {
            _telephonyFeature = new TelephonyFeature(this);
            // Registration and new-call notifications are absent here because they are only
            // consumed through waiters; a new call is also mapped here for calls that arrive
            // without a pending dial.
            _handlerMapper.On<ContactPropertiesNotificationDto>(Handle)
                          .On<NewCallNotificationDto>(Handle)
                          .On<CallStateNotificationDto>(Handle)
                          .On<SignedOutNotificationDto>(Handle)
                          .On<HeartbeatNotificationDto>(HandleHeartbeat);
        }
        #region Handlers

        private void HandleHeartbeat(HeartbeatNotificationDto d)
        {
            Logger.Trace(af.ao.a());
        }

        /// <summary>
        /// Closing runs even if it throws, and IsReady is still cleared in the finally block, so
        /// the device never reports ready after a sign-out.
        /// </summary>
        private async void Handle(SignedOutNotificationDto d)
        {
            Logger.Trace(af.ao.a());
            Logger.Debug(af.ao.v());
            try
            {
                await TransformCloseHook();
            }
            finally
            {
                IsReady = false;
            }
        }

        //ContactPropertiesNotificationDto
        private void Handle(ContactPropertiesNotificationDto d)
        {
            // Only the contact with Id 0 is used to set the owner contacts; notifications for any
            // other Id are ignored.
            if (d.Parameters.Id != 0)
            {
                return;
            }
            string lastName = d.Parameters[af.ao.C()];
            string name = d.Parameters[af.ao.c()];
            string internalTel = d.Parameters[af.ao.D()];
            string externalTel = d.Parameters[af.ao.d()];
            // When the external number is missing or lacks the expected prefix, it is rebuilt from
            // the configured external number. The prefix is joined with that number's country
            // phone code and the received value, which may be empty.
            if (string.IsNullOrEmpty(externalTel) || !externalTel.StartsWith(af.ao.E()))
            {
                if (!LoadInfo.ExternalTel.IsNullOrEmpty())
                {
                    var externalPhone = AreaProvider.Default.CreateNumber(LoadInfo.ExternalTel, Area.UnknownArea);
                    externalTel = af.ao.E() + externalPhone.Area.Country.PhoneCode + externalTel;
                }
            }
            // Both owner contacts share one display name, made from the last name and name joined
            // with a separator.
            OwnerContactInt = CreateContact(new ContactInfo(internalTel, string.Join(af.ao.e(), lastName, name)));
            OwnerContactExt = CreateContact(new ContactInfo(externalTel, string.Join(af.ao.e(), lastName, name)));
        }

        #endregion

        #region HTTP Tracing

        private void OnRequest(object sender, HttpClientLoggingHandler.DataEventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Request, string.Join(Environment.NewLine, e.Info, e.Content));
        }

        private void OnResponse(object sender, HttpClientLoggingHandler.DataEventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Response, string.Join(Environment.NewLine, e.Info, e.Content));
        }

        #endregion

        /// <summary>
        /// Loading does no work; the channel is first opened by KeepAliveProc through UpdateHook.
        /// </summary>
        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            return Task.FromResult<object>(null);
        }

        #region Hook
        private Task TransformCloseHook()
        {
            // The lambda returns null as the replacement channel, so the locker is left empty. The
            // channel's Parent is disposed in finally even if Disconnect fails.
            return _channelLocker.UpdateObject(async channel =>
            {
                try
                {
                    await (channel?.Disconnect() ?? Task.CompletedTask);
                }
                finally
                {
                    channel?.Parent.Dispose();
                }
                return null;
            });
        }

        protected override Task InnerUnload(bool reset)
        {
            return TransformCloseHook();
        }

        public override IFeature GetFeature(FeatureType type)
        {
            if (type != FeatureType.Telephony)
            {
                return null;
            }
            return _telephonyFeature;
        }


        /// <summary>
        /// When a channel already exists it is returned unchanged, so each keep-alive tick only
        /// reconnects after a close or a failure.
        /// </summary>
        private async Task<Client.UcOneChannel> OpenHook(Client.UcOneChannel chnl)
        {
            if (chnl != null)
            {
                return chnl;
            }

            var client = new UcOneClient(HttpClientFactory.Default.CreateHttpClient(n =>
            {
                var logger = new HttpClientLoggingHandler(n);
                logger.Response += OnResponse;
                logger.Request += OnRequest;
                return logger;
            }));
            Client.UcOneChannel channel = null;

            try
            {
                channel = await client.ConnectDefault();

                // Subscribed before Connect so that no notification from the new session reaches
                // the device unhandled.
                channel.Data += ProcessMessage;

                // The waiter is registered before Connect because the registration notification
                // can arrive as soon as the connection is up.
                var regWaiter = WaitResult<RegistrationNotificationDto>();

                try
                {
                    await channel.Connect();

                    // A timeout or a rejected registration both end in an exception, which falls
                    // through to the outer catch and disposes the channel and client.
                    if (!((RegistrationNotificationDto)await regWaiter.Task.GetResultWithin(RegistrationTimeout)).Parameters.Accepted)
                    {
                        throw new Exception(af.ao.q());
                    }
                }
                finally
                {
                    // Removes the slot in every case so that a later connection attempt can
                    // register its own waiter without WaitResult throwing.
                    UnwaitResult<RegistrationNotificationDto>();
                }

                // The three startup API calls run in parallel, and the device is marked ready only
                // after all of them succeed.
                await Task.WhenAll(
                    channel.Api(af.ao.R(), Client.Parameters.BeginAdd(af.ao.r(),
                                                                                 af.ao.S(),
                                                                                 af.ao.s(),
                                                                                 af.ao.T())),
                    channel.Api(af.ao.t()),
                    channel.Api(af.ao.U()));

                ReadyState(true);

                return channel;
            }
            catch
            {
                // Both objects are disposed here because the exception propagates out of
                // UpdateObject and nothing else holds a reference to them.
                channel?.Dispose();
                client.Dispose();
                throw;
            }
        }

        private Task UpdateHook()
        {
            return _channelLocker.UpdateObject(OpenHook);
        }

        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            try
            {
                await UpdateHook();
            }
            catch
            {
                // Any failure to open the channel marks the device not ready with a network error
                // before the exception is rethrown.
                ReadyState(false, HookState.NetworkError);
                throw;
            }
        }
        #endregion Hook

        #region Waiting

        private void UnwaitResult<T>()
        {
            _waitCollection.TryRemove(typeof(T), out _);
        }


        private TaskCompletionSource<object> WaitResult<T>()
        {
            // Continuations run asynchronously, so SetResult in ProcessMessage does not run the
            // awaiting code inline on the channel's data event.
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

            // A second wait for the same type throws, so only one registration or dial can be
            // awaiting its notification at a time.
            if (!_waitCollection.TryAdd(typeof(T), tcs))
            {
                throw new Exception(af.ao.F());
            }

            return tcs;
        }

        #endregion Waiting

        private void ProcessMessage(object sender, UcOneChannel.ChannelDataEventArgs e)
        {
            var packetType = e.NotificationPacket.Notification.GetType();

            // TryRemove both finds and clears the waiter, so each waiter receives exactly one
            // notification.
            if (_waitCollection.TryRemove(packetType, out var tcs))
            {
                tcs.SetResult(e.NotificationPacket.Notification);
            }
            else
            {
                // Unknown notifications skip handler dispatch but are still logged raw with the
                // other unwaited data.
                if (!e.IsUnknown)
                {
                    _handlerMapper.MapObject(e.NotificationPacket.Notification);
                }
                DataLogger.Log(DeviceType.ToString(), DataDirection.Response, e.Raw);
            }
        }

        #region Telephony

        private void Handle(CallStateNotificationDto d)
        {
            ProcessCall(d.Parameters);
        }

        private void Handle(NewCallNotificationDto d)
        {
            ProcessCall(d.Parameters);
        }

        private Call ProcessCall(CallParametersDto d)
        {
            // Keeps the part before '@' and strips a prefix ignoring case; for an address like
            // "123@host" the phone is "123". The full address is the host id.
            string clearPhone = d.Address.Split('@')[0]
                                         .StripPrefix(af.ao.f(), StringComparison.OrdinalIgnoreCase);

            string hostId = d.Address;

            // This state removes the call from the hub and returns null instead of updating it.
            if (d.State == af.ao.G())
            {
                _telephonyFeature.CallHub.RemoveCallByHostId(hostId, true);
                return null;
            }

            // A notification with an empty state changes nothing and returns null.
            if (!string.IsNullOrEmpty(d.State))
            {
                // The owner flag decides every role below. When true, the remote number is the
                // called party and the call is outbound; when false, the remote number is the
                // caller and the call is inbound.
                bool owner = d.Direction == af.ao.g();
                CallState callState;

                if (d.State == af.ao.H())
                {
                    callState = owner ? CallState.InDialing : CallState.Queued;

                    if (_fixCallfocus.Value)
                    {
                        FixCallfocus();
                    }
                }
                else
                {
                    // These states are looked up ignoring case; any state not in the map becomes
                    // CallState.Unknown.
                    callState = _statesMap.GetValueOrDefault(d.State, CallState.Unknown);
                }

                return _telephonyFeature.CallHub.UpdateCall(new CallUpdateInfo(hostId, callState)
                {
                    IsCallerOwner = owner,
                    Caller = owner ? null : CreateContact(new ContactInfo(clearPhone)),
                    IsCalledOwner = !owner,
                    Called = owner ? CreateContact(new ContactInfo(clearPhone)) : null,
                    Direction = owner ? CallDirection.Outbound : CallDirection.Inbound
                },
                UpdateCallAction.Default);
            }
            return null;
        }

        private static void FixCallfocus()
        {
            // FindWindow looks up a window by class name, trying a second class name if the first
            // finds nothing; if neither is found, nothing happens.
            IntPtr hwnd = User32.FindWindow(af.ao.h(), null);
            if (hwnd == IntPtr.Zero)
            {
                hwnd = User32.FindWindow(af.ao.I(), null);
            }
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            // Passing 0 to ShowWindow hides the window that was found.
            User32.ShowWindow(hwnd, 0);
        }

        #endregion Telephony

        #region Dispose
        public void Dispose()
        {
        }

        #endregion


        #region Features

        private readonly TelephonyFeature _telephonyFeature;

        private static readonly Dictionary<string, CallState> _statesMap = new Dictionary<string, CallState>(StringComparer.OrdinalIgnoreCase)
        {
            {af.ao.G(), CallState.Released },
            {af.ao.i(), CallState.Ringing },
            {af.ao.J(), CallState.Conferenced },
        };

        /// <summary>
        /// The branding value is read once, on the first dialing notification, with true passed to
        /// ToSafe as the fallback.
        /// </summary>
        private static readonly Lazy<bool> _fixCallfocus = new Lazy<bool>(() => Branding.Current.TryGetStringOrDefault(af.ao.u(), null).ToSafe(true));


        private class TelephonyFeature : TelephonyFeature<UcOneDevice>
        {
            #region Constructor

            public TelephonyFeature(UcOneDevice device)
                : base(device)
            {
            }
            #endregion Constructor

            public override Call CreateCall(CallUpdateInfo info)
            {
                return new UcOneCall(this, info);
            }

            #region InnerMakeCall

            protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                // The new-call notification is awaited inside the reader lock. ProcessCall then
                // creates or updates the hub call directly, because the waiter consumes the
                // notification before the handler mapper sees it.
                return Device._channelLocker.ReaderLockForResult(async chnl =>
                  {
                      var waiter = Device.WaitResult<NewCallNotificationDto>();

                      Call call;
                      try
                      {
                          // The dial string is URL-encoded before it is added as a request
                          // parameter.
                          await chnl.Api(af.ao.ad(), Client.Parameters.BeginAdd(af.ao.aE(), HttpUtility.UrlEncode(destination.DialString))
                                                      .ThenAdd(af.ao.ae(), af.ao.aF()));

                          var ncall = (NewCallNotificationDto)await waiter.Task.GetResultWithin(InvocationTimeout);

                          call = Device.ProcessCall(ncall.Parameters);
                      }
                      finally
                      {
                          Device.UnwaitResult<NewCallNotificationDto>();
                      }

                      return call;
                  }, true);
            }

            #endregion InnerMakeCall

            #region Controls

            /// <summary>
            /// Answer, hang-up, hold, unhold and digits ignore the call argument and send one
            /// command over the current channel.
            /// </summary>
            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                return Device._channelLocker.ReaderLock(ch => ch.Api(af.ao.Z()), true);
            }

            public override Task Hangup(Call call)
            {
                return Device._channelLocker.ReaderLock(ch => ch.Api(af.ao.z()), true);
            }

            public override Task Hold(Call call)
            {
                // Hold and unhold send the same command and differ only in the parameter value.
                return Device._channelLocker.ReaderLock(ch => ch.Api(af.ao.aA(), Client.Parameters.BeginAdd(af.ao.aa(), af.ao.aB())), true);
            }

            protected override Task InnerUnhold(Call call)
            {
                return Device._channelLocker.ReaderLock(ch => ch.Api(af.ao.aA(), Client.Parameters.BeginAdd(af.ao.aa(), af.ao.ab())), true);
            }

            public override Task SendDigits(Call call, string digits)
            {
                return Device._channelLocker.ReaderLock(ch => ch.Api(af.ao.aC(), Client.Parameters.BeginAdd(af.ao.ac(), HttpUtility.UrlEncode(digits))), true);
            }

            #endregion Controls

            #region unsupported features ?
            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                // Dials through the normal path, passing no dialing endpoint and no origin.
                return InnerMakeCallAsync(destination, null);
            }

            public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotSupportedException();
            }

            #endregion unsupported features ?
        }

        #endregion Features
    }
}
