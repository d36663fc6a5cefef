/*
 * Portrait-only activity that inflates the draft list layout and exposes the base view model cast
 * to DraftListViewModel. Back runs the default back handling first and then executes the view
 * model's back command.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using ZenveZa.ViewModels;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Content;

namespace ZenveZa.Droid.Views
{
    [Activity
       (ScreenOrientation = ScreenOrientation.Portrait,
       WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustResize,
       ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class DraftListView : BaseView
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.DraftListView);
        }
        public new DraftListViewModel ViewModel
        {
            // The cast throws InvalidCastException if the base holds any other view model type.
            get { return (DraftListViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            ViewModel.BackButtonCommand.Execute();
        }
    }
}
