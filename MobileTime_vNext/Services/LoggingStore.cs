/*
 * Forwards log entries to the service's WriteError and WriteTrace operations as form posts.
 * Synchronous wrappers block until the post ends, and both async methods share Post, which builds
 * the URL from App.MobileTimeSvc and the operation name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MobileTime_vNext.Services
{
	/// <summary>
	/// Sends the app's error and trace logs to the time service. A failed send is kept in
	/// Messages, never thrown, so logging cannot break the caller.
	/// </summary>
	public class LoggingStore : ILoggingStore
    {
        public void WriteError(string Level, string Logger, string Message, string StackTrace)
        {
            // Task.Run starts the post on the thread pool, so its continuation does not need the
            // caller's context, and Wait blocks until it finishes. Post catches everything, so
            // Wait does not throw for a failed send.
            Task.Run(() => WriteErrorAsync(Level, Logger, Message, StackTrace)).Wait();
        }

        public void WriteTrace(string Level,string Logger,string Message)
        {
            Task.Run(() => WriteTraceAsync(Level, Logger, Message)).Wait();
        }

        public Task WriteErrorAsync(string Level, string Logger, string Message, string StackTrace)
        {
            return Post("WriteError", new Dictionary<string, string> { { "level", Level }, { "logger", Logger }, { "message", Message }, { "stacktrace", StackTrace } });
        }

        public Task WriteTraceAsync(string Level, string Logger, string Message)
        {
            return Post("WriteTrace", new Dictionary<string, string> { { "level", Level }, { "logger", Logger }, { "message", Message } });
        }

        async Task Post(string name, Dictionary<string, string> parameters)
        {
            try
            {
                using HttpClient myClient = new HttpClient();
                var postResponse = await myClient.PostAsync(App.MobileTimeSvc + name, new FormUrlEncodedContent(parameters));
                // A non-success status becomes an HttpRequestException here, so it is recorded the
                // same way as a network failure.
                postResponse.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                Messages.Instance.ErrorMessage = ex.Message;
                Messages.Instance.WriteDebugMessage(name, ex.Message);
            }
        }
    }
}
