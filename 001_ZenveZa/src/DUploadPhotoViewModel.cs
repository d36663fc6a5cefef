/*
 * Drives the delivery photo step of an inspection: it builds one photo row and one note row per
 * standard location, walks the user through capturing each photo, and writes the results back onto
 * the shared inspection record. Setup reads the inspection record from the navigation parameter,
 * and later steps read and update that same record. Each capture goes through DoTakePictureCommand
 * and TakeAndSavePicture, then one of two compression paths that write the image and a thumbnail
 * under the order's folder. Afterwards AddNoteAlert and ShowNextScreen choose between the notes
 * screen, the next location's hint screen, and the capture-all prompt. Saving as a draft or moving
 * on first rebuilds the vehicle's photo list from its pickup photos and then appends every row of
 * this screen.
 */
namespace ZenveZa
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Acr.UserDialogs;
	using Helpers;
	using MvvmCross;
	using MvvmCross.Base;
	using MvvmCross.Commands;
	using MvvmCross.Plugin.File;
	using MvvmCross.Plugin.Location;
	using MvvmCross.Plugin.Messenger;
	using MvvmCross.ViewModels;
	using Plugin.Media;
	using Plugin.Media.Abstractions;
	using ZenveZa.ViewModels;
	using Xamarin.Essentials;

	public class DUploadPhotoViewModel : SACBaseViewModel
	{
		/// <summary>
		/// Builds the empty row collection, then reads the inspection record from the navigation
		/// parameter. It forces the record's inspection state to Delivery, so every row made later
		/// by CreateInitialPhotoModel is tagged as a delivery row. The constructor calls this
		/// before anything else, and CreateInitialModelsForLocations at the end needs
		/// _inspectionModel to be set.
		/// </summary>
		public void DoInitialSetup(){
	        _allInspectionPhotosModel = new TrulyObservableCollection<InspectionPhotosViewModel>();
	        var navigation = Mvx.IoCProvider.Resolve<INavigationParameter>();
	        if (navigation.Parameter != null && navigation.Parameter is InspectionsTable)
	        {
	            this._inspectionModel = navigation.Parameter as InspectionsTable;
	            _inspectionModel.InspectionState = (int)InspectionTypes.Delivery;
	            this.OrderStatus = _inspectionModel.OrderStatus;
	            // For order status 1 with a vehicle list, the pickup photos (InspectionType 0) of the
	            // target vehicle are kept so that saving can restore them ahead of the delivery rows.
	            if (_inspectionModel.OrderStatus == (int)InspectionStatus.PendingDelivery && _inspectionModel.VehicleInfo != null)
	            {
	                // In edit mode the vehicle at EditItemId is the one being inspected; otherwise
	                // the last vehicle in the list is.
	                if (_inspectionModel.IsEditMode == "true")
	                    PickupVehiclePhoto = _inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos.Where(i => i.InspectionType == (int)InspectionTypes.Pickup).ToList();
	                else
	                    PickupVehiclePhoto = _inspectionModel.VehicleInfo.Last().InspectionPhotos.Where(i => i.InspectionType == (int)InspectionTypes.Pickup).ToList();
	            }

	            // A record with no vehicle list gets one empty vehicle, so that VehicleInfo.Last()
	            // and the append methods always have a target.
	            if (_inspectionModel.VehicleInfo == null)
	            {
	                IsOnlyDelivery = true;
	                _vehicleInfoTable = new VehicleInfoTable();
	                _inspectionModel.VehicleInfo = new List<VehicleInfoTable>();
	                _inspectionModel.VehicleInfo.Add(_vehicleInfoTable);
	            }
	        }
	        CreateInitialModelsForLocations();
	        AddCommonUI();
		}

		/// <summary>
		/// Setup runs first, so the rows exist before location messages start arriving. The
		/// messenger subscription is delivered on the main thread, and GetLocationDetails drops it
		/// after the first message.
		/// </summary>
		public DUploadPhotoViewModel(IMvxLocationWatcher watcher){
	        DoInitialSetup();
	        _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
	        locationModel = new SACLocationUtility(watcher);
	        _locationMessageToken = _messenger.SubscribeOnMainThread<SACLocationMessage>(GetLocationDetails);
	        // The shared App flag is cleared before the alert is shown, so the photo-necessary
	        // message appears only on the first visit in the app's lifetime.
	        if (App.IsFirstAccess)
	        {
	            App.IsFirstAccess = false;
	            SACCommonUtility.DisplayAlert(this["Upload_PhotoNecessary"], this["Common_Message_Title"], "Ok", () =>
	            {
	            });
	        }
		}

		/// <summary>
		/// Sets up the title and the header buttons.
		/// </summary>
		public void AddCommonUI()
		{
			BaseScreenTitle = TextScreenTitle;
			IsRightBtnVisible = true;
			IsBackBtnVisible = true;
		}

		/// <summary>
		/// Refreshes the screen when the view appears.
		/// </summary>
		public override async Task RefereshScreenAsViewAppearedAsync()
		{
			// MaxLengthLocations stays 0 until this runs, and many comparisons below use it to
			// tell standard locations (1 to this count) from extra ones above it. For example,
			// with 5 enum values, location 6 and above are extra.
			MaxLengthLocations = Enum.GetValues(typeof(EnumLocationTypes)).Length;
			var navigation = Mvx.IoCProvider.Resolve<INavigationParameter>();
			if (navigation.Parameter != null)
			{
				// A positive ID with a string parameter carries a note back from the notes screen.
				// It is copied onto the first two rows of that location, which are its Photo and
				// Note rows because they are created as a pair in that order.
				if (navigation.ID > 0 && navigation.Parameter is string)
				{
					_allInspectionPhotosModel.Where(i => i.LocationType == navigation.ID).ElementAt(0).Note = navigation.Parameter as string;
					_allInspectionPhotosModel.Where(i => i.LocationType == navigation.ID).ElementAt(1).Note = navigation.Parameter as string;
				}
			}
			// The hint screen asks to move on by sending "CaptureNext"; the short delay comes
			// before advancing.
			if (navigation.MessageString != null && navigation.MessageString == "CaptureNext")
			{
				await Task.Delay(500);
				ShowNextScreen();
			}
			// A location type left here asks to open the camera at once for that location.
			// TakeAndSavePicture resets it to 0, so the camera does not open again on the next
			// appearance.
			var locationNavigation = Mvx.IoCProvider.Resolve<LocationNavigationParameter>();
			if (locationNavigation.LocationType > 0)
			{
				await DoTakePictureCommand(locationNavigation.LocationType, CellType.Photo);
			}
		}

		/// <summary>
		/// Creates the initial photo model.
		/// </summary>
		public InspectionPhotosViewModel CreateInitialPhotoModel(EnumLocationTypes enumLocationType, CellType enumCellType)
		{
			// Location fields are copied from the view model at creation time, so rows made before
			// the first location message keep the initial values until SavePhotoPathToModel
			// overwrites them.
			return new InspectionPhotosViewModel()
			{
				Latitude = Latitude,
				Longitude = Longitude,
				CityName = CityName,
				State = State,
				LocationType = (int)enumLocationType,
				LocationName = SACLocationTypes.GetStringValue(enumLocationType),
				InspectionType = _inspectionModel.InspectionState,
				CellType = (int)enumCellType,
				NotePlaceHolder = this["AddNote_PlaceHolder_Note"],
				Note = ""
			};
		}

		/// <summary>
		/// Creates the initial models for all locations.
		/// </summary>
		public void CreateInitialModelsForLocations()
		{
			// When editing a vehicle that already has delivery rows, those rows are reloaded in
			// place of fresh ones. The refresh flag is set through the field, so no property
			// change is raised here.
			if (_inspectionModel.IsEditMode == "true" && _inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos != null)
			{
				if (_inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos.Where(i => i.InspectionType == (int)InspectionTypes.Delivery).ToList().Count > 0)
				{
					_allInspectionPhotosModel = ConvertInspectionTableToInspectionPhotosViewModel(_inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos.Where(i => i.InspectionType == (int)InspectionTypes.Delivery).ToList());
					_isNeedToRefreshScreen = true;
					return;
				}
			}
			var models = new TrulyObservableCollection<InspectionPhotosViewModel>();
			// Otherwise two rows are added for each enum value, Photo first and then Note. Lookups
			// that take the first row of a location therefore get its Photo row.
			foreach (EnumLocationTypes locationType in Enum.GetValues(typeof(EnumLocationTypes)))
			{
				var photoModel = CreateInitialPhotoModel(locationType, CellType.Photo);
				models.Add(photoModel);
				var noteModel = CreateInitialPhotoModel(locationType, CellType.Note);
				models.Add(noteModel);
			}
			AllInspectionPhotosModel = models;
		}

		/// <summary>
		/// Appends all delivery inspection photos to the vehicle.
		/// </summary>
		public void AppendAllDeliveryInspectionPhotos(TrulyObservableCollection<InspectionPhotosViewModel> _aAllInspectionPhotosModel)
		{
			// Every row is copied, note rows included. Latitude, longitude, city and state come
			// from the view model's current values, not from the row.
			foreach (var item in _aAllInspectionPhotosModel)
			{
				var photo = new InspectionPhotosTable();
				photo.LocationName = item.LocationName;
				photo.LocationType = item.LocationType;
				photo.FilePath = item.FilePath;
				photo.Note = item.Note;
				photo.CellType = item.CellType;
				photo.Latitude = Latitude;
				photo.Longitude = Longitude;
				photo.CityName = CityName;
				photo.State = State;
				photo.InspectionType = item.InspectionType;
				photo.PhotoDate = item.PhotoDate;
				if (_inspectionModel.IsEditMode == "true")
				{
					_inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos.Add(photo);
				}
				else
				{
					_inspectionModel.VehicleInfo.Last().InspectionPhotos.Add(photo);
				}
			}
		}

		/// <summary>
		/// Token for the location subscription, kept so GetLocationDetails can unsubscribe.
		/// </summary>
		readonly MvxSubscriptionToken _locationMessageToken;
		/// <summary>
		/// The inspection record shared with other screens through the navigation parameter. Most
		/// members dereference it, and DestroyCurrentStepData sets it to null.
		/// </summary>
		InspectionsTable _inspectionModel;
		VehicleInfoTable _vehicleInfoTable;
		/// <summary>
		/// Set by DoShowNoteCommand for standard locations and read once by ShowNextScreen, which
		/// clears it.
		/// </summary>
		private bool IsNotePressed = false;
		private bool IsOnlyDelivery = false;
		TrulyObservableCollection<InspectionPhotosViewModel> _allInspectionPhotosModel;
		public InspectionPhotosViewModel _inspectionPhotoModel;
		/// <summary>
		/// Pickup rows captured during setup, which ResetVehiclePhotos restores ahead of the
		/// delivery rows.
		/// </summary>
		List<InspectionPhotosTable> PickupVehiclePhoto;
		/// <summary>
		/// True while a retake is in progress. It keeps extra-location rows from being removed when
		/// the camera is cancelled or fails, and it makes TakeAndSavePicture delete the old file
		/// first.
		/// </summary>
		public bool IsRecapture = false;
        /// <summary>
        /// Set to true whenever the add-note alert is answered.
        /// </summary>
        public bool IsAlertShown = false;
        public int MaxLengthLocations = 0;
        /// <summary>
        /// True after the user declines to add a note. ShowNextScreen accepts this in place of a
        /// note before offering the capture-all prompt for extra photos.
        /// </summary>
        public bool IsNoNotePressed = false;
		bool _isNeedToRefreshScreen = false;
		/// <summary>
		/// Gets or sets whether the screen needs to be refreshed.
		/// </summary>
		/// <value>Whether the screen needs to be refreshed.</value>
		public bool IsNeedToRefreshScreen
		{
			get
			{
				return _isNeedToRefreshScreen;
			}
			set
			{
				_isNeedToRefreshScreen = value;
				RaisePropertyChanged(() => IsNeedToRefreshScreen);
			}
		}

		/// <summary>
		/// Gets the text screen title.
		/// </summary>
		/// <value>The text screen title.</value>
		public static string TextScreenTitle
		{
			get
			{
				return "Landing_Label_DeliveryTitle";
			}
		}

		/// <summary>
		/// Gets the label inspection title.
		/// </summary>
		/// <value>The label inspection title.</value>
		public string LabelInspectionTitle
		{
			get
			{
				return this["Landing_Label_InspectionTitle"];
			}
		}

        public string MessageGeoTagOff
        {
            get
            {
            return this["Upload_AlertMessage_GeoTagOff"];
            }
        }

		/// <summary>
		/// Gets or sets the all inspection photos model.
		/// </summary>
		/// <value>The all inspection photos model.</value>
		public TrulyObservableCollection<InspectionPhotosViewModel> AllInspectionPhotosModel
		{
			get
			{
				return _allInspectionPhotosModel;
			}
			set
			{
				_allInspectionPhotosModel = value;
				RaisePropertyChanged(() => AllInspectionPhotosModel);
			}
		}

		/// <summary>
		/// Gets or sets the order status.
		/// </summary>
		/// <value>The order status.</value>
		public int OrderStatus
		{
			// Reads and writes the inspection record directly, so it is only valid while
			// _inspectionModel is set.
			get { return _inspectionModel.OrderStatus; }
			set
			{
				_inspectionModel.OrderStatus = value;
				RaisePropertyChanged(() => OrderStatus);
			}
		}

		private String _cityName = "";
		private String _state = "";

		/// <summary>
		/// Gets or sets the name of the city.
		/// </summary>
		/// <value>The name of the city.</value>
		public String CityName
		{
			// Each location setter also pushes its value onto the row currently being captured, if
			// there is one.
			get { return _cityName; }
			set
			{
				_cityName = value;
				if (_inspectionPhotoModel != null)
				{
					_inspectionPhotoModel.CityName = value;
				}
				RaisePropertyChanged(() => CityName);

			}
		}

		/// <summary>
		/// Gets or sets the state.
		/// </summary>
		/// <value>The state.</value>
		public String State
		{
			get { return _state; }
			set
			{
				_state = value;
				if (_inspectionPhotoModel != null)
				{
					_inspectionPhotoModel.State = value;
				}
				RaisePropertyChanged(() => State);
			}
		}

		double _latitude;
		double _longitude;

		/// <summary>
		/// Gets or sets the latitude.
		/// </summary>
		/// <value>The latitude.</value>
		public double Latitude
		{
			get
			{
				return _latitude;
			}
			set
			{
				_latitude = value;
				if (_inspectionPhotoModel != null)
				{
					_inspectionPhotoModel.Latitude = value;
				}
				RaisePropertyChanged(() => Latitude);
			}
		}
		/// <summary>
		/// Gets or sets the longitude.
		/// </summary>
		/// <value>The longitude.</value>
		public double Longitude
		{
			get
			{
				return _longitude;
			}
			set
			{
				_longitude = value;
				if (_inspectionPhotoModel != null)
				{
					_inspectionPhotoModel.Longitude = value;
				}
				RaisePropertyChanged(() => Longitude);
			}
		}

		/// <summary>
		/// Gets the select item.
		/// </summary>
		/// <value>The select item.</value>
		public ICommand SelectItem
		{
			// A new command is built on every read of this property.
			get
			{
				return new MvxAsyncCommand<InspectionPhotosViewModel>(DoAllInspectionPhotosClickCommand);
			}
		}

		public async System.Threading.Tasks.Task DoAllInspectionPhotosClickCommand(InspectionPhotosViewModel item)
		{
            // Standard locations go to their hint screen; extra locations open the camera directly
            // as additional photos.
            if (item.LocationType <= MaxLengthLocations)
            {
				DoShowHintScreenCommand(item.LocationType);
			}
			else
			{
                await DoTakePictureCommand(item.LocationType, CellType.AdditionalPhoto);

			}
		}

        public void ShowAlertCaptureAll()
		{
			// Yes adds another extra location and opens the camera after a short delay; No tries
			// to finish the step through DoDNextCommand.
			SACCommonUtility.DisplayAlertWithActionAsync(this["Upload_AlertMessage_AddedAll"], this["Common_Message_Title"], this["Common_No_Title"], this["Common_Yes_Title"], async (result) =>
			{
				if (result)
				{
                    await Task.Delay(600);
                    IsNoNotePressed = false;
					DoRightButtonCommand();
				}
				else
				{
					DoDNextCommand();
				}
			});
		}

		public void DoShowHintScreenCommand(int LocationId)
		{
			// Looks for the location's first non-note row that still has no file. If it finds one,
			// the hint screen is opened with the location type as the parameter.
			var model = AllInspectionPhotosModel.Where(i => i.LocationType == LocationId
                                                  && string.IsNullOrEmpty(i.FilePath)
                                                  && i.CellType != (int)CellType.Note).FirstOrDefault();
			if (model != null)
			{

                Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter = model.LocationType;
                this.navigationSVC.Navigate<HintViewModel>();
			}
			else
            {
                // Otherwise the first standard location with a missing photo is used. The
                // recursive call then finds that location's own empty row, so it goes at most one
                // level deep.
                var moreModel = AllInspectionPhotosModel.Where(i => i.LocationType > 0 
                                                  && i.LocationType <= MaxLengthLocations
                                                  && string.IsNullOrEmpty(i.FilePath) 
                                                  && i.CellType != (int)CellType.Note).FirstOrDefault();
                if (moreModel == null)
                {
                    //all location views are loaded.
                    if (AllInspectionPhotosModel.Count > MaxLengthLocations * 2)
                    {
                        ShowAlertCaptureAll();
                    }
                    else
                    {
                        ShowAlert(this["Common_Message_Title"], this["Upload_AlertMessage_Add"]);
                    }
                    return;
                }
				DoShowHintScreenCommand(moreModel.LocationType);
			}
		}

		async Task DoTakePictureCommand(int locationType, CellType enumCellType)
		{
			try
			{
				// Stored in the shared static, which ShowNextScreen and DoShowNoteCommand advance
				// and read.
				currLocationType = locationType;
				if (AllInspectionPhotosModel.Count > 0)
				{
					var model = AllInspectionPhotosModel.Where(i => i.LocationType == locationType);
                    // The first row of the location becomes the current target for the file path
                    // and location values. A row is created only when none exists. If the
                    // collection is empty, the previous target is kept.
                    _inspectionPhotoModel = model.FirstOrDefault();
					if (_inspectionPhotoModel == null)
					{
						_inspectionPhotoModel = this.CreateInitialPhotoModel((EnumLocationTypes)locationType, enumCellType);
						AllInspectionPhotosModel.Add(_inspectionPhotoModel);
					}
				}
				await TakeAndSavePicture(locationType);
			}
			catch (Exception ex)
			{
				// On failure, the rows of an extra location are dropped unless this was a retake,
				// so an empty additional cell is not left behind.
				if (!IsRecapture)
					RemoveViewModelForNotes(locationType);
				ShowAlert(this["Common_Error_Title"], ex.Message);
			}
		}

		public async Task TakeAndSavePicture(int locationType)
		{
			// Milliseconds since DateTime's epoch make the name unique per capture. For example,
			// location 3 gives "Location3_T.Jpeg", where T is that millisecond count. This is only
			// the camera's working file and is deleted after compression.
			var ticks = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
			var fileName = "Location" + locationType + "_" + ticks + ".Jpeg";

			Mvx.IoCProvider.Resolve<LocationNavigationParameter>().LocationType = 0;
			if (CrossMedia.Current.IsCameraAvailable)
			{
                App.IsOpeningCamera = false;
				try
				{
					var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
					{
						Directory = string.Format("Images/{0}", _inspectionModel.OrderId),
						Name = fileName
					});

                    SACCommonUtility.Instance.ShowProgressBar("Indicator_Message_SavingPhoto");
					// A null file means the camera returned no photo. Extra-location rows are
					// removed unless this is a retake, and the retake flag is cleared either way.
					if (file == null)
					{
                        //no image choosen, remove that additional photo view model
                        if (!IsRecapture)
                        {
                            RemoveViewModelForNotes(locationType);
                        }
                        if (IsRecapture)
                        {
                            IsRecapture = !IsRecapture;
                        }
                        SACCommonUtility.Instance.DismisProgressBar();
                        return;
                    }
					// Before a retake is saved, the location's old file is deleted and its rows'
					// paths are cleared.
					if (IsRecapture)
					{
                        RemoveFolderAndFilePath(locationType, (int)PhotoOperation.ReCapture);
						IsRecapture = false;
					}

					IRSAdvanceCompression compressor;
					// The advanced compressor is used when one is registered; otherwise the basic
					// IRSCompress path runs.
					Mvx.IoCProvider.TryResolve<IRSAdvanceCompression>(out compressor);
					if(compressor != null)
					{
						CompressImageForMediaFileWithAdvanceCompression(file, locationType);
					}
					else
					{
						CompressImageForMediaFile(file, locationType);
					}

					await Task.Delay(100);
					SACCommonUtility.Instance.DismisProgressBar();
					// Each successful capture ends by asking about a note, and that answer leads
					// to the next screen.
					AddNoteAlert();
				}
				catch (Plugin.Media.Abstractions.MediaPermissionException ex)
				{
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

		/// <summary>
		/// Compresses the camera stream and makes a thumbnail from the compressed data. It deletes
		/// the camera's file and writes both images into App.SDCardPath/OrderId under a "DLocation"
		/// name, then stores the path on the current row. This needs _inspectionPhotoModel to be
		/// set by DoTakePictureCommand.
		/// </summary>
		public void CompressImageForMediaFile(MediaFile file, int locationType)
		{
			//Compress the taken image file
			using Stream str = file.GetStream();
            MemoryStream data = new MemoryStream();
            MemoryStream dataThumb = new MemoryStream();
			IRSCompress imageCompress;
			Mvx.IoCProvider.TryResolve<IRSCompress>(out imageCompress);

			// The numeric arguments are passed unchanged to the registered compressor.
			data = imageCompress.compressImage(str, 50);
			dataThumb = imageCompress.thumbnailImage(data, 310, 110);
			Bytes = data.ToArray();
			var filestore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
			filestore.DeleteFile(file.Path);

			// The capture date is stored as text, such as "March 05, 2024", in the current
			// culture's month names.
			this._inspectionPhotoModel.PhotoDate = DateTime.Now.ToString("MMMM dd, yyyy");
			var ticks = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
			var fileName = "DLocation" + locationType + "_" + ticks + ".Jpeg";
			string folderName = _inspectionModel.OrderId;
			string folderPath = string.Format("{0}/{1}", App.SDCardPath, folderName);
			if (!filestore.FolderExists(folderPath))
			{
				filestore.EnsureFolderExists(folderPath);
			}
			string pathDocument = Path.Combine(folderPath, fileName);
			filestore.WriteFile(pathDocument, Bytes);

			//store thumbnail
			if (dataThumb.Length > 0)
			{
				var fileNameThumb = Path.GetFileNameWithoutExtension(fileName) + "_thumbnail.Jpeg";
				var pathDocumentOfThumbnail = Path.Combine(folderPath, fileNameThumb);
				var byteArrayThumb = dataThumb.ToArray();
				filestore.WriteFile(pathDocumentOfThumbnail, byteArrayThumb);
			}
			SavePhotoPathToModel(pathDocument);

			file.Dispose();
			// Bytes holds the compressed image only for the write and is cleared afterwards.
			this.Bytes = null;
			data.Flush();
			str.Flush();
			dataThumb.Flush();
		}

		/// <summary>
		/// The registered compressor writes both files to the paths it is given. Both calls receive
		/// the same source stream, opened before GetBiggerImagePath deletes the camera file.
		/// </summary>
		public void CompressImageForMediaFileWithAdvanceCompression(MediaFile file, int locationType)
		{
			//Compress the taken image file
			Stream str = file.GetStream();
			this._inspectionPhotoModel.PhotoDate = DateTime.Now.ToString("MMMM dd, yyyy");
			IRSAdvanceCompression imageCompress;
			Mvx.IoCProvider.TryResolve<IRSAdvanceCompression>(out imageCompress);

			//bigger image path
            var pathDocument = GetBiggerImagePath(file, locationType);
			imageCompress.CompressImage(str, pathDocument, 50);
            //generate thumbnail image and path
            string pathDocumentThumb = GetThumbnailPathFromImagePath(pathDocument);
			imageCompress.ThumbnailImage(str, pathDocumentThumb, 310, 110);

			SavePhotoPathToModel(pathDocument);

            str.Dispose();
			file.Dispose();
		}

        /// <summary>
        /// Deletes the camera's working file and returns the final image path, such as
        /// "&lt;SDCardPath&gt;/&lt;OrderId&gt;/DLocation3_T.Jpeg", making sure the folder exists.
        /// </summary>
        private string GetBiggerImagePath(MediaFile file, int locationType)
        {
			var filestore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
			filestore.DeleteFile(file.Path);

			var ticks = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
			var fileName = "DLocation" + locationType + "_" + ticks + ".Jpeg";
			string folderPath = GetImageFolderPath();
			string pathDocument = Path.Combine(folderPath, fileName);
			return pathDocument;
        }

        /// <summary>
        /// Takes the file name from the image path and adds "_thumbnail", but rebuilds the folder
        /// from the order id instead of the image's own directory.
        /// </summary>
        private string GetThumbnailPathFromImagePath(string bigImagePath)
        {
			String filename = Path.GetFileName(bigImagePath);
            string folderPah = GetImageFolderPath();
			var fileName = Path.GetFileNameWithoutExtension(filename) + "_thumbnail.Jpeg";
			var pathDocument = Path.Combine(folderPah, fileName);
			return pathDocument;
		}

        /// <summary>
        /// The order's folder, App.SDCardPath/OrderId, is created when it is missing. Both
        /// compression paths and DestroyCurrentStepData use this same layout.
        /// </summary>
        private string GetImageFolderPath()
        {
			var filestore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
			string folderName = _inspectionModel.OrderId;
			string folderPath = string.Format("{0}/{1}", App.SDCardPath, folderName);
			if (!filestore.FolderExists(folderPath))
			{
				filestore.EnsureFolderExists(folderPath);
			}
            return folderPath;
        }

		IEnumerable<byte> _bytes;
		public IEnumerable<byte> Bytes
		{
			get
			{
				return _bytes;
			}

			set
			{
				_bytes = value;
			}
		}

        /// <summary>
        /// Only extra locations, above MaxLengthLocations, lose their rows, both the photo row and
        /// the note row. Standard locations are never removed, so calls for them do nothing.
        /// </summary>
        public void RemoveViewModelForNotes(int locationType)
        {
            if (locationType > MaxLengthLocations)
            {
                var model = AllInspectionPhotosModel.Where(i => i.LocationType == locationType).ToList();
                foreach (var rModel in model.ToList())
                {
                    AllInspectionPhotosModel.Remove(rModel);
                }
            }
        }

		private MvxCommand<int> _removePictureCommand;
		/// <summary>
		/// Gets the remove picture command.
		/// </summary>
		/// <value>The remove picture command.</value>
		public ICommand RemovePictureCommand
		{
			get
			{
				_removePictureCommand = _removePictureCommand ?? new MvxCommand<int>(DoRemovePictureCommand);
				return _removePictureCommand;
			}
		}
        /// <summary>
        /// Only the first row's file is deleted. After that, what happens depends on the row type:
        /// a removed additional photo drops every row of its location, while a retake of an
        /// additional photo, or any standard photo, keeps the rows and clears all their paths.
        /// </summary>
        public void RemoveFolderAndFilePath(int locationType, int operation)
        {
            var model = AllInspectionPhotosModel.Where(i => i.LocationType == locationType).ToList();
            var elementModel = model.FirstOrDefault();
            if (elementModel != null)
            {
                var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                if (fileStore.Exists(elementModel.FilePath))
                {
                    fileStore.DeleteFile(elementModel.FilePath);
                }
                elementModel.FilePath = "";
                if (elementModel.CellType == (int)CellType.AdditionalPhoto)
                {
                    if (operation == (int)PhotoOperation.Remove)
                    {
                        foreach (var rModel in model)
                        {
                            AllInspectionPhotosModel.Remove(rModel);
                        }
                        // Dropping an extra location also clears any pending navigation message.
                        RemoveNavigationMessage();
                    }
                    else
                    {
                        foreach (var rModel in model)
                        {
                            rModel.FilePath = "";
                        }
                    }
                }
                else if (elementModel.CellType == (int)CellType.Photo)
                {
                    foreach (var rModel in model)
                    {
                        rModel.FilePath = "";
                    }
                }
            }
        }

		/// <summary>
		/// Dos the remove picture command.
		/// </summary>
		public void DoRemovePictureCommand(int locationType)
		{
            RemoveFolderAndFilePath(locationType, (int)PhotoOperation.Remove);
		}

		MvxAsyncCommand<int> _reTakePictureCommand;
		/// <summary>
		/// Gets the re take picture command.
		/// </summary>
		/// <value>The re take picture command.</value>
		public MvxAsyncCommand<int> ReTakePictureCommand
		{
			get
			{
				_reTakePictureCommand = _reTakePictureCommand ?? new MvxAsyncCommand<int>(DoReTakePictureCommand);
				return _reTakePictureCommand;
			}
		}
		/// <summary>
		/// Dos the re take picture command.
		/// </summary>
		public async Task DoReTakePictureCommand(int locationType)
		{
			// The flag must be set before the camera opens, so TakeAndSavePicture deletes the old
			// file and the failure paths keep the rows. The Photo cell type matters only if the
			// location has no row yet.
			this.IsRecapture = true;
			await DoTakePictureCommand(locationType, CellType.Photo);
		}

		public void DestroyCurrentStepData()
		{
			var filestore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
            // Order status 2 deletes the whole order folder while no vehicle holds stored photo
            // rows yet, and keeps it otherwise. Other statuses delete only this screen's delivery
            // files (InspectionType 1), and pickup photos are left.
            if(_inspectionModel.OrderStatus == (int)InspectionStatus.Delivery)
            {
            	var fileDirPath = Path.Combine(App.SDCardPath, _inspectionModel.OrderId);
			    // The folder is deleted only when no vehicle has any stored photo row, which keeps
			    // files that saved rows still point to.
			    if (filestore.FolderExists(fileDirPath) && !_inspectionModel.VehicleInfo.Any(v => v.InspectionPhotos?.Count > 0))
			    {
				    filestore.DeleteFolder(fileDirPath, true);
			    }  
            }
            else
            {
                if(_allInspectionPhotosModel != null)
                {
			        foreach (var photoViewModel in _allInspectionPhotosModel)
			        {
                        // Only files of delivery rows are deleted; rows reloaded from other
                        // inspection types keep theirs.
                        if (!string.IsNullOrEmpty(photoViewModel.FilePath) && photoViewModel.InspectionType == (int)InspectionTypes.Delivery)//for upload screen
				        {
					        filestore.DeleteFile(photoViewModel.FilePath);
				        }
			        }
                }
            }
			// The inspection state goes back through the navigation parameter before the record is
			// dropped. GoBack calls this just before closing, since most members need
			// _inspectionModel afterwards.
			Mvx.IoCProvider.Resolve<INavigationParameter>().ID = _inspectionModel.InspectionState;
			_inspectionModel = null;
			if(_allInspectionPhotosModel != null){
			    _allInspectionPhotosModel = null;
			}
		}

		/// <summary>
		/// Saves the photo path to model.
		/// </summary>
		/// <param name="imagePath">Image path.</param>
		public void SavePhotoPathToModel(string imagePath)
		{
            // Stamps the current row with the saved path and the location as it is when saving.
            this._inspectionPhotoModel.FilePath = imagePath;
			this._inspectionPhotoModel.Latitude = Latitude;
			this._inspectionPhotoModel.Longitude = Longitude;
			this._inspectionPhotoModel.CityName = CityName;
			this._inspectionPhotoModel.State = State;
		}

        /// <summary>
        /// Handles a single location message. Coordinates are set first so the reverse lookup of
        /// city and state can use them, and the setters also update the current row. The
        /// subscription is then removed, so later location updates are ignored.
        /// </summary>
        public async void GetLocationDetails(SACLocationMessage locationMessage)
        {
            ShowProgressBar("Loading Location..");
            if (locationMessage != null && locationMessage.locationModel != null)
            {
                Latitude = locationMessage.locationModel.Latitude;
                Longitude = locationMessage.locationModel.Longitude;
                var cityStateTuple = await SACCommonUtility.Instance.ReturnCity(Latitude, Longitude);
                CityName = cityStateTuple.Item1;
                State = cityStateTuple.Item2;
                DissmissProgressBar();
            }
            else
            {
                DissmissProgressBar();
                locationModel.ShowError(locationMessage.ErrorString);
			}
            _messenger.Unsubscribe<SACLocationMessage>(_locationMessageToken);
        }

        public SACLocationUtility locationModel;
		private MvvmCross.Plugin.Messenger.IMvxMessenger _messenger;

		private ICommand _dNextCommand;
		/// <summary>
		/// Gets the d next command.
		/// </summary>
		/// <value>The d next command.</value>
		public ICommand DNextCommand
		{
			get
			{
				_dNextCommand = _dNextCommand ?? new MvxCommand(DoDNextCommand);
				return _dNextCommand;
			}
		}
		/// <summary>
		/// Dos the d next command.
		/// </summary>
		public void DoDNextCommand()
		{
			// Rows reach the inspection record only after validation passes. The photo list is
			// then rebuilt (pickup rows first) before the delivery rows are appended.
			UploadPhotoValidators validator = new UploadPhotoValidators();
			if (validator.Validate(_allInspectionPhotosModel))
			{
				RemoveNavigationMessage();
				ResetVehiclePhotos();
				AppendAllDeliveryInspectionPhotos(_allInspectionPhotosModel);
                Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter = _inspectionModel;
                // A pending-delivery order with exactly one vehicle goes on to the carrier screen;
                // every other case returns to the vehicle list.
                if (_inspectionModel.OrderStatus == (int)InspectionStatus.PendingDelivery)
                {
                    if (_inspectionModel.VehicleInfo != null && _inspectionModel.VehicleInfo.Count == 1)
                    {
                        this.navigationSVC.Navigate<DCarrierViewModel>();
                    }
                    else
                    {
                        this.navigationSVC.Navigate<VehicleListViewModel>();
                    }
                }
                else
                {
                    this.navigationSVC.Navigate<VehicleListViewModel>();
                }

			}
			else
			{
				ShowAlert(validator.Title, validator.ErrorMessage);
			}
		}

		/// <summary>
		/// Leaves the vehicle's photo list with only a copy of its pickup photos, ready for the
		/// delivery rows: VehicleInfo[EditItemId] in edit mode, otherwise the last vehicle.
		/// </summary>
		void ResetVehiclePhotos()
		{
			// Edit mode with an existing list clears it in place. No edit mode ("false" or null)
			// gives the last vehicle a new list, and any other value gives a new list to the
			// vehicle at EditItemId.
			if (_inspectionModel.IsEditMode == "true" && _inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos != null)
			{
				_inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos.Clear();
			}
			else if (_inspectionModel.IsEditMode == null || _inspectionModel.IsEditMode == "false")
			{
				_inspectionModel.VehicleInfo.Last().InspectionPhotos = new List<InspectionPhotosTable>();
			}
			else
			{
				_inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos = new List<InspectionPhotosTable>();
			}

			// A copy of the pickup photos is put back first, so delivery rows are appended after
			// them and not lost, and never into PickupVehiclePhoto itself.
			if (PickupVehiclePhoto != null && PickupVehiclePhoto.Count > 0)
			{
				if (_inspectionModel.IsEditMode == "true")
				{
					_inspectionModel.VehicleInfo[_inspectionModel.EditItemId].InspectionPhotos = PickupVehiclePhoto.ToList();
				}
				else
				{
					_inspectionModel.VehicleInfo.Last().InspectionPhotos = PickupVehiclePhoto.ToList();
				}
			}
		}

		private ICommand _saveAsDraftCommand;
		/// <summary>
		/// Gets the save as draft command.
		/// </summary>
		/// <value>The save as draft command.</value>
		public ICommand SaveAsDraftCommand
		{
			get
			{
				_saveAsDraftCommand = _saveAsDraftCommand ?? new MvxCommand(DoSaveAsDraftCommand);
				return _saveAsDraftCommand;
			}
		}

		/// <summary>
		/// Dos the save as draft command.
		/// </summary>
		public void DoSaveAsDraftCommand()
		{
			// The draft flag is set first so GoBack later closes without asking and without
			// deleting files. The record then goes through the same reset-and-append order as
			// DoDNextCommand before it is saved.
			_inspectionModel.SaveAsDraftStatus = (int)DraftStatus.SaveAsDraft;

			ResetVehiclePhotos();
			AppendAllDeliveryInspectionPhotos(_allInspectionPhotosModel);
			SaveAsDraftToDatabase(_inspectionModel);
		}

        /// <summary>
        /// Dos the back button command.
        /// </summary>
        protected override void DoBackButtonCommand()
        {
            GoBack();
        }
        /// <summary>
        /// Backs the action.
        /// </summary>
		public void GoBack()
		{
			// A drafted inspection closes at once and keeps its files. Otherwise the user must
			// confirm, and only Yes deletes this step's data and closes; No leaves the screen
			// open.
			if (_inspectionModel.SaveAsDraftStatus == (int)DraftStatus.SaveAsDraft)
			{
				RemoveNavigationMessage();
				this.navigationSVC.Close(this);
			}
			else
			{
				SACCommonUtility.DisplayAlertWithActionAsync(this["Upload_AlertMessage_Back"], this["Common_Alert_Title"], this["Common_No_Title"], this["Common_Yes_Title"], (result) =>
				{
					if (result)
					{
						RemoveNavigationMessage();
						DestroyCurrentStepData();
						this.navigationSVC.Close(this);
					}
				});
			}
		}
		/// <summary>
		/// Dos the right button command.
		/// </summary>
		protected override void DoRightButtonCommand()
		{
            // The new extra location takes the next number after the highest location in use, so
            // it never matches one still in the list. For example, with 13 the highest, it is 14.
            var locationType = AllInspectionPhotosModel.Max(i => i.LocationType) + 1;
            // The pair follows the same Photo-then-Note order as the standard rows. The camera
            // call is not awaited, so this method returns while the capture is still running.
            var additionalInspectionPhotosViewModel = CreateInitialPhotoModel((EnumLocationTypes)locationType, CellType.AdditionalPhoto);
            AllInspectionPhotosModel.Add(additionalInspectionPhotosViewModel);
            var noteInspectionPhotosViewModel = CreateInitialPhotoModel((EnumLocationTypes)locationType, CellType.Note);
            AllInspectionPhotosModel.Add(noteInspectionPhotosViewModel);
			DoTakePictureCommand(locationType, CellType.AdditionalPhoto);
		}

		private MvxCommand<int> _showNoteCommand;
		/// <summary>
		/// Gets the show note command.
		/// </summary>
		/// <value>The show note command.</value>
		public ICommand ShowNoteCommand
		{
			get
			{
				_showNoteCommand = _showNoteCommand ?? new MvxCommand<int>(DoShowNoteCommand);
				return _showNoteCommand;
			}
		}

		/// <summary>
		/// Dos the show note command.
		/// </summary>
		public void DoShowNoteCommand(int locationType)
		{
            // Finds the location's note row, plus an additional-photo row if there is one. Only
            // standard locations set IsNotePressed, which ShowNextScreen uses to return to the
            // same location after the note.
            var photoViewModel = AllInspectionPhotosModel.Where(i => i.LocationType == locationType && i.CellType == (int)CellType.Note).FirstOrDefault();
			var addPhotoViewModel = AllInspectionPhotosModel.Where(i => i.LocationType == locationType && i.CellType == (int)CellType.AdditionalPhoto).FirstOrDefault();
			int photoType = (int)CellType.Photo;
			IsNotePressed = true;
			if (addPhotoViewModel != null)
			{
				IsNotePressed = false;
				photoType = (int)CellType.AdditionalPhoto;
			}
			currLocationType = locationType;
			// The notes screen gets the location, the current note text, the photo type and the
			// inspection type in one dictionary.
			Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter = new Dictionary<string, object>
				{
					{"locationId",locationType},
                    {"strNote", photoViewModel.Note},
					{"aPhotoType", photoType},
                    {"aInspectionStatus", photoViewModel.InspectionType}
				};
			this.navigationSVC.Navigate<NotesViewModel>();
		}

		/// <summary>
		/// Static, so every instance of this view model shares the current location.
		/// </summary>
		public static int currLocationType = 0;
		/// <summary>
		/// Yes opens the notes screen for the row just captured. No records the refusal and moves
		/// straight on through ShowNextScreen.
		/// </summary>
		public void AddNoteAlert()
		{
            SACCommonUtility.DisplayAlertWithActionAsync(this["Upload_AlertMessage_AddNote"], this["Common_Alert_Title"], this["Common_No_Title"], this["Common_Yes_Title"], (result) =>
			 {
                 this.IsAlertShown = true;
                 if (result == true)
                 {
                     IsNoNotePressed = false;
                     DoShowNoteCommand(_inspectionPhotoModel.LocationType);
                 }
                 else
                 {
                     this.IsNoNotePressed = true;
                     ShowNextScreen();
                 }
			 });
		}
        /// <summary>
        /// Chooses what follows a capture or a note. IsNotePressed selects between two branches,
        /// and the static currLocationType is advanced with a prefix increment, so the new value is
        /// passed and also kept.
        /// </summary>
        private void ShowNextScreen()
        {
            if (!IsNotePressed)
            {
				if (_inspectionPhotoModel != null && _inspectionPhotoModel.CellType == (int)CellType.Photo)
				{
					// For a standard photo the hint screen for the next location opens. For
					// example, after location 4 it opens location 5. At the last standard location
					// the increment passes the end, and DoShowHintScreenCommand then falls back to
					// any missing standard photo or an alert.
					if (currLocationType <= MaxLengthLocations)
					{
						DoShowHintScreenCommand(++currLocationType);
					}
					else
					{
						if(!string.IsNullOrEmpty(_inspectionPhotoModel.Note))
						{
							ShowAlertCaptureAll();
						}
					}
				}
				else if (_inspectionPhotoModel != null && _inspectionPhotoModel.CellType == (int)CellType.AdditionalPhoto)
				{
					// After an extra photo, any standard location still missing its photo comes
					// first. Only when none is missing is the capture-all prompt offered, and then
					// only if a note exists or the user declined one.
					var emptyPhotoModel = AllInspectionPhotosModel.Where(i => string.IsNullOrEmpty(i.FilePath) && i.CellType == (int)CellType.Photo).FirstOrDefault();
                    if(emptyPhotoModel != null)
                    {
						DoShowHintScreenCommand(emptyPhotoModel.LocationType);
					}
					else
					{
						if (!string.IsNullOrEmpty(_inspectionPhotoModel.Note) || IsNoNotePressed)
						{
							ShowAlertCaptureAll();
						}
					}
				}
            }
            else
            {
                // After a note on a standard location, the same location is shown again if its
                // first row has a null path; otherwise the next location is shown. An empty-string
                // path counts as present here.
                IsNotePressed = false;
				if (currLocationType <= MaxLengthLocations)
				{
					var currentModel = AllInspectionPhotosModel.Where(i => i.LocationType == currLocationType).FirstOrDefault();
					if (currentModel != null && currentModel.FilePath == null)
					{
						DoShowHintScreenCommand(currLocationType);
					}
					else
					{
						DoShowHintScreenCommand(++currLocationType);
					}
				}
				else
				{
                    if (!string.IsNullOrEmpty(_inspectionPhotoModel.Note))
                    {
                        ShowAlertCaptureAll();
                    }
				}

            }
        }
    }
}
