/*
 * Android activity for entering a note: it loads its layout, shows a save image on the header's
 * right button and runs the view model's save command when that button is tapped. Back presses run
 * the base behaviour first and then the view model's back command.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using ZenveZa.Droid.Views.CustomView;
using ZenveZa.ViewModels;


namespace ZenveZa.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateVisible, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class AddNotesView : BaseView
    {
        public ImageView btn_right;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_addnotes);
            initUI();
        }

        private void initUI()
        {
            SetRightButtonImage(Resource.Drawable.save);
            btn_right = FindViewById<ImageView>(Resource.Id.btn_right);
            btn_right.Click += (o, e) => 
            {
                ViewModel.SaveNoteCommand.Execute();
            };

        }

        /// <summary>
        /// Casts the base view model; a model that isn't a NotesViewModel makes the getter throw
        /// InvalidCastException.
        /// </summary>
        public NotesViewModel ViewModel
        {
            get
            {
                return (NotesViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            ViewModel.BackButtonCommand.Execute();
        }

    }
}
