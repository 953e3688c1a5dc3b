using System.Diagnostics;

namespace MobileTime_vNext
{
    /// <summary>
    /// Holds the last error a store met, for pages that show it.
    /// </summary>
    public class Messages
    {
        public static Messages Instance { get; } = new Messages();

        public string ErrorMessage { get; set; }

        public void WriteDebugMessage(string source, string message)
        {
            Debug.WriteLine(source + ": " + message);
        }
    }
}
