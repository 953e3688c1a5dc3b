/*
 * Reads an embedded resource as text from the assembly that the platform's IAssemblyResourceReader
 * service supplies. It takes the first manifest resource whose name ends with the given file name,
 * ignoring case, and returns an empty string when none matches. On Android the stream is read
 * through a StreamReader; on other platforms its bytes are decoded as UTF-8.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace MobileTime_vNext.Security
{
	public static class ResourceLoader
	{
        public static string ReadAsText(string resourceFileName)
        {
            //Essentials assembly for some reason breaks this
            var assembly = Xamarin.Forms.DependencyService.Get<IAssemblyResourceReader>().Assembly;

            foreach (var resource in assembly.GetManifestResourceNames())
            {
                System.Diagnostics.Debug.WriteLine("found resource: " + resource);
            }

            // For "config.json", a name such as "App.Resources.Config.json" matches, and if
            // several names end that way the first one listed wins.
            var resourceFullname = assembly.GetManifestResourceNames()
              .Where(r => r.EndsWith(resourceFileName, StringComparison.CurrentCultureIgnoreCase))
              .FirstOrDefault();

            if (resourceFullname == null) return string.Empty;

            using var stream = assembly.GetManifestResourceStream(resourceFullname);

            if (Device.RuntimePlatform == Device.Android)
            {
                var resourceReader = new StreamReader(stream);

                var result = resourceReader.ReadToEnd();
                resourceReader.Dispose();

                return result;
            }
            else
            {
                return Encoding.UTF8.GetString(Utility.ReadAllStreamBytes(stream));
            }
        }
	}
}
