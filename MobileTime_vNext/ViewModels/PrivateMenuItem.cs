using System;
using Xamarin.Forms;

namespace MobileTime_vNext.ViewModels
{
    /// <summary>
    /// An entry of the signed-in user's menu: its title and the page it opens for the item the
    /// user has selected.
    /// </summary>
    public class PrivateMenuItem
    {
        public string Title { get; set; }
        public Func<object, Page> TargetPage { get; set; }
    }
}
