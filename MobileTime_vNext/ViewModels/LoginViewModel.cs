/*
 * Drives sign-in: LoginCommand runs OnLoginClicked, which shows a loading state and then follows
 * one of two paths depending on DisableNativeAuthentication. Either it runs AuthExternal, or it
 * reads IsAuthenticated. AuthExternal sends the data dictionary with the authentication request
 * and, on success, fills user details from the Users endpoint and the returned claims.
 * Location_PositionChanged, once subscribed, rewrites the latitude and longitude entries of that
 * same dictionary. A thrown exception or a rejected authentication raises AuthFailed for the view
 * to handle.
 */
using MobileTime_vNext.Models;
using MobileTime_vNext.Services;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        #region Setup Variable
        private string Logger = "LoginViewModel";
        private User User;
        private IPageService _pageService;

        public ICommand LoginCommand;
        public event EventHandler AuthFailed;
        /// <summary>
        /// Only the PositionChanged event of this geolocator is used, and CheckLocationPermissions
        /// subscribes to it.
        /// </summary>
        private IGeolocator location = CrossGeolocator.Current;
        /// <summary>
        /// Holds latitude and longitude once a position arrives. The same dictionary is sent with
        /// the authentication request, so it is empty if no position has been received.
        /// </summary>
        private Dictionary<string, string> data = new Dictionary<string, string>();
        #endregion

        public LoginViewModel(IPageService pageService)
        {
            _pageService = pageService;
            LoginCommand = new Command<string>(async (Token) => {
                await OnLoginClicked(Token);
            });
        }

        /// <summary>
        /// Subscribes to position updates when permission is already recorded or is granted on
        /// request, and records the outcome through _CL.SetLocationPermission. If location is
        /// refused, location and storage are requested together, and the result is taken from the
        /// first entry returned, without subscribing.
        /// </summary>
        async Task<bool> CheckLocationPermissions()
        {
            if (_CL.ValidateBoolean(_CL.LocationPermission))
            {
                location.PositionChanged += Location_PositionChanged;
                return true;
            }
            else
            {
                var locationPermission = await _PS.RequestPermissionsAsync(Permission.Location);
                if (locationPermission[Permission.Location] == PermissionStatus.Granted)
                {
                    location.PositionChanged += Location_PositionChanged;
                    _CL.SetLocationPermission(_CL.True);
                    return true;
                }
                else
                {
                    _CL.SetLocationPermission(_CL.False);
                    var results = await _PS.RequestPermissionsAsync(Permission.Location, Permission.Storage);

                    foreach (var result in results)
                    {
                        if (result.Value == PermissionStatus.Granted)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            return false;
        }

        private void Location_PositionChanged(object sender, PositionEventArgs e)
        {
            // Dictionary.Add throws on an existing key, so both keys are removed before each new
            // position is added.
            if (data.Count > 0)
            {
                data.Remove("latitude");
                data.Remove("longitude");
            }

            data.Add("latitude", _CL.ValidateNullEmpty(e.Position.Latitude));
            data.Add("longitude", _CL.ValidateNullEmpty(e.Position.Longitude));
        }

        #region Auth
        async Task OnLoginClicked(string Token)
        {
            var authType = "";
            // The Pin flag is consumed here: it is reset before authentication, so the next login
            // starts without it.
            if (_CL.ProcessPin)
            {
                authType = "Pin";
            }

            _CL.ProcessPin = _CL.False;

            //Check Secret Key Validity
            bool secret = _CL.CheckKeyValidity();
            bool authenticated = false;

            try
            {
                var isLocationCheckEnabled = false;
                if (isLocationCheckEnabled) await CheckLocationPermissions();
                // The finally block matches IsLoadingTrans(true), so the loading state ends
                // whether authentication succeeds, fails or throws.
                IsLoadingTrans(true);

                    //Call Auth for external authentication
                    if (!_CL.ValidateBoolean(_CL.User.UserEnvironment.FunctionSetting.General.DisableNativeAuthentication)) await AuthExternal();
                    else
                    {
                        // With native authentication disabled, the IsAuthenticated value is only
                        // read and logged, and no request is made.
                        authenticated = _CL.ValidateBoolean(_CL.IsAuthenticated);
                        Debug.WriteLine(string.Format("{0} IsAuthenticated->[{1}] ", Logger, authenticated));
                    }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                // Exceptions raise the same AuthFailed event as a rejected authentication, so the
                // view handles both alike.
                AuthFailed?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                IsLoadingTrans(false);
            }

        }
        async Task AuthExternal()
        {
            //Goto authenticate due to tokenized validation happens at AuthenticationRefresherPolicy
            bool authenticated = false;
            // data carries any position captured by Location_PositionChanged, along with the
            // client, environment and scope values.
            if (await _UA.Authenticate(_CL.User.UserEnvironment.APISettings.AuthURL, _AL.ClientId, _AL.EnvironmentId,
                                            _AL.Scope, data))
            {
                // The users address is Link/ApiVersion/Users; for example, a Link of api and
                // version v1 gives api/v1/Users.
                _UserDA.InitialFill(_User, string.Format("{0}/{1}/Users", _CL.User.UserEnvironment.APISettings.Link, _CL.ValidateNullEmpty(_CL.User.UserEnvironment.APISettings.ApiVersion)), _CL.Header);
                List<UserClaim> claims = new List<UserClaim>();
                
                claims = _UA.Claims;
                
                User = _CL.ChangeArrayValueToList(_UserDA.IniFillObject("", claims, ""));
                var SecretKey = await _CL.BuildArrayElements(_CL.User.UserEnvironment.APISettings.Link);
                // authenticated becomes true only when BuildArrayElements returns a result whose
                // IsBuild is true; a null result leaves it false.
                if (SecretKey != null && _CL.ValidateBoolean(SecretKey.IsBuild)) authenticated = true;

                Debug.WriteLine(string.Format("{0} IsAuthenticated->[{1}] ", Logger, authenticated));
            }
            else
            {
                AuthFailed?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

    }
}
