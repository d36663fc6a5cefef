/*
 * Shows the review list for an inspection and builds a PDF report of every vehicle in it with
 * iTextSharp, then hands the file path to the view model's send or save command. The Send and Save
 * buttons call GeneratePDF, which sets up the pdfdocument and writer fields and then calls the
 * table and photo methods for each vehicle; those methods only work between its Open and Close
 * calls. Two messenger subscriptions drive the rest. A message carrying a PDF path opens an email
 * app with the file attached. A reload message either shows a delivery-day notification now or
 * schedules an alarm for that day. OnTouch keeps a touched child's gestures from being taken over
 * by its parent.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Plugin.Messenger;
using ZenveZa.Droid.Helpers;
using ZenveZa.Droid.Views.Adapters;
using ZenveZa.Droid.Views.CustomView;
using ZenveZa.ViewModels;
using Xamarin.Essentials;
using Application = Android.App.Application;
using Font = iTextSharp.text.Font;
using Uri = Android.Net.Uri;

namespace ZenveZa.Droid.Views
{
    /// <summary>
    /// Orientation and screen-size changes are handled without recreating the activity, the screen
    /// stays portrait, and the soft keyboard starts hidden and resizes the layout when shown.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]

    public class ReviewView : BaseView, View.IOnTouchListener
    {
        /// <summary>
        /// Replaced on each GeneratePDF call and used by the table and photo methods during that
        /// call only.
        /// </summary>
        Document pdfdocument;
        /// <summary>
        /// Bound to pdfdocument and the output stream; its PageEvent carries the Footer that draws
        /// page numbers.
        /// </summary>
        PdfWriter writer;
        /// <summary>
        /// Keeps the path-message subscription alive, since MvvmCross messenger subscriptions last
        /// only as long as their token is referenced. It is removed after the first mail is sent,
        /// or in OnDestroy.
        /// </summary>
        MvxSubscriptionToken _messengerTokenMail;
        MvxSubscriptionToken _messengerTokenNotif;
        IMvxMessenger messenger;
        MvxListView _lstViewPickupReview;
        CustomButton btn_Send;
        CustomButton btn_SaveOnly;
        MvxRecyclerView _recyclerReview;
        /// <summary>
        /// kPDF_Font_Name is static, so it is set before these instance initializers run even
        /// though it is declared further down. Headers are 18 pt bold, row labels 16 pt gray and
        /// values 16 pt black, photo headings 16 pt bold gray, date and city text 12 pt white, and
        /// notes 14 pt.
        /// </summary>
        Font MainHeaderFont = FontFactory.GetFont(kPDF_Font_Name, 18, Font.BOLD, iTextSharp.text.BaseColor.Black);
        Font RowTextFont = FontFactory.GetFont(kPDF_Font_Name, 16, Font.NORMAL, iTextSharp.text.BaseColor.Black);
        Font RowTitleFont = FontFactory.GetFont(kPDF_Font_Name, 16, Font.NORMAL, iTextSharp.text.BaseColor.Gray);
        Font PhotoHeaderFont = FontFactory.GetFont(kPDF_Font_Name, 16, Font.BOLD, iTextSharp.text.BaseColor.Gray);
        Font DateCityTextFont = FontFactory.GetFont(kPDF_Font_Name, 12, Font.NORMAL, iTextSharp.text.BaseColor.White);
        Font PhotoNoteFont = FontFactory.GetFont(kPDF_Font_Name, 14, Font.NORMAL, iTextSharp.text.BaseColor.Black);
        Font PhotoNoteTitleFont = FontFactory.GetFont(kPDF_Font_Name, 14, Font.BOLD, iTextSharp.text.BaseColor.Black);
        Font PageNoTextFont = FontFactory.GetFont(kPDF_Font_Name, 14, Font.BOLD, iTextSharp.text.BaseColor.Black);
        /// <summary>
        /// All sizes are PDF points at 72 per inch.
        /// </summary>
        public static float LEFT_MARGIN = 30;
        public static float RIGHT_MARGIN = 30;
        public static float TOP_MARGIN = 30;
        public static float BOTTOM_MARGIN = 30;
        /// <summary>
        /// 612 by 792 points is US Letter. Static initializers run in textual order, so
        /// USABLE_WIDTH is 612 - 30 - 30 = 552 and USABLE_HEIGHT is 732. Changing a margin later
        /// does not update either value.
        /// </summary>
        public static float DOC_WIDTH = 612;
        public static float DOC_HEIGHT = 792;
        public static float USABLE_WIDTH = DOC_WIDTH - LEFT_MARGIN - RIGHT_MARGIN;
        public static float USABLE_HEIGHT = DOC_HEIGHT - TOP_MARGIN - BOTTOM_MARGIN;
        public static float FIRST_COLUMN_MAXW = 250;
        public static float MIN_ROW_SPACE = 15;
        public static float MIN_HEADER_ROW_SPACE = 25;
        public static float MIN_OTHER_ROW_SPACE = 20;
        public static float MIN_PHOTO_HEADER_ROW_SPACE = 10;
        public static float PHOTO_WIDTH = 200;
        public static float PHOTO_HEIGHT = 200;
        /// <summary>
        /// Fixed height given to cells by SetCommonImageCellProperties.
        /// </summary>
        public static float PHOTO_CELL_HEIGHT = 550;
        public static string kPDF_Font_Name = "Verdana";
        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be set before initUI, which looks up its views.
            SetContentView(Resource.Layout.PickupReview);
            // initUI is async void and is not awaited, so OnCreate returns while setup is still
            // pending.
            initUI();
        }

         /// <summary>
         /// Shows a progress bar, waits, binds the list and subscribes to messages, attaches the
         /// button handlers, and then removes the bar after another second.
         /// </summary>
         async void initUI()
        {
            // The bar is requested from a thread-pool task. The 500 ms delay means view setup
            // starts half a second after that.
            await Task.Run(() => SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message"));
            await Task.Delay(500);
            SetRightButtonImage(Resource.Drawable.ic_setting);
            _lstViewPickupReview = FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.lstPickupReview);
            var adapter = new PickupReviewAdapters(this, BindingContext, ViewModel, this);
            _lstViewPickupReview.Adapter = adapter;
            // Binds the adapter's ItemsSource to AllVehiclesList. The binding takes effect only
            // once Apply is called.
            var bindingSetItemView = this.CreateBindingSet<ReviewView, ReviewViewModel>();
            bindingSetItemView.Bind(adapter).For(x => x.ItemsSource).To(x => x.AllVehiclesList);
            bindingSetItemView.Apply();
            btn_Send = FindViewById<CustomButton>(Resource.Id.btn_Send);
            messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // SubscribeOnMainThread delivers both handlers on the UI thread, which they need
            // because they start an activity and post notifications.
            _messengerTokenNotif = messenger.SubscribeOnMainThread<SACReloadScreen>(ShowNotificationData);
            _messengerTokenMail = messenger.SubscribeOnMainThread<SACParameterMessage>(SendMailData);
            // The Send handler builds the PDF synchronously on the UI thread, dismisses the
            // progress bar, and then passes the path to SendReportCommand.
            btn_Send.Click += async delegate
            {
                SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message");
                await Task.Delay(500);
                // For PendingDelivery orders the inspection ids are updated before the PDF is
                // written, so the report is built after that update.
                if (ViewModel.OrderStatus == (int)InspectionStatus.PendingDelivery)
                {
                    await ViewModel.UpdateAllInspId();
                }
                string path = GeneratePDF();
                SACCommonUtility.Instance.DismisProgressBar();
                ViewModel.SendReportCommand.Execute(path);
            };
            btn_SaveOnly = FindViewById<CustomButton>(Resource.Id.btn_SaveOnly);
            // Save skips the progress bar and the id update, and passes the path to DoneCommand.
            btn_SaveOnly.Click += delegate
            {
                string path = GeneratePDF();
                ViewModel.DoneCommand.Execute(path);
            };
            // This dismissal closes the bar shown at the start of initUI, one second after the
            // handlers are attached.
            await Task.Delay(1000);
            SACCommonUtility.Instance.DismisProgressBar();
        }

        void SendMailData(SACParameterMessage obj)
        {
            // The message's strinParameter is used as the PDF file path.
            SendMailReport(obj.strinParameter);
        }

        /// <summary>
        /// Builds an ACTION_SEND mail with the fixed recipient, an optional CC, the PDF attachment
        /// and a subject. It then unsubscribes from path messages, so later path messages are
        /// ignored by this activity.
        /// </summary>
        void SendMailReport(string aPDFPath)
        {
            // This SENDTO intent is never started itself. It only serves as the selector below.
            var intent = new Intent(Intent.ActionSendto);
            intent.SetData(Uri.Parse("mailto:"));
            string[] to = { "reports@vehiclereports.example" };

            var email = new Intent(Intent.ActionSend);
            email.PutExtra(Intent.ExtraEmail, to);
            

            // CC is added only when CcEmail is non-null. An empty string would still be added.
            if (ViewModel.CcEmail != null)
                email.PutExtra(Intent.ExtraCc, new string[] { ViewModel.CcEmail });

            var file = new Java.IO.File(aPDFPath);
            // FileProvider turns the file into a content URI. The authority must match a provider
            // declared in the manifest, and the file must lie under one of its configured paths,
            // otherwise GetUriForFile throws.
            var fileUri = AndroidX.Core.Content.FileProvider.GetUriForFile(this, "com.nortato.zenveza.fileprovider", file);

            // The read grant lets the receiving mail app open the content URI.
            email.AddFlags(ActivityFlags.GrantReadUriPermission);
            email.PutExtra(Intent.ExtraStream, fileUri);
            // Inspection state Pickup gives "Pickup" and any other state gives "Delivery". For
            // example, a pickup of order 1234 gets the subject "Pickup photos - 1234".
            var inspectionTypeName = ViewModel.InspectionModel.InspectionState == (int)InspectionTypes.Pickup ? "Pickup" : "Delivery";
            string emailSubject = inspectionTypeName + " photos - " + ViewModel.InspectionModel.OrderId;

            email.PutExtra(Intent.ExtraSubject, emailSubject);
            // Limit results to email clients only.
            email.Selector = intent;

            try
            {
                // Request code 100 brings control back to OnActivityResult. If no app matches, the
                // exception shows a toast instead. The unsubscribe below runs in both cases.
                StartActivityForResult(email, 100);
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(this, "There are no email clients installed.", ToastLength.Short).Show();
            }
            messenger.Unsubscribe<SACParameterMessage>(_messengerTokenMail);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Runs for every request code and result, including the return from the mail app.
            ViewModel.RefereshScreenAsViewAppeared();
        }

        void ShowNotificationData(SACReloadScreen obj)
        {
            // Passes the order id and the "MMM dd, yyyy" date on to the two-argument
            // ShowNotification.
            ShowNotification(obj.Parameter,obj.date);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // messenger is assigned only after initUI's first 500 ms delay, so the null checks
            // cover an activity destroyed before that.
            messenger?.Unsubscribe<SACParameterMessage>(_messengerTokenMail);
            messenger?.Unsubscribe<SACReloadScreen>(_messengerTokenNotif);
        }

        /// <summary>
        /// Gives a typed view of the base ViewModel. The cast throws if the base holds a different
        /// view model type.
        /// </summary>
        public new ReviewViewModel ViewModel
        {
            set { base.ViewModel = value; }
            get { return (ReviewViewModel)base.ViewModel; }
        }

        /// <summary>
        /// Parses the date with the current culture, so month abbreviations must match it. A
        /// mismatch throws FormatException, which is not caught here. If the date is today the
        /// notification shows now; any other date, past or future, goes to SetAlarm.
        /// </summary>
        void ShowNotification(string parameter,string date)
        {
            DateTime fromdate = DateTime.ParseExact(date, "MMM dd, yyyy", null);
            
            // Formatting now and parsing it back drops the time of day, so the Compare below
            // checks the calendar day only.
            DateTime CurrrentDateTime = DateTime.ParseExact(DateTime.Now.ToString("MMM dd, yyyy"), "MMM dd, yyyy", null);
            if (DateTime.Compare(fromdate , CurrrentDateTime) == 0)
            {
                ShowNotification(parameter);
            }
            else 
            {
                SetAlarm(parameter, date);
            }
        }

        /// <summary>
        /// Posts a big-text notification whose tap opens SplashView with ClearTop and SingleTop.
        /// </summary>
        void ShowNotification(string parameter)
        {
            string bigText = "Today is the estimated delivery date for order id: "+ parameter + " Don't forget to do a thorough inspection.";
            var style = new Notification.BigTextStyle();
            style.BigText(bigText);

            // The id from NotificationID.getID() serves as both the notification id and the
            // PendingIntent request code, so each notification keeps its own tap intent instead of
            // replacing an earlier one.
            var intNotificationID = NotificationID.getID();
            Intent intent = new Intent(Application.Context, typeof(SplashView));
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            PendingIntent contentIntent = PendingIntent.GetActivity(this, intNotificationID, intent, 0);

            Notification.Builder builder;
            // From Android O on, a notification needs a channel. Channel id "1" here must match
            // the channel created below.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                builder = new Notification.Builder(this)
                          .SetContentTitle("Vehicle Transport")
                          .SetContentText(bigText)
                          .SetSmallIcon(Resource.Drawable.launcherlogo_split)
                          .SetStyle(style)
                          .SetChannelId("1")
                          .SetContentIntent(contentIntent)
                          .SetAutoCancel(true);
            }
            else
            {
                builder = new Notification.Builder(this)
                          .SetContentTitle("Vehicle Transport")
                          .SetContentText(bigText)
                          .SetSmallIcon(Resource.Drawable.launcherlogo_split)
                          .SetStyle(style)
                          .SetContentIntent(contentIntent)
                          .SetAutoCancel(true);
            }

            var notification = builder.Build();
           
            var notificationManager = GetSystemService(NotificationService) as NotificationManager;

            // The channel is created before Notify is called, which is the point where Android O
            // and later require it to exist.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                Java.Lang.ICharSequence CName = new Java.Lang.String("Vehicle Delivery");
                NotificationChannel channel = new NotificationChannel("1", CName, NotificationImportance.High);
                notificationManager.CreateNotificationChannel(channel);
            }

            if (notificationManager != null)
                notificationManager.Notify(intNotificationID, notification);
        }

        /// <summary>
        /// Schedules a broadcast to NotificationReceiver, carrying the order id as "id", for 10:00
        /// local time on the given date. A null date schedules nothing. A parse error from
        /// SimpleDateFormat, which uses the default locale, is caught and logged.
        /// </summary>
        void SetAlarm(string parameter,string date)
        {
            try
            {
                if (date != null)
                {
                    Java.Text.SimpleDateFormat df = new Java.Text.SimpleDateFormat("MMM dd, yyyy");
                    Java.Util.Date dat = df.Parse(date);
                    Intent notificationIntent = new Intent(this, typeof(NotificationReceiver));
                    notificationIntent.PutExtra("id", parameter);
                    // A request code of its own per reminder keeps each order's alarm apart, as
                    // the notification ids do.
                    PendingIntent pendingIntent = PendingIntent.GetBroadcast(this, NotificationID.getID(), notificationIntent, PendingIntentFlags.UpdateCurrent);
                    Java.Util.Calendar calendar = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
                    calendar.TimeInMillis = Android.OS.SystemClock.CurrentThreadTimeMillis();
                    calendar.Clear();
                    // The parsed date has no time, so after Clear the calendar holds midnight of
                    // that day. Set then moves it to hour 10, minute 0, with seconds and
                    // milliseconds still zero. Get(Month) is zero-based and Set expects the same,
                    // so the month round-trips unchanged.
                    calendar.Time = dat;
                    calendar.Set(calendar.Get(Java.Util.CalendarField.Year), calendar.Get(Java.Util.CalendarField.Month), calendar.Get(Java.Util.CalendarField.DayOfMonth), 10, 0);
                    long alarm = calendar.TimeInMillis;

                    AlarmManager alarmManager = (AlarmManager)GetSystemService(Context.AlarmService);
                    // RtcWakeup can wake the device. A trigger time already in the past fires at
                    // once, which is what happens for a delivery date before today.
                    alarmManager.Set(AlarmType.RtcWakeup, alarm, pendingIntent);
                }
            }
            catch (System.Exception e)
            {
                Android.Util.Log.Error("Set Notification", e.Message);
            }
        }
        /// <summary>
        /// Image cell that spans both columns of a two-column table, with no border and a fixed
        /// height of PHOTO_CELL_HEIGHT (550).
        /// </summary>
        public void SetCommonImageCellProperties(PdfPCell cell)
        {
            cell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            cell.Border = 0;
            cell.Colspan = 2;
            cell.FixedHeight = PHOTO_CELL_HEIGHT;
        }

        /// <summary>
        /// The header spans the two columns of the info tables. Photo headings override Colspan to
        /// 3 and set their own height.
        /// </summary>
        public void SetCommonHeaderCellProperties(PdfPCell headerCell)
        {
            headerCell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            headerCell.Colspan = 2;
            headerCell.Border = 0;
            headerCell.FixedHeight = 25f;
        }
        /// <summary>
        /// Leaves Colspan unset; callers set it to 3.
        /// </summary>
        public void SetCommonImageHeaderCellProperties(PdfPCell headerCell)
        {
            headerCell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            headerCell.Border = 0;
            headerCell.FixedHeight = 20f;
        }

        /// <summary>
        /// Builds App.SDCardPath/OrderId/Type(OrderId).pdf and creates the order folder if needed.
        /// For example, a delivery of order 1234 gives &lt;SDCardPath&gt;/1234/Delivery(1234).pdf.
        /// </summary>
        public string GeneratePDFPath()
        {
            var inspectionTypeName = ViewModel.InspectionModel.InspectionState == (int)InspectionTypes.Pickup ? "Pickup" : "Delivery";
            var filename = inspectionTypeName + "(" + ViewModel.InspectionModel.OrderId + ").pdf";
            var fileSystem = Mvx.IoCProvider.Resolve<MvvmCross.Plugin.File.IMvxFileStore>();
            var orderFolderPath = string.Format("{0}/{1}", App.SDCardPath, ViewModel.InspectionModel.OrderId);
            if (!fileSystem.FolderExists(orderFolderPath))
            {
                fileSystem.EnsureFolderExists(orderFolderPath);
            }
            string targetFile = System.IO.Path.Combine(orderFolderPath, filename);
            return targetFile;
        }

        /// <summary>
        /// Left-aligns the table and gives its default cell no border and a fixed height of 30.
        /// CompleteRow pads rows with that default cell.
        /// </summary>
        public void SetCommonTableProperties(PdfPTable table)
        {
            table.HorizontalAlignment = Element.ALIGN_LEFT;
            table.DefaultCell.Border = 0;
            table.DefaultCell.FixedHeight = 30f;
            table.DefaultCell.HorizontalAlignment = Rectangle.ALIGN_LEFT;
        }

        /// <summary>
        /// Single-column cell with no border, wrapping text and the given fixed height.
        /// </summary>
        public void SetCommonCellProperties(PdfPCell cell, float height)
        {
            cell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            cell.Border = 0;
            cell.Colspan = 1;
            cell.NoWrap = false;
            cell.FixedHeight = height;
        }
        /// <summary>
        /// Single-column cell with no border, the given fixed height and a minimum height of 36.
        /// </summary>
        public void SetLocationCellProperties(PdfPCell cell, float height)
        {
            cell.HorizontalAlignment = PdfPCell.ALIGN_LEFT;
            cell.Border = 0;
            cell.Colspan = 1;
            cell.FixedHeight = height;
            cell.MinimumHeight = 36;
        }

        /// <summary>
        /// Writes one section per vehicle to a letter-size PDF and returns the file path. Each
        /// section holds the info table and then the photo pages.
        /// </summary>
        public string GeneratePDF()
        {
            string path = GeneratePDFPath();
            Rectangle pageSize = new Rectangle(DOC_WIDTH, DOC_HEIGHT);
            pdfdocument = new Document(pageSize);
            pdfdocument.SetMargins(LEFT_MARGIN, RIGHT_MARGIN, TOP_MARGIN, BOTTOM_MARGIN);
            // FileMode.Create overwrites an earlier report for the same order and state. The
            // stream is closed through the writer, or by the using when building the PDF fails.
            using var fs = new FileStream(path, FileMode.Create);
            // The writer must be attached before Open so it receives everything added to the
            // document.
            writer = PdfWriter.GetInstance(pdfdocument, fs);
            pdfdocument.Open();
            for (int i = 0; i < ViewModel.InspectionModel.VehicleInfo.Count; i++)
            {
                // Each vehicle after the first starts on a new page.
                if (i > 0)
                    pdfdocument.NewPage();

                PdfPTable table = new PdfPTable(2);
                SetCommonTableProperties(table);
                // User details appear only in the first vehicle's table, above its vehicle rows.
                if (i == 0)
                {
                    SetUserTable(table);
                }
                CreateTableForFirstPage(table, i);
                // Photos for vehicle i follow its info table.
                CreateRemainingPhotoPages(i);
            }
            // The document is closed before the writer, which finishes writing the file.
            pdfdocument.Close();
            writer.Close();
            return path;
        }
        /// <summary>
        /// Appends the vehicle rows for index id, adds the table to the document, and attaches the
        /// Footer under the same once-only rule as the photo loop.
        /// </summary>
        public void CreateTableForFirstPage(PdfPTable table, int id)
        {
            SetVehicleTable(table, id);
            pdfdocument.Add(table);
            writer.PageEvent ??= new Footer();
        }
        /// <summary>
        /// Adds a heading across both columns and three label/value rows: order id, user name and
        /// email. LabelUserFullNameTitle is used as the value of the name row.
        /// </summary>
        public void SetUserTable(PdfPTable table)
        {
            Phrase userHeaderPhrase = new Phrase();
            userHeaderPhrase.Add(new Chunk(ViewModel.LabelUserInfoTitle, MainHeaderFont));
            PdfPCell cell = new PdfPCell(userHeaderPhrase);
            SetCommonHeaderCellProperties(cell);
            table.AddCell(cell);

            PdfPCell cell2 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelOrderIdTitle, RowTitleFont)));
            SetCommonCellProperties(cell2, 30);
            table.AddCell(cell2);

            PdfPCell cell2_1 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.OrderId, RowTextFont)));
            SetCommonCellProperties(cell2_1, 30);
            table.AddCell(cell2_1);

            PdfPCell cell3 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelUserNameTitle, RowTitleFont)));
            SetCommonCellProperties(cell3, 30);
            table.AddCell(cell3);

            PdfPCell cell4 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelUserFullNameTitle, RowTextFont)));
            SetCommonCellProperties(cell4, 30);
            table.AddCell(cell4);

            PdfPCell cell5 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelUserEmailTitle, RowTitleFont)));
            SetCommonCellProperties(cell5, 30);
            table.AddCell(cell5);

            PdfPCell cell6 = new PdfPCell(new Phrase(new Chunk(ViewModel.UserEmailAddress, RowTextFont)));
            SetCommonCellProperties(cell6, 30);
            table.AddCell(cell6);
            // One heading spanning two columns plus six cells fills four rows exactly, so nothing
            // is padded here.
            table.CompleteRow();
        }
        /// <summary>
        /// Adds a carrier heading and label/value rows for carrier, driver, pickup date, a delivery
        /// date and the driver's contact number.
        /// </summary>
        public void SetCarrierTable(PdfPTable table)
        {
            Phrase userHeaderPhrase = new Phrase();
            userHeaderPhrase.Add(new Chunk(ViewModel.LabelCarrierTitle, MainHeaderFont));
            PdfPCell cell = new PdfPCell(userHeaderPhrase); SetCommonHeaderCellProperties(cell);
            table.AddCell(cell);

            PdfPCell cell2 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelCarrierName, RowTitleFont)));
            SetCommonCellProperties(cell2, 30);
            table.AddCell(cell2);

            PdfPCell cell3 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.CarrierName, RowTextFont)));
            SetCommonCellProperties(cell3, 30);
            table.AddCell(cell3);

            PdfPCell cell4 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelDriverName, RowTitleFont)));
            SetCommonCellProperties(cell4, 30);
            table.AddCell(cell4);

            PdfPCell cell5 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.DriverName, RowTextFont)));
            SetCommonCellProperties(cell5, 30);
            table.AddCell(cell5);

            PdfPCell cell6 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelPickupDate, RowTitleFont)));
            SetCommonCellProperties(cell6, 30);
            table.AddCell(cell6);

            PdfPCell cell7 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.PickUpDate, RowTextFont)));
            SetCommonCellProperties(cell7, 30);
            table.AddCell(cell7);
            // Pickup orders show the estimated delivery date. Every other status shows the actual
            // delivery date.
            if (ViewModel.InspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
            {
                PdfPCell cell8 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelEDeliveryDateTitle, RowTitleFont)));
                SetCommonCellProperties(cell8, 30);
                table.AddCell(cell8);

                PdfPCell cell9 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.EDelivaryDate, RowTextFont)));
                SetCommonCellProperties(cell9, 30);
                table.AddCell(cell9);
            }
            else
            {
                PdfPCell cell8 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelDeliveryTitle, RowTitleFont)));
                SetCommonCellProperties(cell8, 30);
                table.AddCell(cell8);

                PdfPCell cell9 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.DelivaryDate, RowTextFont)));
                SetCommonCellProperties(cell9, 30);
                table.AddCell(cell9);
            }

            PdfPCell cell10 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelContactNumber, RowTitleFont)));
            SetCommonCellProperties(cell10, 30);
            table.AddCell(cell10);

            PdfPCell cell11 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.DriverContactNumber, RowTextFont)));
            SetCommonCellProperties(cell11, 30);
            table.AddCell(cell11);
            table.CompleteRow();
        }
        /// <summary>
        /// Adds the vehicle heading and make, model, pickup date and a delivery date for
        /// VehicleInfo[id]. An id out of range throws.
        /// </summary>
        public void SetVehicleTable(PdfPTable table, int id)
        {
            Phrase vehicleHeaderPhrase = new Phrase();
            vehicleHeaderPhrase.Add(new Chunk(ViewModel.LabelVehicleTitle, MainHeaderFont));
            PdfPCell cell = new PdfPCell(vehicleHeaderPhrase);
            SetCommonHeaderCellProperties(cell);
            table.AddCell(cell);

            PdfPCell cell0 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelMakeTitle, RowTitleFont)));
            SetCommonCellProperties(cell0, 30);
            table.AddCell(cell0);

            PdfPCell cell1 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.VehicleInfo[id].Make, RowTextFont)));
            SetCommonCellProperties(cell1, 30);
            table.AddCell(cell1);

            PdfPCell cell2 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelModelTitle, RowTitleFont)));
            SetCommonCellProperties(cell2, 30);
            table.AddCell(cell2);

            PdfPCell cell3 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.VehicleInfo[id].Model, RowTextFont)));
            SetCommonCellProperties(cell3, 30);
            table.AddCell(cell3);

            PdfPCell cell4 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelPickupDate, RowTitleFont)));
            SetCommonCellProperties(cell4, 30);
            table.AddCell(cell4);

            PdfPCell cell5 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.PickUpDate, RowTextFont)));
            SetCommonCellProperties(cell5, 30);
            table.AddCell(cell5);
            // Same choice as in SetCarrierTable: the estimated date for Pickup orders, and the
            // delivery date otherwise.
            if (ViewModel.InspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
            {
                PdfPCell cell6 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelEDeliveryDateTitle, RowTitleFont)));
                SetCommonCellProperties(cell6, 30);
                table.AddCell(cell6);

                PdfPCell cell7 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.EDelivaryDate, RowTextFont)));
                SetCommonCellProperties(cell7, 30);
                table.AddCell(cell7);
            }
            else
            {
                PdfPCell cell6 = new PdfPCell(new Phrase(new Chunk(ViewModel.LabelDeliveryTitle, RowTitleFont)));
                SetCommonCellProperties(cell6, 30);
                table.AddCell(cell6);

                PdfPCell cell7 = new PdfPCell(new Phrase(new Chunk(ViewModel.InspectionModel.CarrierInfo.DelivaryDate, RowTextFont)));
                SetCommonCellProperties(cell7, 30);
                table.AddCell(cell7);
            }
            table.CompleteRow();
        }
        /// <summary>
        /// Writes one page per photo in pickup-then-delivery order. A note item is placed on the
        /// page of the photo before it. Each item builds a three-column table for headings, the
        /// date and location cell, a spacer or the note. Images are drawn at absolute positions,
        /// outside that table's flow.
        /// </summary>
        public void CreateRemainingPhotoPages(int id)
        {
            // Holds the scaled height of the latest image, 500 for portrait and 350 for landscape,
            // for the note and spacer sizing below. It stays 0 until the first image is drawn.
            float lastCellHeight = 0f;


            System.Collections.Generic.List<InspectionPhotosTable> vehiclePhotos = ViewModel.InspectionModel.VehicleInfo[id].InspectionPhotos;
            // Where keeps the source order. Items of any other inspection type are left out.
            var pickupPhotos = vehiclePhotos.ToList().Where(i => i.InspectionType == (int)InspectionTypes.Pickup).ToList();
            var deliveryPhotos = vehiclePhotos.ToList().Where(i => i.InspectionType == (int)InspectionTypes.Delivery).ToList(); 
            // With 3 pickup and 2 delivery items, indices 0 to 2 are pickups and index 3, equal to
            // pickupPhotos.Count, is the first delivery item.
            var photos = pickupPhotos.Concat(deliveryPhotos).ToList();


            for (int i = 0; i < photos.Count; i++)
            {
                InspectionPhotosTable photo = photos[i];
                PdfPTable photoTable = new PdfPTable(3);
                SetCommonTableProperties(photoTable);
                // Photos and other non-note items each start a new page. Notes continue on the
                // current one.
                if (photo.CellType != (int)CellType.Note)
                {
                    pdfdocument.NewPage();
                }

                // The first item gets a section heading 40 high. Pickup and Complete orders use
                // the initial-inspection title, and Delivery orders the delivery title. For any
                // other status the heading cell is still added, but empty.
                if (i == 0)
                {
                    PdfPCell photoHeaderCell = new PdfPCell();
                    Phrase photosHeaderPhrase = new Phrase();
                    if (ViewModel.InspectionModel.OrderStatus == (int)InspectionStatus.Pickup || ViewModel.InspectionModel.OrderStatus == (int)InspectionStatus.Complete)
                    {
                        photosHeaderPhrase.Add(new Chunk(ViewModel.PDFLabelInitialInspTitle, MainHeaderFont));
                    }
                    else if (ViewModel.InspectionModel.OrderStatus == (int)InspectionStatus.Delivery)
                    {
                        photosHeaderPhrase.Add(new Chunk(ViewModel.LabelDeliveryTitle, MainHeaderFont));
                    }
                    photoHeaderCell.Phrase = photosHeaderPhrase;
                    SetCommonHeaderCellProperties(photoHeaderCell);
                    photoHeaderCell.Colspan = 3;
                    photoHeaderCell.FixedHeight = 40f;
                    photoHeaderCell.PaddingTop = 15f;
                    photoTable.AddCell(photoHeaderCell);
                }
                // With no pickup items, index 0 equals pickupPhotos.Count, so a Complete order's
                // first item gets both headings.
                if(ViewModel.InspectionModel.OrderStatus == (int)InspectionStatus.Complete)
                {
                    // For status 3 the list holds pickup photos first and then delivery photos.
                    // The index equal to the pickup count is the first photo of the second group,
                    // which gets its own heading.
                    if(i == pickupPhotos.Count)
                    {
                        Phrase photosHeaderPhrase = new Phrase();
                        photosHeaderPhrase.Add(new Chunk(ViewModel.LabelDeliveryTitle, MainHeaderFont));
                        PdfPCell photoHeaderCell = new PdfPCell(photosHeaderPhrase);
                        SetCommonHeaderCellProperties(photoHeaderCell);
                        photoHeaderCell.Colspan = 3;
                        photoHeaderCell.FixedHeight = 40f;
                        photoHeaderCell.PaddingTop = 15f;
                        photoTable.AddCell(photoHeaderCell);
                    }
                }

                if (photo.CellType == (int)CellType.Photo || photo.CellType == (int)CellType.AdditionalPhoto)
                {
                    // A photo item without a file path adds no heading, date cell or image.
                    if (!string.IsNullOrEmpty(photo.FilePath))
                    {
                        Phrase photosHeaderPhrase = new Phrase();
                        photosHeaderPhrase.Add(new Chunk(photo.LocationName, PhotoHeaderFont));
                        PdfPCell photoHeaderCell = new PdfPCell(photosHeaderPhrase);
                        SetCommonImageHeaderCellProperties(photoHeaderCell);
                        photoHeaderCell.Colspan = 3;
                        // The first item of a section gets height 35 and top padding 9 below the
                        // 40-high section heading. Other items get 50 and 15.
                        photoHeaderCell.FixedHeight = i == pickupPhotos.Count || i == 0 ? 35 : 50;
                        photoHeaderCell.PaddingTop =  i == pickupPhotos.Count || i == 0 ? 9 : 15;
                        photoTable.AddCell(photoHeaderCell);

                        Image iTextImage; float dateCityRowY;
                        string locationString = "";
                        // City and state are shown only when both are non-empty; a null counts as
                        // empty.
                        if (!string.IsNullOrEmpty(photo.CityName) && !string.IsNullOrEmpty(photo.State))
                        {
                            locationString = string.Format("{0}, {1}", photo.CityName, photo.State);
                        }
                        // The second line stays blank when locationString is empty.
                        PdfPCell dateCityCell = new PdfPCell(new Phrase(string.Format("{0} \n{1}", photo.PhotoDate, locationString), DateCityTextFont));
                        dateCityCell.Colspan = 1;
                        SetLocationCellProperties(dateCityCell, 48);
                        dateCityCell.PaddingLeft = 5;
                        dateCityCell.PaddingBottom = 5;
                        dateCityCell.BackgroundColor = iTextSharp.text.BaseColor.LightGray;
                        photoTable.AddCell(dateCityCell);
                        // The date cell fills one of three columns, so CompleteRow pads the row
                        // with two default cells of height 30.
                        photoTable.CompleteRow();

                        // Loads the image from the file. A missing or unreadable file throws out
                        // of GeneratePDF.
                        iTextImage = iTextSharp.text.Image.GetInstance(photo.FilePath);
                        iTextImage.Alignment = iTextSharp.text.Image.UNDERLYING;
                        dateCityRowY = 0f;

                        
                        // Pixel dimensions choose the layout: taller than wide is portrait, and
                        // everything else, square included, is landscape. ScaleAbsolute stretches
                        // to exactly 350x500 or 500x350 regardless of the original aspect ratio.
                        if (iTextImage.Height > iTextImage.Width)
                        {
                            iTextImage.ScaleAbsolute(350, 500);
                            lastCellHeight = 500f;
                            // Y is the image's bottom edge, measured up from the page bottom. The
                            // top edge lands at 190+500 = 690 for a section's first item, 220+500
                            // = 720 otherwise, and 240+500 = 740 for a section's first additional
                            // photo.
                            dateCityRowY = i == pickupPhotos.Count || i == 0 ? 190 : 220;

                            dateCityRowY = photo.CellType == (int)CellType.AdditionalPhoto && (i == pickupPhotos.Count || i == 0) ? dateCityRowY + 50f : dateCityRowY;
                            iTextImage.SetAbsolutePosition(pdfdocument.Left, dateCityRowY);
                        }
                        else
                        {
                            iTextImage.ScaleAbsolute(500, 350);
                            lastCellHeight = 350f;
                            // Same tops as the portrait case: 340+350 = 690, 370+350 = 720, and
                            // 390+350 = 740 with the additional-photo offset.
                            dateCityRowY = i == pickupPhotos.Count || i == 0 ? 340 : 370;

                            dateCityRowY = photo.CellType == (int)CellType.AdditionalPhoto && (i == pickupPhotos.Count || i == 0) ? dateCityRowY + 50f : dateCityRowY;
                            iTextImage.SetAbsolutePosition(pdfdocument.Left, dateCityRowY);
                        }

                        pdfdocument.Add(iTextImage);
                    }
                }
                else if (photo.CellType == (int)CellType.Note)
                {
                    // The note cell fills the page height left after the image and 190 points:
                    // 792-500-190 = 102 after a portrait image, 252 after a landscape one, and 602
                    // if no image has been drawn yet. An empty or null note adds nothing.
                    if (!string.IsNullOrEmpty(photo.Note))
                    {
                        Phrase photosHeaderPhrase = new Phrase();
                        photosHeaderPhrase.Add(new Chunk("Note :" + "\t" + "", PhotoNoteTitleFont)); photosHeaderPhrase.Add(new Chunk(photo.Note, PhotoNoteFont));
                        PdfPCell photoHeaderCell = new PdfPCell(photosHeaderPhrase);
                        SetCommonImageHeaderCellProperties(photoHeaderCell);
                        photoHeaderCell.FixedHeight = DOC_HEIGHT - lastCellHeight - 190f;
                        photoHeaderCell.Colspan = 3;
                        photoTable.AddCell(photoHeaderCell);
                    }
                }

                if (photo.CellType == (int)CellType.Photo || photo.CellType == (int)CellType.AdditionalPhoto)
                {
                    // When the next item is a note, an empty row of height lastCellHeight - 10
                    // (490 or 340) is added. It pushes the following note's table below the
                    // absolutely placed image, since notes do not start a new page.
                    if (i + 1 < photos.Count && photos[i + 1].CellType == (int)CellType.Note)
                    {
                        PdfPCell photoHeaderCell = new PdfPCell();
                        photoHeaderCell.Border = 0;
                        photoHeaderCell.Colspan = 3;
                        photoHeaderCell.FixedHeight = lastCellHeight - 10;
                        photoTable.AddCell(photoHeaderCell);
                    }
                }
                // The table is added after the image, so its rows flow from the top margin while
                // the image stays at its fixed position.
                pdfdocument.Add(photoTable);
                // The footer handler is set once per PDF; assigning another would add a second
                // Footer beside it, and each page would get its number drawn again.
                writer.PageEvent ??= new Footer();
            }
            // For vehicles after the first, a page break follows their photos.
            if (id > 0)
                pdfdocument.NewPage();
        }
        /// <summary>
        /// On Down, the parent is asked not to intercept, so the touched view keeps the whole
        /// gesture. On Up, interception is allowed again. The event is passed to the view itself,
        /// and returning true marks it consumed.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    v.Parent.RequestDisallowInterceptTouchEvent(true);
                    break;
                case MotionEventActions.Up:
                    v.Parent.RequestDisallowInterceptTouchEvent(false);
                    break;
            }
            v.OnTouchEvent(e);
            return true;
        }
    }
}
