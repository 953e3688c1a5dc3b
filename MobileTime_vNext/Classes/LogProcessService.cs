using MobileTime_vNext;
using MobileTime_vNext.Services;
using Xamarin.Forms;

namespace APIVer3
{
    /// <summary>
    /// Sends a line about the app's own process to the server's trace log.
    /// </summary>
    public static class LogProcessService
    {
        public static void SendProcessLog(string message)
        {
            DependencyService.Get<ILoggingStore>().WriteTrace("Info", App.APPNAME, message);
        }
    }
}
