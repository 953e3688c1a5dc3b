/*
 * Declares writing error entries with a stack trace and trace entries. Each is tagged with a level
 * and logger name, in blocking and async form.
 */
using System.Threading.Tasks;

namespace MobileTime_vNext.Services
{
    public interface ILoggingStore
    {
        System.Threading.Tasks.Task WriteErrorAsync(string Level, string Logger, string Message, string StackTrace);
        void WriteError(string Level, string Logger, string Message, string StackTrace);
        System.Threading.Tasks.Task WriteTraceAsync(string Level, string Logger, string Message);
        void WriteTrace(string Level, string Logger, string Message);
    }
}
