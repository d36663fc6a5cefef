/*
 * Shows the inspection photo grid for UploadPhotoViewModel and turns taps into capture, photo
 * popup or note actions. Thumbnails are set by hand: cleared during a fling and redrawn from each
 * row's FilePath when scrolling stops, on resume, after a delayed start refresh and after popup
 * actions. At start, if geo-tagging is off the user is asked to turn it on, then the device
 * location provider is checked and the user may be sent to system settings. The
 * alreadyWentSeetings flag carries that visit to OnResume, which reports the provider state to the
 * view model.
 */
using System;
using System.Threading.Tasks;
using System.Linq;

using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Java.Interop;

using MvvmCross;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

using ZenveZa;
using ZenveZa.Droid.Views.CustomView;
using ZenveZa.ViewModels;

namespace ZenveZa.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class UploadPhotoView : ZenveZa.Droid.Views.BaseView, AdapterView.IOnItemClickListener, AbsListView.IOnScrollListener
    {
        CustomTextView txt_Stage;

        CustomTextView txt_stage2;

        public MvxGridView ll_GridPhotos;
        /// <summary>
        /// Set true only when the user opens location settings from ShowLocationAlert; OnResume
        /// reads it once on return and clears it.
        /// </summary>
        public bool alreadyWentSeetings = false;

        /// <summary>
        /// Last state from OnScrollStateChanged; OnScroll clears thumbnails only while it is Fling.
        /// </summary>
        Android.Widget.ScrollState currentScrollState;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.PhotosView);
            initUI();
        }

        /// <summary>
        /// async void, so OnCreate returns at the first await; the grid and its listeners are wired
        /// before that point.
        /// </summary>
        async void initUI()
        {
            this.SetRightButtonImage(Resource.Drawable.new_stage_three_active);
            txt_Stage = FindViewById<CustomTextView>(Resource.Id.txt_Stage);
            txt_stage2 = FindViewById<CustomTextView>(Resource.Id.txt_stage2);

            txt_stage2.SetBackgroundResource(Resource.Drawable.new_stage_two_active);
            txt_Stage.SetBackgroundResource(Resource.Drawable.TextBox);

            ll_GridPhotos = FindViewById<MvxGridView>(Resource.Id.ll_Thumbnails);
            ll_GridPhotos.SmoothScrollbarEnabled = true;
            ll_GridPhotos.OnItemClickListener = this;

            ll_GridPhotos.SetOnScrollListener(this);
            // When the view model asks for a refresh, thumbnails are redrawn after two seconds and
            // the location check below waits the same two seconds.
            if ((ViewModel.IsNeedToRefreshScreen) && (ll_GridPhotos != null))
            {

                await Task.Delay(2000);
                UpdateGridView(ll_GridPhotos);
            }
            CheckLocationSettings();
        }


        public void CheckLocationSettings()
        {
            // Geo-tagging off: ask the user to enable it first; on: go straight to the device
            // location check with the full message.
            if (!App.IsGeoTagging)
                ShowAlertForGeoTag();
            else
                CheckDeviceLocation(false);
        }

        public void CheckDeviceLocation(bool isAfterGeoTag)
        {
            if (!ISLocationProviderEnabled())
                ShowLocationAlert(isAfterGeoTag);
            else
                ViewModel.UserChangedGeoAccess(true);
        }

        public void ShowAlertForGeoTag()
        {
            // Only a true result acts: it switches geo-tagging on in the view model and checks the
            // device location with the shorter message; otherwise nothing changes.
            SACCommonUtility.DisplayAlertWithActionAsync(null, "Alert", "Turn off", "Turn On", confimation =>
            {
                if (confimation)
                {
                    bool isAfterGeoTag = true;
                    ViewModel.UserChangedGeoAccess(true);
                    CheckDeviceLocation(isAfterGeoTag);
                }
            });
        }
        public void ShowLocationAlert(bool isAfterGeoTag)
        {
            string locationMessage;
            // The first check uses GeoLocationMessage; right after the user has enabled
            // geo-tagging, SimpleGeoLocationMessage is used.
            if (!isAfterGeoTag)
                locationMessage = ViewModel.GeoLocationMessage;
            else
                locationMessage = ViewModel.SimpleGeoLocationMessage;

            SACCommonUtility.DisplayAlertWithActionAsync(locationMessage, "Alert", "Cancel", "Settings", confimation =>
            {
                if (confimation)
                {
                    // Opens the system location settings; the flag makes OnResume re-read the
                    // provider state when the user comes back.
                    Intent settingsIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    StartActivity(settingsIntent);
                    alreadyWentSeetings = true;
                }
                else
                {
                    alreadyWentSeetings = false;
                }
            });
        }

        protected override void OnResume()
        {

            base.OnResume();
            // Order: report the provider state from a settings visit, let the view model refresh,
            // then redraw the visible thumbnails.
            if (alreadyWentSeetings)
            {
                bool isLocationSettingOn = ISLocationProviderEnabled();
                ViewModel.UserChangedGeoAccess(isLocationSettingOn);
                alreadyWentSeetings = false;
            }
            ViewModel.RefereshScreenAsViewAppeared();
            if (ll_GridPhotos != null)
            {
                UpdateGridView(ll_GridPhotos);
            }
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // The first totalPositions cells hold one location type each, numbered from 1. Later
            // cells come in pairs, with photos at even positions and notes at odd ones; an extra
            // cell's type is read from its row, as removed extras leave gaps in the numbering.
            int totalPositions = Enum.GetValues(typeof(EnumLocationTypes)).Length;

            // For example, if the enum has 10 values, position 3 opens type 4, position 12 reads
            // its type from row 12, and position 13 opens the note of row 13's type.
            if (position < totalPositions)
                ShowPhotoClickAction(position + 1);
            else if (position % 2 == 0)
            {
                int locationType = ViewModel.AllInspectionPhotosModel[position].LocationType;
                ShowPhotoClickAction(locationType);
            }
            else
            {
                // A note has the same location type as the photo beside it. Only a text cell of
                // that type opens the note.
                int currNotePosition = ViewModel.AllInspectionPhotosModel[position].LocationType;

                // The first note row with that type wins; the tapped row's own cell type isn't
                // checked.
                var noteModel = ViewModel.AllInspectionPhotosModel.Where(i => i.LocationType == currNotePosition && i.CellType == (int)CellType.Note).FirstOrDefault();
                if (noteModel != null)
                    ViewModel.ShowNoteCommand.Execute(noteModel.LocationType);
            }
        }


        /// <summary>
        /// A location type with no image or exterior cell moves on to the next type, while the model
        /// holds a later one. An existing photo gets the popup. An empty cell asks for location and
        /// storage permission before capturing.
        /// </summary>
        async void ShowPhotoClickAction(int position)
        {
            // Position here is a location type. The first Photo or AdditionalPhoto row of that
            // type is used; a non-empty FilePath means a picture exists.
            var existPhotoModel = ViewModel.AllInspectionPhotosModel.Where(i => i.LocationType == position
                && (i.CellType == (int)CellType.Photo || i.CellType == (int)CellType.AdditionalPhoto)).FirstOrDefault();

            // With no matching row, the else branch retries with the next type while any row has a
            // higher type, e.g. a missing type 5 tries 6; the recursive call is not awaited.
            if (existPhotoModel != null)
            {
                if (existPhotoModel.FilePath != null && existPhotoModel.FilePath != "")
                {
                    showPopUp(existPhotoModel);
                }
                else if (await LocationAndStoragePermission())
                {
                    // Capture starts only after location and storage permission are granted; a
                    // denial leaves the cell empty.
                    ViewModel.SelectItem.Execute(existPhotoModel);
                }
            }
            else if (ViewModel.AllInspectionPhotosModel.Any(i => i.LocationType > position))
                ShowPhotoClickAction(++position);

        }

        void showPopUp(InspectionPhotosViewModel existPhotoModel)
        {
            // The menu is anchored to the whole grid, not the tapped cell, and the click handler
            // keeps the existing photo's row.
            PopupMenu menu = new PopupMenu(this, ll_GridPhotos);
            menu.Inflate(Resource.Menu.camera_button_popup);
            menu.Show();
            menu.MenuItemClick += (s1, arg1) =>
                {
                    if (arg1.Item.ItemId == Resource.Id.close)
                    {
                        menu.Dismiss();
                    }
                    else
                        if (arg1.Item.ItemId == Resource.Id.clear)
                    {
                        ViewModel.RemovePictureCommand.Execute(existPhotoModel.LocationType);
                        // The grid is redrawn only for base location types, those not above the
                        // enum's value count.
                        if (existPhotoModel.LocationType <= Enum.GetValues(typeof(EnumLocationTypes)).Length)
                        {
                            UpdateGridView(ll_GridPhotos);
                        }
                        menu.Dismiss();
                    }
                    else if (arg1.Item.ItemId == Resource.Id.retake || arg1.Item.ItemId == Resource.Id.resacan || arg1.Item.ItemId == Resource.Id.tag)
                    {
                        // Retake, rescan and tag share one path; the redraw waits for the command
                        // to finish and is posted to the UI thread, as ContinueWith may run on a
                        // pool thread.
                        ViewModel.ReTakePictureCommand.ExecuteAsync(existPhotoModel.LocationType).ContinueWith(t =>
                        {
                            RunOnUiThread(() =>
                            {
                                UpdateGridView(ll_GridPhotos);
                            });
                        });
                        menu.Dismiss();
                    }

                };

        }
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {

            Console.WriteLine("FirstView : " + firstVisibleItem + " , visibleItemCount : " + visibleItemCount);

            // While flinging, both image views of each visible child are cleared so no thumbnails
            // show during fast scrolling; OnScrollStateChanged reloads them at Idle.
            if (currentScrollState == ScrollState.Fling)
            {
                var index = view.FirstVisiblePosition;

                for (int i = 0; i <= view.LastVisiblePosition - view.FirstVisiblePosition; i++)
                {
                    View gridViewItem = view.GetChildAt(i);
                    if (gridViewItem != null)
                    {
                        var img = gridViewItem.FindViewById<ImageView>(Resource.Id.img_cellImg);
                        var imgNote = gridViewItem.FindViewById<ImageView>(Resource.Id.txt_comments);
                        img.SetImageBitmap(null);
                        imgNote.SetImageBitmap(null);
                    }
                    index++;
                }
            }
        }


        public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
        {
            currentScrollState = scrollState;
            // Idle is the one point where the end of scrolling reloads thumbnails.
            if (currentScrollState == ScrollState.Idle)
            {
                if (view != null)
                {
                    UpdateGridView(view);
                }
            }
        }

        /// <summary>
        /// Child i of the grid is adapter row FirstVisiblePosition + i; e.g. with rows 6 to 11
        /// visible, children 0 to 5 map to rows 6 to 11. Rows at or past the model's count are left
        /// unchanged, and both the photo and note images are loaded from the row's FilePath at
        /// 100x100.
        /// </summary>
        public void UpdateGridView(AbsListView view)
        {
            var index = view.FirstVisiblePosition;

            for (int i = 0; i <= view.LastVisiblePosition - view.FirstVisiblePosition; i++)
            {
                View gridViewItem = view.GetChildAt(i);
                if (gridViewItem != null)
                {
                    var img = gridViewItem.FindViewById<ImageView>(Resource.Id.img_cellImg);
                    var imgNote = gridViewItem.FindViewById<ImageView>(Resource.Id.txt_comments);
                    if (index < ViewModel.AllInspectionPhotosModel.Count)
                    {
                        img.SetImageBitmap(Velnelin.Droid.Converter.ImageConstants.LoadAndResizeBitmap(ViewModel.AllInspectionPhotosModel[index].FilePath, 100, 100));
                        imgNote.SetImageBitmap(Velnelin.Droid.Converter.ImageConstants.LoadAndResizeBitmap(ViewModel.AllInspectionPhotosModel[index].FilePath, 100, 100));
                    }
                }
                index++;
            }
        }
        
        /// <summary>
        /// Typed view over the base ViewModel; the cast assumes MvvmCross attached an
        /// UploadPhotoViewModel.
        /// </summary>
        new public UploadPhotoViewModel ViewModel { get { return (UploadPhotoViewModel)base.ViewModel; } set { base.ViewModel = value; } }

        /// <summary>
        /// Back is handed entirely to the view model's GoBack; base.OnBackPressed isn't called.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.GoBack();
        }
    }
}
