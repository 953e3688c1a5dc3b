/*
 * A single Punch routine serves both commands. It sends the current time to ClockStore and reads
 * back a record id. A positive id resyncs the status and pops the page, and any other id shows an
 * alert and leaves the page open.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MobileTime_vNext.Classes;
using MobileTime_vNext.Models;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    /// <summary>
    /// Punches the worker's shift in or out now, then syncs the status so the dashboard follows.
    /// </summary>
    public class UserStatusViewModel : BaseViewModel
    {
        IPageService _pageService = new PageService();

        /// <summary>
        /// Names the Status member for the stored number; a number with no member prints as its
        /// digits.
        /// </summary>
        public string WorkStatus => ((Status)App.UserStatus.WorkStatus).ToString();
        public ICommand CommandPunchIn { get; }
        public ICommand CommandPunchOut { get; }

        public UserStatusViewModel()
        {
            Title = "User Status";
            CommandPunchIn = new Command(async () => await Punch(true));
            CommandPunchOut = new Command(async () => await Punch(false));
        }

        async Task Punch(bool punchIn)
        {
            // IsBusy covers only the server call, so it is off again before the alert or the pop.
            IsBusy = true;
            long id = punchIn
                ? await ClockStore.PunchInTimeAsync(App.AuthToken, DateTime.Now, "iPhone", null, null, null, null, null)
                : await ClockStore.PunchOutTimeAsync(App.AuthToken, DateTime.Now, "iPhone", null, null, null, null);
            IsBusy = false;
            if (id <= 0)
            {
                await _pageService.DisplayAlert("Error", punchIn ? "Punch in failed" : "Punch out failed", "Ok");
                return;
            }
            StatusChecker.SyncCurrentStatus();
            await _pageService.PopAsync();
        }
    }
}
