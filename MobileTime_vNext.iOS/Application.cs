using Foundation;
using UIKit;

namespace MobileTime_vNext.iOS
{

    //Description for Application
    public class Application
    {

        //----------------------------------------------------------------------------------
        /// <summary>
        /// Main entry point for IOS
        /// </summary>
        //----------------------------------------------------------------------------------
        static void Main(string[] args)
        {
            // The name "AppDelegate" must match the Register attribute on AppDelegate. Passing
            // null keeps the default UIApplication class as principal.
            UIApplication.Main(args, null, "AppDelegate");
        }
    }
}
