/*
 * Vehicle information screen with pickup and delivery date fields, each opening a date picker on
 * tap. The pickup picker can't go before today, and the delivery picker can't go before the chosen
 * pickup date. When the order status is Delivery, the delivery picker instead opens on today and
 * can't go past it. Each chosen date is stored in a field and shown in its text box.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.InputMethodServices;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

using ZenveZa.Droid.Views.CustomView;

using static Android.Provider.Settings;

using static Android.App.DatePickerDialog;

namespace ZenveZa.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class VehicalInfoView : BaseView
    {
        CustomEditText date_PickUp;
        CustomEditText date_Delivery;

        /// <summary>
        /// Both start at today in initUI; _datePickUp also sets where the delivery picker opens and
        /// its minimum.
        /// </summary>
        DateTime _datePickUp;
        DateTime _dateDelivery;

        DatePickerDialog date;
        DatePickerDialog dateDialog;
        CustomTextView txt_Stage;
        CustomTextView txt_Stage2;

        protected override void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);

            SetContentView(ZenveZa.Droid.Resource.Layout.VehicleInfoView);
            initUI();
        }

        void initUI()
        {
            txt_Stage = FindViewById<CustomTextView>(Resource.Id.txt_Stage);

            txt_Stage.SetBackgroundResource(Resource.Drawable.new_stage_two_active);

            txt_Stage2 = FindViewById<CustomTextView>(Resource.Id.txt_stage2);

            txt_Stage2.SetBackgroundResource(Resource.Drawable.TextBox);

            _datePickUp = DateTime.Today;
            _dateDelivery = DateTime.Today;

            date_PickUp = FindViewById<CustomEditText>(Resource.Id.date_PickUp);
            date_Delivery = FindViewById<CustomEditText>(Resource.Id.date_Delivery);

            date_PickUp.Click += PickUpSelection;
            date_Delivery.Click += DeliverySelection;
        }

        void DeliverySelection(object sender, EventArgs e)
        {
            HideSoftKeyboard();
            if (ViewModel.OrderStatus == (int)InspectionStatus.Delivery)
            {
                DateTime today = DateTime.Today;
                // DatePickerDialog takes a 0-based month, so Month - 1; a day in March opens as
                // month 2.
                dateDialog = new DatePickerDialog(this, HandleDeliveryDateSet, today.Year, today.Month - 1, today.Day);
                // This constructor takes the year minus 1900 and a 0-based month, and Time gives
                // epoch milliseconds for MaxDate; the bound is midnight of today in the default
                // time zone.
                Java.Sql.Date maxDate = new Java.Sql.Date(today.Year - 1900, today.Month - 1, today.Day);
                dateDialog.DatePicker.MaxDate = maxDate.Time;
                dateDialog.Show();
                return;
            }
            // Outside Delivery status, the delivery picker opens on the pickup date, with that
            // date as its minimum.
            dateDialog = new DatePickerDialog(this, HandleDeliveryDateSet, _datePickUp.Year, _datePickUp.Month - 1, _datePickUp.Day);
            Java.Sql.Date minDate = new Java.Sql.Date(_datePickUp.Year - 1900, _datePickUp.Month - 1, _datePickUp.Day);
            dateDialog.DatePicker.MinDate = minDate.Time;
            dateDialog.Show();
        }


        void PickUpSelection(object sender, EventArgs e)
        {
            HideSoftKeyboard();
            DateTime today = DateTime.Today;
            // Opens on the last chosen pickup date, but the minimum is today whatever was picked
            // before.
            date = new DatePickerDialog(this, HandlePickUpDateSet, _datePickUp.Year, _datePickUp.Month - 1, _datePickUp.Day);
            Java.Sql.Date minDate = new Java.Sql.Date(today.Year - 1900, today.Month - 1, today.Day);
            date.DatePicker.MinDate = minDate.Time;
            date.Show();
        }


        void HideKeyBoard()
        {
            InputMethodManager inputManager = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(date_PickUp.WindowToken, 0);
        }
        void HandlePickUpDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // The new pickup date becomes the delivery picker's minimum next time; a delivery date
            // already chosen isn't revised.
            this._datePickUp = e.Date;
            // MMM gives the abbreviated month name in the current culture.
            date_PickUp.Text = _datePickUp.ToString("MMM dd, yyyy");
            date.Dismiss();
        }

        void HandleDeliveryDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            this._dateDelivery = e.Date;
            date_Delivery.Text = _dateDelivery.ToString("MMM dd, yyyy");
            dateDialog.Dismiss();
        }
        new public VehicleInfoViewModel ViewModel { get { return (VehicleInfoViewModel)base.ViewModel; } set { base.ViewModel = value; } }

        public override void OnBackPressed()
        {
            // base.OnBackPressed finishes the activity by default before the view model's back
            // command runs.
            base.OnBackPressed();
            ViewModel.BackButtonCommand.Execute(null);
        }
    }
}
