/*
 * Activity for delivery inspection photos, shown as a grid where even positions are photo cells
 * and odd positions are note cells. Setup colours two stage indicators by order status, hooks the
 * grid's click and scroll listeners, may redraw thumbnails after a pause, and then runs the
 * location checks: a geotag alert when geotagging is off, then a device location check, then an
 * alert that can open system location settings. Thumbnails are set by hand from each row's file
 * path: a fling clears them and the idle state reloads them. A trip to settings is tracked so
 * OnResume can report the new location state to the view model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Lifecycle;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Velnelin.Droid.Converter;
using ZenveZa.Droid.Views.CustomView;


namespace ZenveZa.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class DeliveryUploadPhotoView : BaseView
        , AdapterView.IOnItemClickListener
        , AbsListView.IOnScrollListener
    {
        private CustomTextView txt_Stage;
        private CustomTextView txt_Stage2;
        public ImageView btn_right;
        public MvxGridView ll_GridPhotos;
        /// <summary>
        /// Set when the user opens location settings from the alert; OnResume reads it and clears
        /// it.
        /// </summary>
        public bool alreadyWentSeetings = false;
        /// <summary>
        /// Last state given to OnScrollStateChanged; OnScroll only clears images while it is Fling.
        /// </summary>
        private ScrollState currentScrollState;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.view_deliveryUploadPhoto);
            initUI();
        }


        /// <summary>
        /// async void: OnCreate continues at the first await, so the delayed redraw and the
        /// location checks run after OnCreate has returned.
        /// </summary>
        private async void initUI()
        {
            SetRightButtonImage(Resource.Drawable.nextbutton);

            txt_Stage = FindViewById<CustomTextView>(Resource.Id.txt_Stage);
            txt_Stage2 = FindViewById<CustomTextView>(Resource.Id.txt_Stage_2);
            if (ViewModel.OrderStatus == (int)InspectionStatus.PendingDelivery)
            {
                txt_Stage.SetBackgroundResource(Resource.Drawable.roundcorner_green);
                txt_Stage2.SetBackgroundResource(Resource.Drawable.roundcorner_gray);
            }
            else
            {
                txt_Stage.SetBackgroundResource(Resource.Drawable.roundcorner_gray);
                txt_Stage2.SetBackgroundResource(Resource.Drawable.roundcorner_green);
            }

            ll_GridPhotos = FindViewById<MvxGridView>(Resource.Id.grid);
            ll_GridPhotos.SmoothScrollbarEnabled = true;
            ll_GridPhotos.OnItemClickListener = this;
            ll_GridPhotos.SetOnScrollListener(this);
            // When a refresh is needed, the location check below also waits for this 2000 ms
            // pause.
            if (ViewModel.IsNeedToRefreshScreen && ll_GridPhotos != null)
            {
                await Task.Delay(2000);
                UpdateGridView(ll_GridPhotos);
            }
            CheckLocationSettings();
        }
        public void CheckLocationSettings()
        {

            // Geotagging off: ask about it first; on: go straight to the device check, using the
            // longer location message.
            if (!App.IsGeoTagging)
            {
                ShowAlertForGeoTag();
            }
            else
            {
                bool isAfterGeoTag = false;
                CheckDeviceLocation(isAfterGeoTag);
            }
        }

        /// <summary>
        /// Reports geo access as on when the location provider is enabled; otherwise shows the
        /// alert, whose message depends on isAfterGeoTag.
        /// </summary>
        public void CheckDeviceLocation(bool isAfterGeoTag)
        {
            if (!ISLocationProviderEnabled())
            {

                ShowLocationAlert(isAfterGeoTag);
            }
            else
            {
                ViewModel.UserChangedGeoAccess(true);
            }

        }
        public void ShowAlertForGeoTag()
        {
            SACCommonUtility.DisplayAlertWithActionAsync(message: null, "Alert", "Turn off", "Turn On", (result) =>
            {
                // Only a true result changes anything: geo access is recorded as on and the device
                // check runs with the shorter message.
                if (result)
                {
                    bool isAfterGeoTag = true;
                    ViewModel.UserChangedGeoAccess(true);
                    CheckDeviceLocation(isAfterGeoTag);
                }
            });
        }

        public void ShowLocationAlert(bool isAfterGeoTag)
        {
            SACCommonUtility.DisplayAlertWithActionAsync(message: isAfterGeoTag ? ViewModel.SimpleGeoLocationMessage : ViewModel.GeoLocationMessage, "Alert", "Cancel", "Settings", (result) =>
            {
                // A true result opens system location settings and flags the trip so OnResume can
                // re-read the provider state; any other result clears the flag.
                if (result)
                {
                    Intent gpsOptionsIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    StartActivity(gpsOptionsIntent);
                    alreadyWentSeetings = true;
                }
                else
                {
                    alreadyWentSeetings = false;
                }
            });

        }

        /// <summary>
        /// Walks forward through location types until one has a photo cell; past the last location
        /// type in the model it stops, and the tap does nothing.
        /// </summary>
        private void ShowPhotoClickAction(int position)
        {
            // Only photo and additional-photo rows count; note rows with the same location type
            // are ignored.
            var selectedPhotoModel = ViewModel.AllInspectionPhotosModel.Where(i => i.LocationType == position && (i.CellType == (int)CellType.Photo || i.CellType == (int)CellType.AdditionalPhoto)).FirstOrDefault();
            if (selectedPhotoModel != null)
            {
                // A photo with a file opens the remove or retake menu; an empty one is sent to
                // SelectItem to take a picture.
                if (selectedPhotoModel.FilePath != null && selectedPhotoModel.FilePath != "")
                {
                    showPopUp(selectedPhotoModel);
                }
                else
                {
                    ViewModel.SelectItem.Execute(selectedPhotoModel);
                }
            }
            else if (ViewModel.AllInspectionPhotosModel.Any(i => i.LocationType > position))
            {
                // Example: location type 3 has no photo row but type 5 does, so the search tries
                // 4, then 5.
                ShowPhotoClickAction(++position);
            }
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // Each cell's location type is read from its row, as removed extras leave gaps in the
            // numbering.
            if (position % 2 == 0)
            {

                // Position 4 may hold location type 3, so the photo search starts at type 3 rather
                // than at 2.
                int locationType = ViewModel.AllInspectionPhotosModel[position].LocationType;
                ShowPhotoClickAction(locationType);
            }
            else
            {
                // A note cell has the same location type as the photo before it.
                int currNotePosition = ViewModel.AllInspectionPhotosModel[position].LocationType;
                // If no note row has this location type, the tap is ignored; the command gets the
                // location type, not the grid position.
                var selectedPhotoModel = ViewModel.AllInspectionPhotosModel.Where(i => i.LocationType == currNotePosition && i.CellType == (int)CellType.Note).FirstOrDefault();
                if (selectedPhotoModel != null)
                {
                    ViewModel.ShowNoteCommand.Execute(selectedPhotoModel.LocationType);
                }
            }
        }

        void showPopUp(ZenveZa.ViewModels.InspectionPhotosViewModel existPhotoModel)
        {
            // The menu is anchored to the grid, and its click handler is attached right after it
            // is shown.
            PopupMenu menu = new PopupMenu(this, ll_GridPhotos);
            menu.Inflate(Resource.Menu.select_photo_view_popup_menu);
            menu.Show();
            menu.MenuItemClick += (s1, arg1) => {
                switch (arg1.Item.ItemId)
                {
                    case Resource.Id.action_cancel:
                        menu.Dismiss();
                        break;
                    case Resource.Id.action_remove:
                        ViewModel.RemovePictureCommand.Execute(existPhotoModel.LocationType);
                        // Redraws only for location types up to the count of EnumLocationTypes
                        // values; if that enum had 8 values, type 8 redraws and type 9 does not.
                        if (existPhotoModel.LocationType <= Enum.GetValues(typeof(EnumLocationTypes)).Length)
                        {
                            UpdateGridView(ll_GridPhotos);
                        }
                        menu.Dismiss();
                        break;
                    case Resource.Id.action_takeagainphotos:
                    case Resource.Id.action_choose_from_lie_rary:
                        // Taking the photo again and choosing from the library both run the retake
                        // command; the continuation runs whether or not the task faulted and may
                        // run off the UI thread, so the redraw is posted with RunOnUiThread.
                        ViewModel.ReTakePictureCommand.ExecuteAsync(existPhotoModel.LocationType).ContinueWith(t => {
                            RunOnUiThread(() => {

                                UpdateGridView(ll_GridPhotos);
                            });
                        });

                        menu.Dismiss();
                        break;
                    default:
                        break;
                }

            };
        }


        /// <summary>
        /// async void: after a trip to settings the provider state is reported again, then the view
        /// model refreshes and the grid is redrawn once that await completes.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            if (alreadyWentSeetings)
            {
                bool locationStatus = ISLocationProviderEnabled();
                ViewModel.UserChangedGeoAccess(locationStatus);
                alreadyWentSeetings = false;
            }
            await ViewModel.RefereshScreenAsViewAppearedAsync();
            if (ll_GridPhotos != null)
                UpdateGridView(ll_GridPhotos);

        }

        public new DUploadPhotoViewModel ViewModel
        {
            get
            {
                return (DUploadPhotoViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }


        #region IOnScrollListener members
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            Console.WriteLine("FirstView : " + firstVisibleItem + " , visibleItemCount : " + visibleItemCount);
            // During a fling each visible cell's images are cleared; they come back when scrolling
            // goes idle.
            if (currentScrollState == ScrollState.Fling)
            {

                int pos = view.FirstVisiblePosition;

                // Child indexes run from 0 to LastVisiblePosition minus FirstVisiblePosition
                // inclusive; with first 6 and last 11 that is 6 children.
                for (int i = 0; i <= view.LastVisiblePosition - view.FirstVisiblePosition; i++)
                {
                    View v = view.GetChildAt(i);

                    if (v != null)
                    {
                        ImageView photo = v.FindViewById<ImageView>(Resource.Id.image);
                        ImageView selectPhoto = v.FindViewById<ImageView>(Resource.Id.seletction);
                        photo.SetImageBitmap(null);
                        selectPhoto.SetImageBitmap(null);
                    }
                    pos++;
                }
            }
        }

        public void OnScrollStateChanged(AbsListView view, [Android.Runtime.GeneratedEnum] ScrollState scrollState)
        {
            currentScrollState = scrollState;
            // Going idle after scrolling reloads the images cleared during the fling.
            if (scrollState == ScrollState.Idle)
            {
                if (view != null)
                    UpdateGridView(view);
            }

        }

        /// <summary>
        /// Maps child i to row FirstVisiblePosition + i: with first visible 6, child 0 gets row 6's
        /// file. Both image views get the same bitmap from LoadAndResizeBitmap with 100 and 100,
        /// and cells past the model's row count are left as they are.
        /// </summary>
        public void UpdateGridView(AbsListView view)
        {
            int pos = view.FirstVisiblePosition;
            for (int i = 0; i <= view.LastVisiblePosition - view.FirstVisiblePosition; i++)
            {
                View v = view.GetChildAt(i);

                if (v != null)
                {
                    ImageView photo = v.FindViewById<ImageView>(Resource.Id.image);
                    ImageView selectPhoto = v.FindViewById<ImageView>(Resource.Id.seletction);
                    if (pos < ViewModel.AllInspectionPhotosModel.Count)
                    {
                        photo.SetImageBitmap(ImageConstants.LoadAndResizeBitmap(ViewModel.AllInspectionPhotosModel[pos].FilePath, 100, 100));
                        selectPhoto.SetImageBitmap(ImageConstants.LoadAndResizeBitmap(ViewModel.AllInspectionPhotosModel[pos].FilePath, 100, 100));
                    }
                }

                pos++;
            }
        }
        #endregion

        public override void OnBackPressed()
        {
            // base.OnBackPressed isn't called, so leaving the screen depends on GoBack.
            ViewModel.GoBack();
        }
    }
}
