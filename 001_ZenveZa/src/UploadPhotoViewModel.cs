/*
 * Runs the pickup photo screen of an inspection. It keeps one cell per location type in an
 * observable list and walks the user from one empty location to the next through a hint screen and
 * the camera. Each shot is compressed into the order's folder with a thumbnail, and the cells are
 * finally copied into photo rows on the inspection's vehicle. The inspection arrives through the
 * shared INavigationParameter when the view model is built, and the same object later carries back
 * notes, location types and the CaptureNext message when the view reappears. Types up to
 * MaxLengthLocations are base locations; higher types are extra locations, each made of an
 * AdditionalPhoto cell and a Note cell that share one type.
 */
using System;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using System.Linq;
using MvvmCross;
using MvvmCross.Commands;
using ZenveZa.ViewModels;
using ZenveZa.Helpers;
using Plugin.Media;
using System.Collections.Generic;
using System.IO;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Location;
using Plugin.Media.Abstractions;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace ZenveZa
{
    /// <summary>
    /// Members used here but not declared, such as the string indexer this[key], navigationSVC,
    /// ShowAlert and the progress bar helpers, come from SACBaseViewModel.
    /// </summary>
    public class UploadPhotoViewModel : SACBaseViewModel
    {
        /// <summary>
        /// Every cell on the screen. When built fresh it holds one Photo cell per base location,
        /// plus an AdditionalPhoto and a Note cell for each extra location added later. The view
        /// binds to it through AllInspectionPhotosModel.
        /// </summary>
        private TrulyObservableCollection<InspectionPhotosViewModel> _allInspectionPhotosModel;
        /// <summary>
        /// The cell the current capture writes to. DoTakePictureCommand sets it, and
        /// SavePhotoPathToModel, AddNoteAlert, PublishMessageToView and the CaptureNext check read
        /// it.
        /// </summary>
        public InspectionPhotosViewModel _inspectionPhotoModel;
        private InspectionsTable _inspectionModel;
        IMvxMessenger _messenger;
        /// <summary>
        /// Kept so GetLocationDetails can unsubscribe after the first location message.
        /// </summary>
        readonly MvxSubscriptionToken _locationMessageToken;
        /// <summary>
        /// Wraps the location watcher; in this class it is used only to show the error of a failed
        /// location message.
        /// </summary>
        public SACLocationUtility locationModel = null;
        /// <summary>
        /// Set by DoReTakePictureCommand. While it is true, a new capture replaces the location's
        /// old file, and a failed or cancelled capture keeps the extra cells instead of removing
        /// them.
        /// </summary>
        public bool IsRecapture = false;
        /// <summary>
        /// Number of EnumLocationTypes members, set in RefereshScreenAsViewAppeared. Location types
        /// up to this value count as base locations and higher ones as extras. It stays 0 until
        /// that method runs.
        /// </summary>
        public int MaxLengthLocations;
        private bool _isNeedToRefreshScreen;
        private double _latitude;
        private double _longitude;

        /// <summary>
        /// Static, so it is shared by all instances. It holds the location type of the capture in
        /// progress and is incremented after a base-location shot to pick the next hint.
        /// </summary>
        public static int currLocationType;

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Shows the photo-requirement notice once per run of the app, because the flag is
            // cleared before the alert is shown.
            if (App.IsFirstAccess == true)
            {
                App.IsFirstAccess = false;
                SACCommonUtility.DisplayAlert(this["Upload_PhotoNecessary"], this["Common_Message_Title"], "Ok", () =>
                 {
                     return;
                 });
            }
        }
                
        public UploadPhotoViewModel(IMvxLocationWatcher watcher)
        {
            // DoInitialSetup runs first so the cells and the inspection exist before any location
            // message arrives through the subscription below.
            DoInitialSetup();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            locationModel = new SACLocationUtility(watcher);
            // Messages are delivered on the main thread, so GetLocationDetails can set bound
            // properties directly.
            _locationMessageToken = _messenger.SubscribeOnMainThread<SACLocationMessage>(GetLocationDetails);
        }

        /// <summary>
        /// Sets the header: the title key from TextScreenTitle, with both the back and right header
        /// buttons visible.
        /// </summary>
        public void AddCommonUI()
        {
            BaseScreenTitle = TextScreenTitle;
            IsRightBtnVisible = true;
            IsBackBtnVisible = true;
        }

        public void DoInitialSetup()
        {
            _allInspectionPhotosModel = new TrulyObservableCollection<InspectionPhotosViewModel>();
            var navigation = Mvx.IoCProvider.Resolve<INavigationParameter>();
            // Only an InspectionsTable parameter loads data. The inspection is switched to the
            // pickup state, which CreateInitialPhotoModel then copies into every new cell.
            if (navigation.Parameter != null && (navigation.Parameter is InspectionsTable))
            {
                _inspectionModel = navigation.Parameter as InspectionsTable;
                _inspectionModel.InspectionState = (int)InspectionTypes.Pickup;
                OrderStatus = _inspectionModel.OrderStatus;
                // A new entry whose last vehicle has no photo list gets an empty one. Otherwise
                // the stored rows of VehicleInfo[EditItemId] are turned back into cells.
                if (_inspectionModel.VehicleInfo.Last().InspectionPhotos == null && (_inspectionModel.IsEditMode == null || _inspectionModel.IsEditMode == "false"))
                    _inspectionModel.VehicleInfo.Last().InspectionPhotos = new List<InspectionPhotosTable>();
                else
                    _allInspectionPhotosModel = ConvertInspectionTableToInspectionPhotosViewModel(_inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos);
            }
            CreateInitialModelsForLocations();
            AddCommonUI();
        }

        /// <summary>
        /// Builds an empty cell for one location and one cell kind, stamped with the screen's
        /// current coordinates, city and state and with the location's display name. FilePath stays
        /// unset, which is how later code finds cells that still need a photo.
        /// </summary>
        public InspectionPhotosViewModel CreateInitialPhotoModel(EnumLocationTypes enumLocationType, CellType enumCellType)
        {
            return new InspectionPhotosViewModel
            {
                Latitude = Latitude,
                Longitude = Longitude,
                CityName = CityName,
                State = State,
                LocationType = (int)enumLocationType,
                LocationName = SACLocationTypes.GetStringValue(enumLocationType),
                InspectionType = _inspectionModel.InspectionState,
                CellType = (int)enumCellType,
                Note = "",
                NotePlaceHolder = this["AddNote_PlaceHolder_Note"]
            };
        }

        /// <summary>
        /// In edit mode with stored photos, the converted cells are shown as they are, and the
        /// refresh flag is set through the field, so no change notice is raised for it. Otherwise
        /// one empty Photo cell is made for each EnumLocationTypes member, in the enum's order.
        /// </summary>
        public void CreateInitialModelsForLocations()
        {
            if (_inspectionModel.IsEditMode == "true" && _inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos != null && _inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos.Count > 0)
            {
                AllInspectionPhotosModel = _allInspectionPhotosModel;
                _isNeedToRefreshScreen = true;
            }
            else
            {
                var initialAllInspectionTable = new TrulyObservableCollection<InspectionPhotosViewModel>();
                foreach (EnumLocationTypes item in Enum.GetValues(typeof(EnumLocationTypes)))
                {
                    var initialInspectionPhotoTable = CreateInitialPhotoModel(item, CellType.Photo);
                    initialAllInspectionTable.Add(initialInspectionPhotoTable);
                }

                AllInspectionPhotosModel = initialAllInspectionTable;
            }
        }

        /// <summary>
        /// Runs on each return to the view and reads three things from shared navigation objects: a
        /// returned note, the CaptureNext message, and a pending camera request in
        /// LocationNavigationParameter.
        /// </summary>
        public override async void RefereshScreenAsViewAppeared()
        {
            MaxLengthLocations = Enum.GetValues(typeof(EnumLocationTypes)).Length;
            var navigation = Mvx.IoCProvider.Resolve<INavigationParameter>();
            // A string parameter with a nonzero ID is a note for the location type held in ID. It
            // is written to the first two cells of that type. For an extra location these are its
            // AdditionalPhoto and Note cells, in the order DoRightButtonCommand adds them.
            if (navigation.Parameter != null && navigation.ID > 0 && navigation.Parameter is string)
            {
                _allInspectionPhotosModel.Where(i => i.LocationType == navigation.ID).ElementAt(0).Note = navigation.Parameter as string;
                _allInspectionPhotosModel.Where(i => i.LocationType == navigation.ID).ElementAt(1).Note = navigation.Parameter as string;
            }

            // CaptureNext waits half a second, then opens the hint for the first Photo cell
            // without a file. When every Photo cell is filled and the current target has a note,
            // it offers to add another photo instead.
            if (navigation.MessageString != null && navigation.MessageString == "CaptureNext")
            {
                await Task.Delay(500);
                var item = _allInspectionPhotosModel.Where(i => string.IsNullOrEmpty(i.FilePath) && i.CellType == (int)CellType.Photo).FirstOrDefault();
                if (item != null)
                {
                    DoShowHintScreenCommand(item.LocationType);
                }
                else
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(_inspectionPhotoModel.Note))
                            ShowAlertCaptureAll();
                    }
                    catch (Exception e) { }

                }
            }
            navigation = null;
            // A location type above 0 asks for the camera. TakeAndSavePicture resets it to 0
            // before opening the camera, so a later return to the view does not reopen the camera.
            var nav = Mvx.IoCProvider.Resolve<LocationNavigationParameter>();
            if (nav.LocationType > 0)
            {
                await DoTakePictureCommand(nav.LocationType, CellType.Photo);
            }
            nav = null;
        }

        public bool IsNeedToRefreshScreen
        {
            get { return _isNeedToRefreshScreen; }
            set
            {
                _isNeedToRefreshScreen = value;
                RaisePropertyChanged(nameof(IsNeedToRefreshScreen));
            }
        }

        /// <summary>
        /// Returns a resource key, not translated text; AddCommonUI puts it into BaseScreenTitle.
        /// </summary>
        public static string TextScreenTitle
        {
            get { return "Landing_Label_PickupTitle"; }
        }

        public string LabelInspectionTitle
        {
            get { return this["Landing_Label_InspectionTitle"]; }

        }

        public string MessageLocationDisable
        {
            get { return this["Upload_AlertMessage_Location"]; }
        }

        public string MessageGeoTagOff
        {
            get { return this["Upload_AlertMessage_GeoTagOff"]; }

        }

        public TrulyObservableCollection<InspectionPhotosViewModel> AllInspectionPhotosModel
        {
            get { return _allInspectionPhotosModel; }
            set
            {
                _allInspectionPhotosModel = value;
                RaisePropertyChanged(() => AllInspectionPhotosModel);
            }
        }

        /// <summary>
        /// Reads and writes straight through to the inspection, so _inspectionModel must be set.
        /// DoInitialSetup assigns it once, which raises the change notice.
        /// </summary>
        public int OrderStatus
        {
            get { return _inspectionModel.OrderStatus; }
            set
            {
                _inspectionModel.OrderStatus = value;
                RaisePropertyChanged(() => OrderStatus);
            }
        }

        /// <summary>
        /// City and state come from GetLocationDetails and start empty. Cells created before the
        /// location arrives therefore carry empty names and zero coordinates.
        /// </summary>
        string _cityName = "";
        public string CityName
        {
            get { return _cityName; }
            set
            {
                _cityName = value;
                RaisePropertyChanged(() => CityName);
            }
        }

        string _state = "";
        public string State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged(() => State);
            }
        }

        public double Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
                RaisePropertyChanged(() => Latitude);
            }
        }
        public double Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
                RaisePropertyChanged(() => Longitude);
            }
        }
        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand SelectItem => new MvxAsyncCommand<InspectionPhotosViewModel>(DoAllInspectionPhotosClickCommand);
        /// <summary>
        /// Base locations go to the hint screen first, while extra locations open the camera
        /// directly. Example: with five enum members, type 3 shows the hint and type 6 opens the
        /// camera.
        /// </summary>
        public async Task DoAllInspectionPhotosClickCommand(InspectionPhotosViewModel item)
        {
            if (item.LocationType <= MaxLengthLocations)
                DoShowHintScreenCommand(item.LocationType);
            else
            {
                await DoTakePictureCommand(item.LocationType, CellType.AdditionalPhoto);
            }
        }

        /// <summary>
        /// Asks whether to add another photo. Yes waits 600 ms and adds an extra location through
        /// DoRightButtonCommand; no validates and moves on through DoNextCommand.
        /// </summary>
        public void ShowAlertCaptureAll()
        {
            SACCommonUtility.DisplayAlertWithActionAsync(this["Upload_AlertMessage_AddedAll"], this["Common_Message_Title"], this["Common_No_Title"], this["Common_Yes_Title"], async (result) =>
            {
                if (result)
                {
                    await Task.Delay(600);
                    DoRightButtonCommand();
                }
                else
                    DoNextCommand();
            });
        }

        public void DoShowHintScreenCommand(int LocationId)
        {
            // Looks for an empty non-note cell of the requested type. If one is found, its type is
            // handed to HintViewModel through the shared navigation parameter.
            var item = _allInspectionPhotosModel.Where(i => i.LocationType == LocationId && (string.IsNullOrEmpty(i.FilePath)) && !(i.CellType == (int)CellType.Note)).FirstOrDefault();

            if (item != null)
            {
                var navigation = Mvx.IoCProvider.Resolve<INavigationParameter>();
                navigation.Parameter = item.LocationType;
                _ = navigationSVC.Navigate<HintViewModel>();
            }
            else
            {
                // Otherwise falls back to the first base location that still lacks a file. The
                // recursive call ends at once, since that cell matches the first branch. Example:
                // with base types 1 to 4 and only 4 empty, asking for 2 finds nothing, falls back
                // to 4 and shows its hint.
                int count = MaxLengthLocations;
                var moreItem = _allInspectionPhotosModel.Where(i => i.LocationType > 0 && (i.LocationType <= count) && string.IsNullOrEmpty(i.FilePath) && !(i.CellType == (int)CellType.Note)).FirstOrDefault();
                if (moreItem == null)
                {
                    // With no empty base cell left, a list longer than the base count prompts for
                    // another extra photo; otherwise a plain alert asks the user to add photos.
                    if (_allInspectionPhotosModel.Count > MaxLengthLocations)
                        ShowAlertCaptureAll();
                    else
                        ShowAlert(this["Common_Message_Title"], this["Upload_AlertMessage_Add"]);
                }
                else
                    DoShowHintScreenCommand(moreItem.LocationType);
            }
        }

        /// <summary>
        /// Picks the first cell of the type as the capture target, so for an extra location it is
        /// the AdditionalPhoto cell, which was added before its Note cell. A missing cell is
        /// created and appended. If the list is empty, the previous target is kept.
        /// </summary>
        private async Task DoTakePictureCommand(int locationType, CellType enumCellType)
        {
            try
            {
                currLocationType = locationType;
                if (_allInspectionPhotosModel.Count > 0)
                {
                    var items = _allInspectionPhotosModel.Where(i => i.LocationType == locationType);
                    _inspectionPhotoModel = items.FirstOrDefault();
                    if (_inspectionPhotoModel == null)
                    {
                        _inspectionPhotoModel = CreateInitialPhotoModel((EnumLocationTypes)locationType, enumCellType);
                        AllInspectionPhotosModel.Add(_inspectionPhotoModel);
                    }
                }
                await TakeAndSavePicture(locationType);
            }
            catch (Exception ex)
            {
                // Any failure drops the extra-location cells of this type unless it was a retake,
                // then shows the error message.
                if (!IsRecapture)
                    RemoveViewModelForNotes(locationType);
                ShowAlert(this["Common_Error_Title"], ex.Message);
            }
        }

        /// <summary>
        /// Opens the camera, compresses and stores the shot, records its path on
        /// _inspectionPhotoModel, then moves to the next step. The name built here is only for the
        /// camera's own file; the compression step deletes that file and writes one named at that
        /// later moment.
        /// </summary>
        public async Task TakeAndSavePicture(int locationType)
        {
            string filePath;
            // The name uses milliseconds, so shots of the same spot taken in
            // different milliseconds get different file names.
            var ticksAsLong = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            var fileName = "Location" + locationType + "_" + ticksAsLong + ".Jpeg";
            // Clears the pending camera request read by RefereshScreenAsViewAppeared before the
            // camera opens.
            Mvx.IoCProvider.Resolve<LocationNavigationParameter>().LocationType = 0;
            if (CrossMedia.Current.IsCameraAvailable)
            {
                App.IsOpeningCamera = false;
                try
                {
                    // The saving indicator is shown before the camera on Android and after it
                    // returns on iOS.
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        SACCommonUtility.Instance.ShowProgressBar("Indicator_Message_SavingPhoto");
                    }

                    MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                    {
                        Directory = $"Images/{_inspectionModel.OrderId}",
                        Name = fileName
                    });

                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        SACCommonUtility.Instance.ShowProgressBar("Indicator_Message_SavingPhoto");
                    }

                    // No file came back. A first capture removes its extra cells; a retake clears
                    // its flag and keeps the old photo.
                    if (file == null)
                    {
                        if (!IsRecapture)
                            RemoveViewModelForNotes(locationType);
                        if (IsRecapture)
                            IsRecapture = !IsRecapture;
                        SACCommonUtility.Instance.DismisProgressBar();
                        return;
                    }
                    // For a retake, the old file is deleted and the cells' paths are cleared only
                    // at this point, once a new photo exists.
                    if (IsRecapture == true)
                    {
                        RemoveFolderAndFilePath(locationType, (int)PhotoOperation.ReCapture);
                        IsRecapture = false;
                    }
                    filePath = string.Empty;
                    // Compression runs on a worker thread. The advanced path is used whenever an
                    // IRSAdvanceCompression is registered, and the stream-based path otherwise.
                    await Task.Run(() =>
                    {
                        IRSAdvanceCompression advanceCompression;
                        Mvx.IoCProvider.TryResolve(out advanceCompression);
                        if(advanceCompression != null)
                        {
                            filePath = CompressImageForMediaFileWithAdvanceCompression(file, locationType);
                        }
                        else
                        {
                            filePath = CompressImageForMediaFile(file, locationType);
                        }
                    });
                    SavePhotoPathToModel(filePath);
                    await Task.Delay(100);
                    SACCommonUtility.Instance.DismisProgressBar();
                    // A base location moves on to the hint for the next type by incrementing the
                    // shared counter. If that type has no empty cell, DoShowHintScreenCommand
                    // falls back to the first empty base cell. An extra location instead asks
                    // whether to add a note.
                    if (currLocationType <= MaxLengthLocations)
                    {
                        DoShowHintScreenCommand(++currLocationType);
                    }
                    else
                    {
                        AddNoteAlert();
                    }
                }
                catch (MediaPermissionException ex)
                {
                    // Permission errors get their own alert through ShowMediaExceptionAlert.
                    ShowMediaExceptionAlert(ex);
                }
                catch (Exception ex)
                {
                    SACCommonUtility.Instance.DismisProgressBar();
                    ShowAlert(this["Common_Error_Title"], ex.Message);
                }
            }
            else
            {
                ShowAlert("No Camera", ":( No camera avaialble.");
            }
        }
        public void CreateThumbnailForiOS()
        {
            
        }
        /// <summary>
        /// Stream-based path: the platform compressor returns the compressed image, and the
        /// thumbnail is made from that result. Both are written under App.SDCardPath/OrderId.
        /// Example: type 3 at millisecond count 12345 gives Location3_12345.Jpeg and, when the
        /// thumbnail stream is not empty, Location3_12345_thumbnail.Jpeg. The camera's file is
        /// deleted and the new main path is returned.
        /// </summary>
        public string CompressImageForMediaFile(MediaFile file, int locationType)
        {
            using Stream stream = file.GetStream();
            MemoryStream thumbnailStream = new MemoryStream();
            var compressStream = new MemoryStream();
            IRSCompress platformSpecific;
            Mvx.IoCProvider.TryResolve<IRSCompress>(out platformSpecific);

            compressStream = platformSpecific.compressImage(stream, 50);
            thumbnailStream = platformSpecific.thumbnailImage(compressStream, 310, 110);

            // Bytes holds the compressed image only until the end of this method, where it is set
            // back to null.
            Bytes = compressStream.ToArray();
            IMvxFileStore fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();

            fileStore.DeleteFile(file.Path);

            var ticksAsLong = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            var fileName = "Location" + locationType + "_" + ticksAsLong + ".Jpeg";

            var folderfileName = $"{ _inspectionModel.OrderId}";
            var filePath = $"{App.SDCardPath}/{folderfileName}";
            if(!fileStore.FolderExists(filePath))
            {
                fileStore.EnsureFolderExists(filePath);
            }
            var newFilePath = System.IO.Path.Combine(filePath, fileName);
            fileStore.WriteFile(newFilePath, Bytes);
            if (thumbnailStream.Length > 0)
            {
                string thumbnailFileName = System.IO.Path.GetFileNameWithoutExtension(fileName) + "_thumbnail.Jpeg";
                var newThumbnailFilePath = System.IO.Path.Combine(filePath, thumbnailFileName);

                var readThumbnailStream = thumbnailStream.ToArray();
                fileStore.WriteFile(newThumbnailFilePath, readThumbnailStream);
            }

            file.Dispose();
            Bytes = null;
            compressStream.Flush();
            stream.Flush();
            thumbnailStream.Flush();
            return newFilePath;
        }

        /// <summary>
        /// Advanced path: the platform writes the compressed image and the thumbnail to the given
        /// paths itself, both from the one source stream, with the same naming as the stream-based
        /// path. The returned path is the main image.
        /// </summary>
        public string CompressImageForMediaFileWithAdvanceCompression(MediaFile file, int locationType)
        {
            IRSAdvanceCompression platformSpecific;
            Mvx.IoCProvider.TryResolve<IRSAdvanceCompression>(out platformSpecific);
            Stream imageStream = file.GetStream();
            string bigImagePath = GetBiggerImagePath(file, locationType);

            platformSpecific.CompressImage(imageStream, bigImagePath, 50);

            string thumbnailPath = GetThumbnailPathFromImagePath(bigImagePath);
            platformSpecific.ThumbnailImage(imageStream, thumbnailPath, 310, 110);

            imageStream.Dispose();
            file.Dispose();
            return bigImagePath;
        }

        /// <summary>
        /// Besides building the path, this deletes the camera's own file.
        /// </summary>
        private string GetBiggerImagePath(MediaFile file, int locationType)
        {
            IMvxFileStore fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            fileStore.DeleteFile(file.Path);

            var ticksAsLong = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            var fileName = "Location" + locationType + "_" + ticksAsLong + ".Jpeg";
            string folderPath = GetImageFolderPath();
            return System.IO.Path.Combine(folderPath, fileName);
        }

        /// <summary>
        /// Example: a main image ending in Location3_12345.Jpeg maps to
        /// Location3_12345_thumbnail.Jpeg in the same order folder.
        /// </summary>
        private string GetThumbnailPathFromImagePath(string bigImagePath)
        {
            var fileName = System.IO.Path.GetFileName(bigImagePath);
            string folderPath = GetImageFolderPath();

            string thumbnailFileName = System.IO.Path.GetFileNameWithoutExtension(fileName) + "_thumbnail.Jpeg";
            return System.IO.Path.Combine(folderPath, thumbnailFileName);
        }

        /// <summary>
        /// Creates App.SDCardPath/OrderId when it does not exist yet, then returns it.
        /// </summary>
        private string GetImageFolderPath()
        {
            IMvxFileStore fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            var folderfileName = _inspectionModel.OrderId;
            var filePath = $"{App.SDCardPath}/{folderfileName}";
            if (!fileStore.FolderExists(filePath))
            {
                fileStore.EnsureFolderExists(filePath);
            }

            return filePath;

        }

        /// <summary>
        /// Removes only extra locations, Photo and Note cells alike; base-location cells are never
        /// removed here.
        /// </summary>
        public void RemoveViewModelForNotes(int locationType)
        {
            if (locationType > MaxLengthLocations)
            {
                foreach (var inspectionPhotosViewModel in _allInspectionPhotosModel.Where(i => i.LocationType == locationType).ToList())
                {
                    _allInspectionPhotosModel.Remove(inspectionPhotosViewModel);
                }
            }
        }

        void cancelCommand()
        {

        }

        MvxCommand<int> _removePictureCommand;
        public ICommand RemovePictureCommand
        {
            get
            {
                _removePictureCommand = _removePictureCommand ?? new MvxCommand<int>(DoRemovePictureCommand);
                return _removePictureCommand;
            }
        }

        /// <summary>
        /// Deletes the file of the first cell of the type and clears FilePath on every cell of it.
        /// With Remove, an extra location loses all its cells and the shared navigation message is
        /// cleared. With ReCapture, or for base Photo cells, the cells stay in the list with empty
        /// paths.
        /// </summary>
        public void RemoveFolderAndFilePath(int locationType, int operation)
        {
            var viewModels = _allInspectionPhotosModel.Where(i => i.LocationType == locationType).ToList();
            var item = viewModels.FirstOrDefault();
            if (item != null)
            {
                IMvxFileStore fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                if (fileStore.Exists(item.FilePath))
                {
                    fileStore.DeleteFile(item.FilePath);
                }
                item.FilePath = "";
                if (item.CellType == (int)CellType.AdditionalPhoto)
                {
                    if (operation == (int)PhotoOperation.Remove)
                    {
                        foreach (InspectionPhotosViewModel aInspectionPhotosViewModel in viewModels)
                            _allInspectionPhotosModel.Remove(aInspectionPhotosViewModel);
                        RemoveNavigationMessage();
                    }
                    else
                    {
                        foreach (InspectionPhotosViewModel aInspectionPhotosViewModel in viewModels)
                            aInspectionPhotosViewModel.FilePath = "";
                    }
                }
                else if (item.CellType == (int)CellType.Photo)
                {
                    foreach (InspectionPhotosViewModel aInspectionPhotosViewModel in viewModels)
                        aInspectionPhotosViewModel.FilePath = "";
                }
            }
        }

        /// <summary>
        /// Bound through RemovePictureCommand, whose command is created once and then reused.
        /// </summary>
        public void DoRemovePictureCommand(int locationType)
        {
            RemoveFolderAndFilePath(locationType, (int)PhotoOperation.Remove);
        }

        MvxAsyncCommand<int> _reTakePictureCommand;
        public MvxAsyncCommand<int> ReTakePictureCommand
        {
            get
            {
                _reTakePictureCommand = _reTakePictureCommand ?? new MvxAsyncCommand<int>(DoReTakePictureCommand);
                return _reTakePictureCommand;
            }
        }

        /// <summary>
        /// Sets IsRecapture before the capture so that TakeAndSavePicture replaces the old file
        /// only after a new shot arrives.
        /// </summary>
        public async Task DoReTakePictureCommand(int locationType)
        {
            IsRecapture = true;
            await DoTakePictureCommand(locationType, CellType.Photo);
        }

        /// <summary>
        /// Deletes the whole photo folder for this order while no vehicle of it holds stored photo
        /// rows yet (kept otherwise), then passes the inspection state on through the navigation
        /// ID. After this the instance has no model, and most members will throw.
        /// </summary>
        public void DestroyCurrentStepData()
        {
            IMvxFileStore fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            var pathToFolder = System.IO.Path.Combine(App.SDCardPath, _inspectionModel.OrderId);
            if (fileStore.FolderExists(pathToFolder) && !_inspectionModel.VehicleInfo.Any(v => v.InspectionPhotos?.Count > 0))
            {
                fileStore.DeleteFolder(pathToFolder, true);
            }
            Mvx.IoCProvider.Resolve<INavigationParameter>().ID = _inspectionModel.InspectionState;
            _inspectionModel = null;
            if (_allInspectionPhotosModel != null)
            {
                _allInspectionPhotosModel = null;
            }
        }

        /// <summary>
        /// Written only by CompressImageForMediaFile; PublishMessageToView sends whatever it holds
        /// at that moment.
        /// </summary>
        IEnumerable<byte> _bytes;
        public IEnumerable<byte> Bytes
        {
            get { return _bytes; }
            set
            {
                _bytes = value;
            }
        }
        /// <summary>
        /// Returns Images/Location{n}.jpg combined by the file store, for example Location2.jpg for
        /// type 2. It also makes sure an Images folder exists, plus a folder named after the order
        /// id with spaces removed.
        /// </summary>
        public string GetPathOfPhoto(int locationtype)
        {
            IMvxFileStore fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            var name = "Location" + locationtype + ".jpg";
            fileStore.EnsureFolderExists("Images");

            var folderfileName = _inspectionModel.OrderId.Replace(" ", "");
            fileStore.EnsureFolderExists(folderfileName);
            return fileStore.PathCombine("Images", (name));
        }

        /// <summary>
        /// Publishes the current target's location type together with Bytes to messenger
        /// subscribers.
        /// </summary>
        public void PublishMessageToView()
        {
            var message = new SACParameterMessage(this);
            message.intParameter = _inspectionPhotoModel.LocationType;
            message.objParameter = Bytes;
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);
        }

        /// <summary>
        /// Fills the capture target with the stored path and the screen's current location. The
        /// date is written as full month name, two-digit day and four-digit year, in the current
        /// culture.
        /// </summary>
        public void SavePhotoPathToModel(string imagePath)
        {
            _inspectionPhotoModel.PhotoDate = DateTime.Now.ToString("MMMM dd, yyyy");
            _inspectionPhotoModel.FilePath = imagePath;
            _inspectionPhotoModel.Latitude = Latitude;
            _inspectionPhotoModel.Longitude = Longitude;
            _inspectionPhotoModel.CityName = CityName;
            _inspectionPhotoModel.State = State;
        }

        /// <summary>
        /// Handles one location message: it stores the coordinates, looks up city and state from
        /// them, then unsubscribes, so later messages are ignored by this instance.
        /// </summary>
        public async void GetLocationDetails(SACLocationMessage locationMessage)
        {
            ShowProgressBar("Loading Location..");
            if (locationMessage != null && locationMessage.locationModel != null)
            {
                Latitude = locationMessage.locationModel.Latitude;
                Longitude = locationMessage.locationModel.Longitude;
                var addDetails = await SACCommonUtility.Instance.ReturnCity(Latitude, Longitude);
                CityName = addDetails.Item1;
                State = addDetails.Item2;
                DissmissProgressBar();
            }
            else
            {
                DissmissProgressBar();
                locationModel.ShowError(locationMessage.ErrorString);
            }
            _messenger.Unsubscribe<SACLocationMessage>(_locationMessageToken);
        }

        ICommand _nextCommand;
        public ICommand NextCommand
        {
            get
            {
                _nextCommand = _nextCommand ?? new MvxCommand(DoNextCommand);
                return _nextCommand;
            }
        }

        /// <summary>
        /// Validation runs over the whole cell list. On success the vehicle's rows are replaced by
        /// one row per cell, and the inspection is passed to VehicleListViewModel through the
        /// shared parameter.
        /// </summary>
        public void DoNextCommand()
        {
            var validationModel = new UploadPhotoValidators();
            if (validationModel.Validate(_allInspectionPhotosModel))
            {
                ClearVehiclePhotos();
                AppendAllDeliveryInspectionPhotos(_allInspectionPhotosModel);
                Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter = _inspectionModel;
                navigationSVC.Navigate<VehicleListViewModel>();
            }
            else
            {
                ShowAlert(validationModel.Title, validationModel.ErrorMessage);
            }
        }

        /// <summary>
        /// Clears the photo rows of this screen's vehicle: VehicleInfo[EditItemId] in edit mode,
        /// otherwise the last vehicle.
        /// </summary>
        void ClearVehiclePhotos()
        {
            if (_inspectionModel.IsEditMode == "true")
            {
                _inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos.Clear();
            }
            else
            {
                var vehicleInfo = _inspectionModel.VehicleInfo.Last();
                vehicleInfo?.InspectionPhotos?.Clear();
            }
        }

        /// <summary>
        /// Copies every cell, Note cells included, into a new row on the vehicle. Coordinates, city
        /// and state come from the screen's current values rather than from each cell.
        /// </summary>
        public void AppendAllDeliveryInspectionPhotos(TrulyObservableCollection<InspectionPhotosViewModel> _aAllInspectionPhotosModel)
        {
            foreach (var aInspectionPhotosViewModel in _aAllInspectionPhotosModel)
            {
                InspectionPhotosTable aInspectionPhotosTable = new InspectionPhotosTable();
                aInspectionPhotosTable.LocationName = aInspectionPhotosViewModel.LocationName;
                aInspectionPhotosTable.LocationType = aInspectionPhotosViewModel.LocationType;
                aInspectionPhotosTable.FilePath = aInspectionPhotosViewModel.FilePath;
                aInspectionPhotosTable.Note = aInspectionPhotosViewModel.Note;
                aInspectionPhotosTable.CellType = aInspectionPhotosViewModel.CellType;
                aInspectionPhotosTable.Latitude = this.Latitude;
                aInspectionPhotosTable.Longitude = this.Longitude;
                aInspectionPhotosTable.CityName = this.CityName;
                aInspectionPhotosTable.State = this.State;
                aInspectionPhotosTable.InspectionType = aInspectionPhotosViewModel.InspectionType;
                aInspectionPhotosTable.PhotoDate = aInspectionPhotosViewModel.PhotoDate;
                if (_inspectionModel.IsEditMode == "true")
                {
                    _inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos.Add(aInspectionPhotosTable);
                }
                else
                {
                    var vehicleInfo = _inspectionModel.VehicleInfo.Last();
                    vehicleInfo.InspectionPhotos.Add(aInspectionPhotosTable);
                }
            }
        }

        ICommand _saveAsDraftCommand;
        public ICommand SaveAsDraftCommand
        {
            get
            {
                _saveAsDraftCommand = _saveAsDraftCommand ?? new MvxCommand(DoSaveAsDraftCommand);
                return _saveAsDraftCommand;
            }
        }

        /// <summary>
        /// The vehicle's list is cleared first, as DoNextCommand does, so the rows replace what the
        /// vehicle already holds.
        /// </summary>
        public void DoSaveAsDraftCommand()
        {
            // GoBack checks this status to close the screen without asking for confirmation.
            _inspectionModel.SaveAsDraftStatus = (int)DraftStatus.SaveAsDraft;
            ClearVehiclePhotos();
            AppendAllDeliveryInspectionPhotos(_allInspectionPhotosModel);
            SaveAsDraftToDatabase(_inspectionModel);
        }

        ICommand _previousCommand;
        public ICommand PreviousCommand
        {
            get
            {
                _previousCommand = _previousCommand ?? new MvxCommand(DoPreviousCommand);
                return _previousCommand;
            }
        }

        public void DoPreviousCommand()
        {
            DoBackButtonCommand();
        }

        protected override void DoBackButtonCommand()
        {
            GoBack();
        }

        /// <summary>
        /// A saved draft closes at once. Otherwise the user confirms, and on yes the step's data is
        /// discarded by DestroyCurrentStepData before the screen closes.
        /// </summary>
        public void GoBack()
        {
            if (_inspectionModel.SaveAsDraftStatus == (int)DraftStatus.SaveAsDraft)
            {
                RemoveNavigationMessage();
                navigationSVC.Close(this);
            }
            else
            {
                SACCommonUtility.DisplayAlertWithActionAsync(this["Upload_AlertMessage_Back"], this["Common_Alert_Title"], this["Common_No_Title"], this["Common_Yes_Title"], (result) =>
                {
                    if (result)
                    {
                        RemoveNavigationMessage();
                        DestroyCurrentStepData();
                        navigationSVC.Close(this);
                    }
                });
            }
        }


        protected override void DoRightButtonCommand()
        {
            // The new extra type is the highest type in use plus one, so it never matches a type
            // still in the list, even after an earlier extra was removed.
            int locationType =
                _allInspectionPhotosModel.Max(i => i.LocationType) +
                1;
            var additionalInspectionPhotosViewModel = CreateInitialPhotoModel((EnumLocationTypes)locationType, CellType.AdditionalPhoto);
            AllInspectionPhotosModel.Add(additionalInspectionPhotosViewModel);
            // The Note cell shares the type of its AdditionalPhoto cell, so notes, removal and
            // RemoveViewModelForNotes can find both cells by type.
            var noteInspectionPhotosViewModel = CreateInitialPhotoModel((EnumLocationTypes)locationType, CellType.Note);
            AllInspectionPhotosModel.Add(noteInspectionPhotosViewModel);
            // Not awaited; DoTakePictureCommand catches its own errors.
            DoTakePictureCommand(locationType, CellType.AdditionalPhoto);
        }

        ICommand _showNoteCommand;
        public ICommand ShowNoteCommand
        {
            get
            {
                _showNoteCommand = _showNoteCommand ?? new MvxCommand<int>(DoShowNoteCommand);
                return _showNoteCommand;
            }
        }

        /// <summary>
        /// Passes four values to NotesViewModel in a dictionary on the shared parameter: the
        /// location type, its current note, the photo kind and the note cell's inspection type. The
        /// photo kind is AdditionalPhoto when such a cell exists and Photo otherwise. A Note cell
        /// of that type must exist.
        /// </summary>
        public void DoShowNoteCommand(int locationType)
        {
            var noteItem = _allInspectionPhotosModel.Where(i => i.LocationType == locationType && i.CellType == (int)CellType.Note).FirstOrDefault();
            var item = _allInspectionPhotosModel.Where(i => i.LocationType == locationType && i.CellType == (int)CellType.AdditionalPhoto).FirstOrDefault();
            var cellType = (int)CellType.Photo;
            if (item != null)
                cellType = (int)CellType.AdditionalPhoto;
            var navigation = Mvx.IoCProvider.Resolve<INavigationParameter>();
            Dictionary<string, object> navigationparameters = new Dictionary<string, object>();
            navigationparameters.Add("locationId", locationType);
            navigationparameters.Add("strNote", noteItem.Note);
            navigationparameters.Add("aPhotoType", cellType);
            navigationparameters.Add("aInspectionStatus", noteItem.InspectionType);
            navigation.Parameter = navigationparameters;
            navigationSVC.Navigate<NotesViewModel>();
        }

        /// <summary>
        /// Shown after an extra photo. Yes opens the note for the current target; no continues with
        /// the first empty Photo cell, or offers another photo when none is left.
        /// </summary>
        public void AddNoteAlert()
        {
            SACCommonUtility.DisplayAlertWithActionAsync(this["Upload_AlertMessage_AddNote"], this["Common_Alert_Title"], this["Common_No_Title"], this["Common_Yes_Title"], (result) =>
               {
                   if (result)
                       DoShowNoteCommand(_inspectionPhotoModel.LocationType);
                   else
                   {
                       var item = _allInspectionPhotosModel.Where(i => string.IsNullOrEmpty(i.FilePath) && i.CellType == (int)CellType.Photo).FirstOrDefault();
                       if (item != null)
                       {
                           DoShowHintScreenCommand(item.LocationType);
                       }
                       else
                       {
                           ShowAlertCaptureAll();
                       }
                   }
               });
        }
    }
}
