/*
 * Vehicle list activity: it loads the vehicle list layout, sets the right button image and
 * forwards each row tap to the view model; back runs the default handling and then the view
 * model's back command.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

using Acr.UserDialogs;
using Java.Interop;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Android.Widget;
using IMenuItem = Android.Views.IMenuItem;
using Android.Views;
using ZenveZa.ViewModels;

namespace ZenveZa.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateAlwaysHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class VehicleListView : BaseView, AdapterView.IOnItemClickListener
    {
        MvxListView vehiclelist;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SelectYourVehicleView);
            SetRightButtonImage(Resource.Drawable.new_stage_three_active);

            vehiclelist = FindViewById<MvxListView>(Resource.Id.vehiclelist);
            // The activity is the click listener, so OnItemClick below receives each row tap.
            vehiclelist.OnItemClickListener = this;
        }
        public void OnItemClick(AdapterView parent, Android.Views.View view, int position, long id)
        {
            // The adapter's row id is passed, not the position; the command receives it as a long.
            ViewModel.RowSelectedCommand.Execute(id);
        }


        new public VehicleListViewModel ViewModel { get { return (VehicleListViewModel)base.ViewModel; } set { base.ViewModel = value; } }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            ViewModel.BackButtonCommand.Execute(null);
        }
    }
}
