using MobileTime_vNext.Resx;
using Xamarin.Forms;

namespace MobileTime_vNext.Services
{
	/// <summary>
	/// Logging sink whose methods do nothing, so anything sent here is dropped.
	/// </summary>
	public class LoggingStore : ILoggingStore
    {
        public void WriteError(string Level, string Logger, string Message, string StackTrace)
        {
        }

        public void WriteTrace(string Level,string Logger,string Message)
        {
        }
    }
}
