/*
 * Code-behind for an asset list page that builds its own AssetViewModel over a new PageService and
 * fetches data each time it appears. Asset types load on the first focus of the type picker, the
 * chosen type goes to the view model, and edits and pull-to-refresh are passed to view model
 * commands.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MobileTime_vNext.ViewModels;
using MobileTime_vNext.Models;

namespace MobileTime_vNext.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssetView : ContentPage
    {
        AssetViewModel viewModel;

        public AssetView()
        {
            InitializeComponent();
            BindingContext = viewModel = new AssetViewModel(new PageService());
        }

        protected override void OnAppearing()
        {
            viewModel.FetchData();
        }

        public AssetViewModel ViewModel
        {
            set
            {
                viewModel = value;
                BindingContext = value;
            }
        }

        private void AssetList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same asset be tapped again; that clear raises this
            // handler once more with null, which sets SelectedAsset to null.
            viewModel.SelectedAsset = e.SelectedItem as Asset;
            ((ListView)sender).SelectedItem = null;
        }

        private void EditMenuItem_Clicked(object sender, EventArgs e)
        {
            // The menu item's CommandParameter is passed through unchanged as the edit argument.
            viewModel.CommandEditAsset.Execute(((MenuItem)sender).CommandParameter);
        }

        private void PickerAssets_Focused(object sender, FocusEventArgs e)
        {
            if (viewModel.AssetTypes.Count == 0)
                viewModel.CommandLoadAssetTypes.Execute(null);
        }

        private void PickerAssets_SelectedIndexChanged(object sender, EventArgs e)
        {
            viewModel.SelectedAssetType = ((Picker)sender).SelectedItem as AssetType;
        }

        private void AssetList_Refreshing(object sender, EventArgs e)
        {
            // EndRefresh runs right after Execute, so the spinner stops without waiting for any
            // asynchronous work the command starts.
            viewModel.CommandRefreshAssetsByType.Execute(null);
            ((ListView)sender).EndRefresh();
        }
    }
}
