using Foundation;
using MobileTime_vNext.Classes;
using UIKit;
using Xamarin.Forms;


namespace MobileTime_vNext.iOS
{
    //Description for AppDelegate
    [Register("AppDelegate")]
    public class AppDelegate : Xamarin.Forms.Platform.iOS.FormsApplicationDelegate
    {
    }

}
