/*
 * Activity with pickup and delivery date fields, each opening a DatePickerDialog when tapped; the
 * picked date is stored in a DateTime field and written into the field as "MMM dd, yyyy". Both
 * dates start at today. The pickup date becomes the earliest allowed delivery date, except when
 * the order status is PendingDelivery, where delivery is limited to today or earlier. Back presses
 * run the base behaviour and then the view model's back command.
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
using Xamarin.Essentials;

namespace ZenveZa.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.Orientation)]
    public class CarrierInfoView : BaseView
    {
        CustomEditText date_PickUp;
        CustomEditText date_Delivery;
        DateTime _datePickUp;
        DateTime _dateDelivery;
        CustomTextView txt_Stage;
        /// <summary>
        /// Dialogs are kept in fields so the set handlers can dismiss them; each handler uses the
        /// dialog created by the matching selection method.
        /// </summary>
        DatePickerDialog date;
        DatePickerDialog dateDialog;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_carrierInfo);
            initUI();
        }

        private void initUI()
        {
            _datePickUp = DateTime.Today;
            _dateDelivery = DateTime.Today;
            date_PickUp = FindViewById<CustomEditText>(Resource.Id.datePickUp);
            date_Delivery = FindViewById<CustomEditText>(Resource.Id.datePickUpDelivery);
            date_PickUp.Click += PickUpSelection;
            date_Delivery.Click += DeliverySelection;
        }

        private void DeliverySelection(object? sender, EventArgs e)
        {
            // Pending delivery: the picker opens at today and no later day can be chosen.
            if (ViewModel.OrderStatus == (int)InspectionStatus.PendingDelivery)
            {
                var curr = DateTime.Today;
                // DatePickerDialog months are zero-based, so March is passed as 2.
                dateDialog = new DatePickerDialog(this, HandleDeliveryDateSet, curr.Year,
                    curr.Month - 1, curr.Day);
                // java.sql.Date takes the year minus 1900 and a zero-based month; Time gives the
                // milliseconds that the picker's MaxDate expects.
                var maxdate = new Date(curr.Year - 1900, curr.Month - 1, curr.Day);
                dateDialog.DatePicker.MaxDate = maxdate.Time;
                dateDialog.Show();
            }
            else
            {
                // Otherwise the picker opens at the chosen pickup date and days before it are
                // blocked.
                dateDialog = new DatePickerDialog(this, HandleDeliveryDateSet, _datePickUp.Year,
                    _datePickUp.Month - 1, _datePickUp.Day);
                var mindate = new Date(_datePickUp.Year - 1900, _datePickUp.Month - 1, _datePickUp.Day);
                dateDialog.DatePicker.MinDate = mindate.Time;
                dateDialog.Show();
            }
        }

        private void PickUpSelection(object? sender, EventArgs e)
        {

            var curr = DateTime.Today;
            // Opens at the last chosen pickup date, but the minimum is today, so past days are
            // blocked.
            date = new DatePickerDialog(this, HandlePickUpDateSet, _datePickUp.Year,
                _datePickUp.Month - 1, _datePickUp.Day);
            var mindate = new Date(curr.Year - 1900, curr.Month - 1, curr.Day);
            date.DatePicker.MinDate = mindate.Time;
            date.Show();
        }

        private void HideKeyBoard()
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(date_PickUp.WindowToken, 0);
        }
        void HandlePickUpDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Later delivery pickers read this value as their minimum.
            _datePickUp = e.Date;
            date_PickUp.Text = _datePickUp.ToString("MMM dd, yyyy");
            date.Dismiss();
        }
        void HandleDeliveryDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            _dateDelivery = e.Date;
            date_Delivery.Text = _dateDelivery.ToString("MMM dd, yyyy");
            dateDialog.Dismiss();
        }

        public new CarrierInfoViewModel ViewModel
        {
            get
            {
                return (CarrierInfoViewModel)base.ViewModel;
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
