using Xamarin.Forms;

namespace MobileTime_vNext
{
    /// <summary>
    /// Settings shared by the whole app.
    /// </summary>
    public class GlobalSetting
    {
        public static GlobalSetting Instance { get; } = new GlobalSetting();

        /// <summary>
        /// The name the app logs under on this platform, as the stores name it.
        /// </summary>
        public string Logger => "MobileTime_vNext_" + Device.RuntimePlatform;
    }
}
