using UC.Common.Device;
using UC.Common.Device.Features;

namespace A
{
    /// <summary>
    /// The device's call, created by its telephony feature for each call the call hub tracks.
    /// </summary>
    public class a : Call
    {
        public a(IFeature feature, CallUpdateInfo info)
            : base(feature, info)
        {
        }
    }
}
