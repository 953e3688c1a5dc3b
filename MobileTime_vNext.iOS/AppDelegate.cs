/*
 * Sets up the iOS app at launch: starts Xamarin.Forms, registers this platform's implementations
 * of shared interfaces, prepares the sign-in presenter, then loads the shared App. Sign-in
 * redirects opened by the system are handed to the authenticator that the login page stored.
 */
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
        /// <summary>
        /// Starts Forms, registers this platform's services and loads the app.
        /// </summary>
        public override bool FinishedLaunching(UIApplication app, NSDictionary options)
        {
            Forms.Init();
            // These are registered before LoadApplication, so they are in place by the time the
            // shared App is built.
            DependencyService.Register<INotificationManager, iOS.Classes.NotificationManager>();
            DependencyService.Register<IAssemblyResourceReader, iOS.Classes.AssemblyResourceReader>();
            DependencyService.Register<IGPSNotification, iOS.Classes.GPSNotification>();
            global::Xamarin.Auth.Presenters.XamarinIOS.AuthenticationConfiguration.Init();
            LoadApplication(new App());
            return base.FinishedLaunching(app, options);
        }

        /// <summary>
        /// The sign-in browser's redirect comes back here.
        /// </summary>
        public override bool OpenUrl(UIApplication app, NSUrl url, NSDictionary options)
        {
            // With no login in progress the authenticator is null and the URL is ignored, but true
            // is still returned.
            AuthenticationState.Authenticator?.OnPageLoading(new System.Uri(url.AbsoluteString));
            return true;
        }
    }

}
