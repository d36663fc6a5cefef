/*
 * Activity for the delivery stage's carrier info: it marks the first stage indicator green and the
 * second gray, and lets the user pick a delivery date that starts at today and is shown as "MMM
 * dd, yyyy". The pickup date comes from the view model as a string and only decides whether the
 * picker is capped at today. Back presses run the base behaviour and then the view model's
 * previous command.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Java.Sql;
using ZenveZa.Droid.Views.CustomView;
using ZenveZa.ViewModels;

namespace ZenveZa.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.Orientation)]
    public class DCarrierInfoView : BaseView
    {
        CustomEditText date_Delivery;
        DateTime _dateDelivery;
        String _datePickUp;
        CustomTextView txt_Stage;
        CustomTextView txt_Stage2;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_deliveryCarrierInfo);
            initUI();
        }

        private void initUI()
        {
            txt_Stage = FindViewById<CustomTextView>(Resource.Id.txt_Stage);
            txt_Stage2 = FindViewById<CustomTextView>(Resource.Id.txt_Stage_2);
            txt_Stage.SetBackgroundResource(Resource.Drawable.roundcorner_green);
            txt_Stage2.SetBackgroundResource(Resource.Drawable.roundcorner_gray);
            _dateDelivery = DateTime.Today;
            // Read once here; later changes to the view model's pickup date aren't seen by this
            // screen.
            _datePickUp = ViewModel.PickUpDate;
            date_Delivery = FindViewById<CustomEditText>(Resource.Id.datePickUpDelivery);
            date_Delivery.Click += ShowCreateDialog;
        }

        private void ShowCreateDialog(object sender, EventArgs e)
        {
            // Each tap builds a new dialog opened at the last chosen delivery date, with a
            // zero-based month.
            DatePickerDialog dateDialog = new DatePickerDialog(this, HandleDeliveryDateSet, _dateDelivery.Year,
                _dateDelivery.Month - 1, _dateDelivery.Day);
            // With a non-empty pickup date, days after today are blocked; with a null or empty one
            // there is no upper limit.
            if (!(_datePickUp == null || _datePickUp.Equals("")))
            {
                DateTime _date = DateTime.Today;
                // java.sql.Date takes the year minus 1900 and a zero-based month.
                var maxdate = new Date(_date.Year - 1900, _date.Month - 1, _date.Day);
                dateDialog.DatePicker.MaxDate = maxdate.Time;
            }
            dateDialog.Show();
        }

        private void HideKeyBoard()
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(date_Delivery.WindowToken, 0);
        }

        void HandleDeliveryDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            _dateDelivery = e.Date;
            date_Delivery.Text = _dateDelivery.ToString("MMM dd, yyyy");
        }

        public new DCarrierViewModel ViewModel
        {
            get
            {
                return (DCarrierViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            ViewModel.PreviousCommand.Execute();
        }
    }
}
