/*
 * Portrait-only activity that inflates the hint_view layout and exposes the base view model cast
 * to HintViewModel; it overrides no back or resume behaviour, so both stay with its base class.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using ZenveZa.ViewModels;
using ZenveZa.Droid.Views.CustomView;

namespace ZenveZa.Droid.Views
{
    [Activity 
		(ScreenOrientation = ScreenOrientation.Portrait,
	    WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustResize,
    	ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class HintView : BaseView
	{
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.hint_view);
        }
		
        public new HintViewModel ViewModel
        {
            // Throws InvalidCastException when the stored view model is not a HintViewModel.
            get { return (HintViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
 	}
}
