/*
 * Shows the order detail list and mails inspection PDFs. initUI subscribes on the main thread to
 * SACReloadScreen messages; each message's Parameter is taken as a PDF path and passed to
 * SendMailReport, which opens an email chooser with the file attached through a FileProvider URI.
 * The subscription token is kept so OnDestroy can unsubscribe. Footer is an iTextSharp page event
 * helper that stamps a centred page number on each page it is called for.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.Core.Content;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Plugin.Messenger;
using ZenveZa.Droid.Views.Adapters;
using ZenveZa.ViewModels;
using System;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ZenveZa.Droid.Views
{
    [Activity
            (ScreenOrientation = ScreenOrientation.Portrait,
            WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustResize,
            ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class OrderDetailView : BaseView
    {

        MvxListView lst_orders;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.order_detail_list_view);
            initUI();
        }
        private MvxSubscriptionToken _messengerToken;
        private IMvxMessenger messenger;
        private void initUI()
        {
            lst_orders = FindViewById<MvxListView>(Resource.Id.lst_orders);

            messenger = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // SubscribeOnMainThread delivers on the UI thread, which StartActivity and Toast in
            // SendMailReport need.
            _messengerToken = messenger.SubscribeOnMainThread<SACReloadScreen>(SendReport);
        }
        private void SendReport(SACReloadScreen obj)
        {
            SendMailReport(obj.Parameter);
        }
        protected override void OnResume()
        {
            base.OnResume();
            this.ViewModel.RefereshScreenAsViewAppeared();
        }
        private void SendMailReport(string aPDFPath)
        {
            var email = new Intent(Intent.ActionSendto);
            email.SetData(Android.Net.Uri.Parse("mailto:"));

            // Fixed recipient; a CC address is added only when the view model provides one.
            string[] to = { "reports@brinoto.com" };

            // ACTION_SEND carries the attachment, while the mailto ACTION_SENDTO selector set
            // below limits the chooser to apps that handle email.
            Intent emailIntent = new Intent(Intent.ActionSend);
            emailIntent.PutExtra(Intent.ExtraEmail, to);
            var cc = this.ViewModel.CcEmail;
            if (cc != null)
            {
                emailIntent.PutExtra(Intent.ExtraCc, new string[] { cc });
            }
            Java.IO.File file = new Java.IO.File(aPDFPath);
            string fileProviderAuthority = "com.nortato.zenveza.fileprovider";
            var fileUri = FileProvider.GetUriForFile(this, fileProviderAuthority, file);

            // Create formatted subject for PDF
            var fileNameParts = System.IO.Path.GetFileNameWithoutExtension(aPDFPath).Split(new[] { '(' }, 2);
            // For a path ending in Inspection(1234).pdf the name splits at the first '(' into
            // "Inspection" and "1234)", the last ')' is removed, and the subject becomes
            // "Inspection photos - 1234"; with no '(' the subject stays empty, and with no ')' the
            // order id is empty.
            string subject = "";
            if (fileNameParts.Length > 1)
            {
                string orderId = "";
                int _lastIndex = fileNameParts[1].LastIndexOf(')');
                if (_lastIndex != -1)
                {
                    orderId = fileNameParts[1].Remove(_lastIndex, 1);
                }
                subject = fileNameParts[0] + " photos - " + orderId;
            }
            emailIntent.PutExtra(Intent.ExtraSubject, subject);
            // Lets the chosen mail app read the content URI, which it could not open otherwise.
            emailIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            emailIntent.Selector = email;
            emailIntent.PutExtra(Intent.ExtraStream, fileUri);
            try
            {
                StartActivity(Intent.CreateChooser(emailIntent, ""));
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                Toast.MakeText(this, "There are no email clients installed.", ToastLength.Short).Show();
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing here stops messages from reaching this destroyed activity.
            messenger.Unsubscribe<SACReloadScreen>(_messengerToken);
        }

        public new OrderListViewModel ViewModel
        {
            get { return (OrderListViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            this.ViewModel.BackButtonCommand.Execute();
        }
    }

    public class Footer : PdfPageEventHelper
    {
        /// <summary>
        /// Called by iTextSharp as each page ends; the 14pt bold page number sits in a single
        /// borderless cell so the table can be placed at absolute coordinates.
        /// </summary>
        public override void OnEndPage(PdfWriter writer, Document doc)
        {
            Font font = FontFactory.GetFont("Verdana", 14, Font.BOLD, BaseColor.Black);
            Paragraph footer = new Paragraph("Page " + doc.PageNumber.ToString(), font);
            footer.Alignment = Element.ALIGN_CENTER;

            PdfPTable footerTbl = new PdfPTable(1);
            footerTbl.TotalWidth = doc.PageSize.Width;
            footerTbl.HorizontalAlignment = Element.ALIGN_CENTER;
            PdfPCell cell = new PdfPCell(footer);

            cell.Border = 0;
            cell.PaddingLeft = 0;
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            footerTbl.AddCell(cell);

            // WriteSelectedRows uses x as the table's left edge, so the table is centred on the
            // page by starting it half the spare width in (0 for a table as wide as the page).
            float left = (doc.PageSize.Width - footerTbl.TotalWidth) / 2;
            // Rows 0 to -1 write every row, and y 30 is measured in points up from the bottom
            // edge, which puts the footer near the foot of the page.
            footerTbl.WriteSelectedRows(0, -1, left, 30, writer.DirectContent);

        }
    }
}
