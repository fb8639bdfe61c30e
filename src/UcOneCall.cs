using UC.Common.Device;
using UC.Common.Device.Features;

namespace Device.UcOne
{
    /// <summary>
    /// The device's call, created by its telephony feature for each call the call hub tracks.
    /// </summary>
    public class UcOneCall : Call
    {
        public UcOneCall(IFeature feature, CallUpdateInfo info)
            : base(feature, info)
        {
        }
    }
}
