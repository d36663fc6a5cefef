/*
 * Drives a landing screen with Pickup and Delivery tabs, plus a receiver that posts delivery-date
 * notifications. OnCreate inflates the layout, points user dialogs at the current top activity,
 * wires the views and the options popup, and starts the permission request in the background. Tab
 * taps and OnResume both call setLLVisibility, which restyles the tabs from the view model's
 * InspectionState and, for Delivery, reloads orders through ReloadDelivery before binding the
 * order list. ReloadDelivery consumes the static App.IsOrderManipulated flag, clearing it after a
 * full reload. NotificationReceiver stands apart: its notification reopens the splash activity
 * when tapped.
 */
using Android;
using Android.App;
using Android.OS;
using Android.Content.PM;
using ZenveZa.ViewModels;
using MvvmCross.Binding.BindingContext;
using Android.Content;
using Android.Graphics;
using Android.Views;
using ZenveZa.Droid.Views.CustomView;
using Velnelin.Droid.Converter;
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Messenger;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Views;
using AndroidX.Core.App;


namespace ZenveZa.Droid.Views
{
    [Activity
        (ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustPan,
        HardwareAccelerated = false,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class HomeView : BaseView, AdapterView.IOnItemClickListener
    {
        private RelativeLayout ll_PickUp, ll_Delivery;
        private RelativeLayout btn_PickUp, btn_Delivery;
        private CustomTextView txtPickUp, txt_Delivery;
        private MvxLinearLayout ll_AllOrders;
        private MvxSubscriptionToken _messengerToken;
        private IMvxMessenger messenger;
        private LinearLayout ll_RightBtn;
        private const int RequestLocationId = 0;

        /// <summary>
        /// Set to true when the screen is created and back to false after a reload triggered by
        /// App.IsOrderManipulated.
        /// </summary>
        public bool isFirstShow = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.inspection_list_view);
            // The lambda resolves the top activity on each call, so dialogs attach to whichever
            // activity is in front at that moment rather than always to this one.
            UserDialogs.Init(() =>
            {
                return MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            });

            initUI();
            // Started without awaiting, so OnCreate finishes and isFirstShow is set while the
            // permission request may still be running.
            Task.Run(async () => await LocationAndStoragePermission());
            isFirstShow = true;
        }
        // Functionality for PickUpOrder and DeliveryOrder
        private void initUI()
        {
            SetRightButtonImage(Resource.Drawable.option_btn_unselected);
            btn_right = FindViewById<ImageView>(Resource.Id.btn_right);
            btn_right.SetPadding(0, 0, 10, 0);
            ll_RightBtn = FindViewById<LinearLayout>(Resource.Id.ll_RightBtn);
            ll_PickUp = FindViewById<RelativeLayout>(Resource.Id.ll_PickUp);
            ll_Delivery = FindViewById<RelativeLayout>(Resource.Id.ll_Delivery);
            btn_PickUp = FindViewById<RelativeLayout>(Resource.Id.btn_PickUp);
            btn_Delivery = FindViewById<RelativeLayout>(Resource.Id.btn_Delivery);
            txtPickUp = FindViewById<CustomTextView>(Resource.Id.txtPickUp);
            txt_Delivery = FindViewById<CustomTextView>(Resource.Id.txt_Delivery);
            ll_AllOrders = FindViewById<MvxLinearLayout>(Resource.Id.ll_AllOrders);
            // Both tabs call the same method, which does not change InspectionState itself; it
            // restyles according to whatever state the view model holds when the click is handled.
            btn_PickUp.Click += (o, e) => setLLVisibility();
            btn_Delivery.Click += (o, e) => setLLVisibility();
            ll_RightBtn.Click += async (o, e) =>
            {
                // A new popup is built on each tap and anchored to btn_right, so the menu drops
                // from the icon rather than from the larger ll_RightBtn container.
                PopupMenu sortPopup = new PopupMenu(this, btn_right);
                sortPopup.Inflate(Resource.Menu.settingsMenu);
                sortPopup.Show();
                sortPopup.MenuItemClick += (s1, arg1) =>
                {
                    // Items one, two and three open settings, history and drafts; any other item
                    // id is ignored.
                    switch (arg1.Item.ItemId)
                    {
                        case Resource.Id.one:
                            ViewModel.SettingsCommand.Execute();
                            break;
                        case Resource.Id.two:
                            ViewModel.HistoryCommand.Execute();
                            break;
                        case Resource.Id.three:
                            ViewModel.DraftCommand.Execute();
                            break;
                    }
                };

            };
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Ids one and two are reported as handled with no action here; all other items
                // fall through to the base activity.
                case Resource.Id.one:
                case Resource.Id.two:
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public async Task ReloadPendingData()
        {
            // Runs only when the order list is empty and IsScreenOn is false; otherwise it returns
            // at once without showing progress.
            if (this.ViewModel.AllOrders.Count == 0 && !this.ViewModel.IsScreenOn)
            {
                SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message");
                this.ViewModel.DoDeliveryInspectionCommand();
                // The progress bar stays up for this fixed 500 ms after the command call returns,
                // then is dismissed.
                await Task.Delay(500);
                SACCommonUtility.Instance.DismisProgressBar();
            }
        }

        public async Task ReloadDelivery()
        {
            //PickUp/Delivery
            if (App.IsOrderManipulated)
            {
                this.ViewModel.InitializeLandingData();
                await ReloadPendingData();
                isFirstShow = false;
                App.IsOrderManipulated = false;
            }
            else
            {
                // Without the flag only the delivery inspection command runs, without
                // reinitialising the landing data.
                this.ViewModel.DoDeliveryInspectionCommand();
            }
        }

        private async Task setLLVisibility()
        {
            // InspectionState is compared as an int against the InspectionTypes values; a state
            // matching neither skips the tab styling but still gets the visibility bindings below.
            if (ViewModel.InspectionState == (int)InspectionTypes.Pickup)
            {
                btn_PickUp.SetBackgroundResource(Resource.Drawable.inspection_tab_selected);
                btn_Delivery.SetBackgroundResource(Resource.Drawable.inspection_tab_unselected);
                txtPickUp.SetTextColor(Color.ParseColor("#FFFFFF"));
                txt_Delivery.SetTextColor(Color.ParseColor("#036ea3"));
            }
            else if (ViewModel.InspectionState == (int)InspectionTypes.Delivery)
            {
                btn_PickUp.SetBackgroundResource(Resource.Drawable.inspection_tab_unselected_left);
                btn_Delivery.SetBackgroundResource(Resource.Drawable.inspection_list_selected);
                txtPickUp.SetTextColor(Color.ParseColor("#036ea3"));
                txt_Delivery.SetTextColor(Color.ParseColor("#FFFFFF"));
                // Awaited before the list binding, so any reload has run before ll_AllOrders is
                // bound to AllOrders.
                await ReloadDelivery();

                var ordersSet = this.CreateBindingSet<HomeView, LandingViewModel>();
                ordersSet.Bind(ll_AllOrders).For(myview => myview.ItemsSource).To(vm => vm.AllOrders);
                ordersSet.Apply();
            }

            // Both panels bind to the same InspectionState through different converters, so their
            // visibility can follow later state changes the view model reports, not only the
            // current value.
            var set = this.CreateBindingSet<HomeView, LandingViewModel>();
            set.Bind(ll_PickUp).For(myview => myview.Visibility).To(vm => vm.InspectionState).WithConversion(new InverseIntVisiblityConverter());
            set.Bind(ll_Delivery).For(myview => myview.Visibility).To(vm => vm.InspectionState).WithConversion(new IntVisiblityConverter());
            set.Apply();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The view model is asked to refresh first so setLLVisibility reads the current
            // InspectionState; that call is not awaited, so OnResume returns before any delivery
            // reload completes.
            this.ViewModel.RefereshScreenAsViewAppeared();
            setLLVisibility();
        }

        public new LandingViewModel ViewModel
        {
            get { return (LandingViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {

        }
        public ImageView btn_right;
        private string[] PermissionsAcc =
        {
            Manifest.Permission.GetAccounts,
            Manifest.Permission.GetAccountsPrivileged
        };
    }

    [BroadcastReceiver]
    class NotificationReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // GetStringExtra returns null when the intent has no id extra, and C# concatenation
            // treats null as empty, so the message then has nothing between "order id:" and the
            // rest.
            var message = "Today is the estimated delivery date for order id: " + intent.GetStringExtra("id") + " Don't forget to do a thorough inspection.";

            Notification.BigTextStyle notifiStyle = new Notification.BigTextStyle();
            notifiStyle.BigText(message);

            // The same id serves as the PendingIntent request code and the notification id, so
            // notifications with different ids keep separate pending intents.
            int id = Helpers.NotificationID.getID();
            Intent splashIntent = new Intent(Application.Context, typeof(SplashView));
            // NewTask is needed because the activity is started from a receiver context rather
            // than an activity; ClearTop removes activities above an existing splash instance.
            splashIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, id, splashIntent, 0);

            Notification.Builder builder;
            // From Android O on, a notification must name a channel, so channel "1" is attached
            // here and created below.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                builder = new Notification.Builder(context)
                    .SetContentTitle("Ship a Car Direct")
                    .SetContentText(message)
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetStyle(notifiStyle)
                    .SetChannelId("1")
                    .SetAutoCancel(true)
                    .SetContentIntent(pendingIntent);
            }
            else
            {
                builder = new Notification.Builder(context)
                  .SetContentTitle("Ship a Car Direct")
                  .SetContentText(message)
                  .SetSmallIcon(Resource.Drawable.icon)
                  .SetStyle(notifiStyle)
                  .SetAutoCancel(true)
                           .SetContentIntent(pendingIntent);
            }
            Notification notification = builder.Build();
            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            // The channel is created before Notify; creating one whose id already exists does not
            // add a duplicate, so repeating this on every broadcast keeps a single channel.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Java.Lang.ICharSequence name = new Java.Lang.String("Vehicle Delivery");
                var notificationChannel = new NotificationChannel("1", name, NotificationImportance.High);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }
            notificationManager.Notify(id, notification);
        }
    }
}
