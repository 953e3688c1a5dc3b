using System;
using System.Threading.Tasks;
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
            public Task WriteErrorAsync(string Level, string Logger, string Message, string StackTrace) => throw new NotImplementedException("issue 4");
        public Task WriteTraceAsync(string Level, string Logger, string Message) => throw new NotImplementedException("issue 4");
}
}
