/*
 * Provides the shared base for the app's MvvmCross view models. An indexer looks up localized
 * strings in the resource file, and bindable header state covers the title, back button and right
 * button, with overridable commands. Thin wrappers over SACCommonUtility show alerts and progress.
 * Helpers used across screens save a draft, delete an inspection together with its photo folder,
 * convert between inspection tables and view models, reset the shared navigation parameter and
 * toggle geotagging. Subclasses hook in by overriding DoBackButtonCommand, DoRightButtonCommand
 * and the refresh methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using MvvmCross.ViewModels;
using MvvmCross;
using MvvmCross.Navigation;
using Acr.UserDialogs;
using MvvmCross.Commands;
using System.Windows.Input;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using ZenveZa.ViewModels;
using Xamarin.Essentials;
using ZenveZa.Helpers;
using SQLiteNetExtensions.Extensions;
using SQLite;
using System.Resources;
using System.Collections.ObjectModel;
using SQLiteNetExtensionsAsync.Extensions;
using System.IO;
using MvvmCross.Plugin.File;

namespace ZenveZa
{
    public class SACBaseViewModel : MvxViewModel
    {
        /// <summary>
        /// ResourceManager.GetString returns null for an unknown key, and BaseScreenTitle relies on
        /// that to fall back to the raw text.
        /// </summary>
        public string this[string index]
        {
            get => Properties.Resources.ResourceManager.GetString(index);
        }
        private string _ccEmail;
        private string _baseScreenTitle;
        private string _dynamicTitleOnScreen;
        private bool _isTitleVisible;
        private ICommand _backButtonCommand;
        /// <summary>
        /// Starts true, so the back button shows unless a screen hides it.
        /// </summary>
        private bool _isBackBtnVisible = true;

        private bool _isRightBtnVisible;
        private ICommand _rightButtonCommand;
        private string _rightBtnImageName;

        /// <summary>
        /// This is resolved once per instance when the view model is constructed, so the IoC
        /// container must be set up before any view model is created.
        /// </summary>
        public IMvxNavigationService navigationSVC = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

        public SACBaseViewModel()
        {

        }

        protected async Task DisplayAlertAsync(string title, string message)
        {
            // SACCommonUtility receives the message before the title, with a fixed Ok button.
            await SACCommonUtility.Instance.DisplayAlertAsync(message, title, "Ok");
        }

        protected void ShowAlert(string title, string errorMessage)
        {
            SACCommonUtility.Instance.ShowAlert(title, errorMessage);
        }

        protected void ShowAlertWithDelegate(string title, string errorMessage, object sender)
        {
            SACCommonUtility.Instance.ShowAlert(sender, title, errorMessage, true);
        }

        protected void ShowProgressBar(string message)
        {
            SACCommonUtility.Instance.ShowProgressBar(message);
        }

        protected void DissmissProgressBar()
        {
            SACCommonUtility.Instance.DismisProgressBar();
        }

        /// <summary>
        /// Empty by default; subclasses override it to reload data when their view appears again.
        /// </summary>
        public virtual void RefereshScreenAsViewAppeared()
        {
        }

        /// <summary>
        /// Awaitable form of RefereshScreenAsViewAppeared for screens whose refresh must finish
        /// before the view redraws; by default it runs the synchronous refresh.
        /// </summary>
        public virtual Task RefereshScreenAsViewAppearedAsync()
        {
            RefereshScreenAsViewAppeared();
            return Task.CompletedTask;
        }

        public virtual void InitializeLandingData()
        {
        }

        /// <summary>
        /// The wording depends on the count. Two permissions A and B give "A, B permission(s) are
        /// required.", while a single A gives "A permission is required."
        /// </summary>
        public virtual void ShowMediaExceptionAlert(MediaPermissionException mediaException)
        {
            var message = string.Empty;
            if (mediaException.Permissions.Length > 1)
            {
                message = string.Join(", ", mediaException.Permissions) + " permission(s) are required.";
            }
            else
            {
                message = string.Join(", ", mediaException.Permissions) + " permission is required.";
            }

            ShowAlert("Permission Error", message);
        }


        public string ButtonPreviousTitle
        {
            get
            {
                return this["Common_Button_Previous"];
            }
        }

        public string ButtonNextTitle
        {
            get
            {
                return this["Common_Button_Next"];
            }
        }

        public string ButtonreviewTitle
        {
            get
            {
                return this["Review_Label_ReviewTitle"];
            }
        }

        public string ButtonLastStepTitle
        {
            get
            {
                return this["Common_Button_Last"];
            }
        }

        public string ButtonDoneTitle
        {
            get
            {
                return this["Common_Button_Done"];
            }
        }

        public string TextFieldPlaceHolderOptional
        {
            get
            {
                return this["Carrier_TextFieldPlaceHolder_Optional"];
            }
        }

        public string SimpleCameraPermissionMessage
        {
            get
            {
                return this["Landing_AlertMessage_CameraPermission"];
            }
        }

        public string SimpleGeoLocationMessage
        {
            get
            {
                return this["Landing_AlertMessage_SimpleGeoLocation"];
            }
        }

        public string GeoLocationMessage
        {
            get
            {
                return this["Landing_AlertMessage_GeoLocation"];
            }
        }

        public string LabelSaveAsDraftTitle
        {
            get
            {
                return this["ButtonSaveAsDraftTitle"];
            }
        }


        /// <summary>
        /// Reads the app-wide flag that UserChangedGeoAccess writes; this property raises no change
        /// notification of its own.
        /// </summary>
        public bool IsGeoTagging
        {
            get
            {
                return App.IsGeoTagging;
            }
        }

        /// <summary>
        /// Returns the signed-in user's address, so App.User must be set before this is bound.
        /// </summary>
        public string CcEmail
        {
            get
            {
                return App.User.EmailAddress;
            }
        }

        public string BaseScreenTitle
        {
            get
            {
                return _baseScreenTitle;
            }
            set
            {
                // The value is tried as a resource key first and shown unchanged if no string is
                // found. For example, "Review_Label_ReviewTitle" shows its localized text, while
                // an order name such as "1234" stays "1234".
                _baseScreenTitle = this[value];
                if (string.IsNullOrEmpty(_baseScreenTitle))
                {
                    _baseScreenTitle = value;
                }
                RaisePropertyChanged(() => BaseScreenTitle);
            }
        }

        public string DynamicTitleOnScreen
        {
            get
            {
                return _dynamicTitleOnScreen;
            }
            set
            {
                _dynamicTitleOnScreen = value;
                if (string.IsNullOrEmpty(_dynamicTitleOnScreen))
                {
                    _dynamicTitleOnScreen = value;
                }
                RaisePropertyChanged(() => DynamicTitleOnScreen);
            }
        }

        public bool IsTitleVisible
        {
            get
            {
                return _isTitleVisible;
            }
            set
            {
                _isTitleVisible = value;
                RaisePropertyChanged(() => IsTitleVisible);
            }
        }

        public bool IsBackBtnVisible
        {
            get
            {
                return _isBackBtnVisible;
            }
            set
            {
                _isBackBtnVisible = value;
                RaisePropertyChanged(() => IsBackBtnVisible);
            }
        }

        public ICommand BackButtonCommand
        {
            get
            {
                _backButtonCommand = _backButtonCommand ?? new MvxCommand(DoBackButtonCommand);
                return _backButtonCommand;
            }
        }

        /// <summary>
        /// Closes this view model by default; subclasses override it to add checks or other
        /// navigation.
        /// </summary>
        protected virtual void DoBackButtonCommand()
        {
            navigationSVC.Close(this);
        }

        /// <summary>
        /// Virtual so subclasses can compute visibility instead of storing it.
        /// </summary>
        public virtual bool IsRightBtnVisible
        {
            get
            {
                return _isRightBtnVisible;
            }
            set
            {
                _isRightBtnVisible = value;
                RaisePropertyChanged(() => IsRightBtnVisible);
            }
        }

        public async void SaveAsDraftToDatabase(InspectionsTable _inspectionModel)
        {
            // IsEditMode is cleared before the upsert of the inspection and its children. Only on
            // success does an alert appear, and its Ok returns to the landing screen. As async
            // void it cannot be awaited, and a failed write shows nothing.
            _inspectionModel.IsEditMode = null;
            var isSuccess = await SACTableManipulations.Instance.UpdateorInsertDataWithChildren<InspectionsTable>(_inspectionModel);
            if (isSuccess)
            {
                SACCommonUtility.DisplayAlert(this["SaveAsDraft_Message_ReportSave"], this["Common_Message_Title"], "Ok", () =>
                {
                    NavigateToMainScreen();
                });
            }
        }

        public async Task<bool> DeleteInspectionWithPhotos(InspectionsTable _inspectionModel)
        {
            // The photo folder is removed only after the database delete succeeds. On failure the
            // files and IsOrderManipulated are untouched and false is returned.
            var result = await SACTableManipulations.Instance.DeleteAllDataWithChildren<InspectionsTable>(_inspectionModel);

            if (result)
            {
                var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                // Photos are kept per order in a folder named by OrderId under App.SDCardPath,
                // which is deleted recursively.
                var directory = Path.Combine(App.SDCardPath, _inspectionModel.OrderId);
                if (fileStore.FolderExists(directory))
                {
                    fileStore.DeleteFolder(directory, true);
                }
                App.IsOrderManipulated = true;
            }
            return result;
        }

        public void NavigateToMainScreen()
        {
            // Unlike ReviewViewModel.NavigateToHome, this leaves the shared navigation parameter
            // and App.IsOrderManipulated as they are.
            navigationSVC.ChangePresentation(new RandomNavigationHint(typeof(LandingViewModel)));
        }

        public ICommand RightButtonCommand
        {
            get
            {
                // Created once on first use. Its handler is virtual, so each screen decides what
                // the right button does; the base handler does nothing.
                _rightButtonCommand = _rightButtonCommand ?? new MvxCommand(DoRightButtonCommand);
                return _rightButtonCommand;
            }
        }

        protected virtual void DoRightButtonCommand()
        {
        }

        public string RightBtnImageName
        {
            get
            {
                return _rightBtnImageName;
            }
            set
            {
                // The value is looked up as a resource key, and the resource string is what gets
                // stored and bound.
                _rightBtnImageName = this[value];
                RaisePropertyChanged(() => RightBtnImageName);
            }
        }

        public void closeMe()
        {
            // This is the same close as the default back action, but it is not virtual, so any
            // subclass back handling is bypassed.
            navigationSVC.Close(this);
        }

        /// <summary>
        /// Makes one InspectionPhotosViewModel per row, in the given order. A null Note becomes an
        /// empty string so bindings never see null text.
        /// </summary>
        public TrulyObservableCollection<InspectionPhotosViewModel> ConvertInspectionTableToInspectionPhotosViewModel(List<InspectionPhotosTable> InspectionPhotos)
        {
            var newList = new TrulyObservableCollection<InspectionPhotosViewModel>();
            foreach (var photos in InspectionPhotos)
            {
                var viewmodel = new InspectionPhotosViewModel();
                viewmodel.CellType = photos.CellType;
                viewmodel.CityName = photos.CityName;
                viewmodel.FilePath = photos.FilePath;
                viewmodel.InspectionType = photos.InspectionType;
                viewmodel.Latitude = photos.Latitude;
                viewmodel.LocationName = photos.LocationName;
                viewmodel.LocationType = photos.LocationType;
                viewmodel.Longitude = photos.Longitude;
                if (photos.Note == null)
                {
                    viewmodel.Note = "";
                }
                else
                {
                    viewmodel.Note = photos.Note;
                }
                viewmodel.PhotoDate = photos.PhotoDate;
                viewmodel.State = photos.State;
                newList.Add(viewmodel);
            }
            return newList;
        }

        /// <summary>
        /// Only the carrier, vehicles, ids, state and full name are set. OrderStatus, PDFPath and
        /// SaveAsDraftStatus keep the InspectionsTable defaults.
        /// </summary>
        public InspectionsTable ConvertInspViewModelToInspTable(InspectionViewModel vm)
        {
            var inspTable = new InspectionsTable();

            inspTable.CarrierInfo = vm.CarrierInfo;
            inspTable.VehicleInfo = vm.VehicleInfo;

            inspTable.InspectionId = vm.InspectionId;
            inspTable.OrderId = vm.OrderId;
            inspTable.InspectionState = vm.InspectionState;
            inspTable.FullOrderName = vm.FullOrderName;

            return inspTable;
        }

        public TrulyObservableCollection<InspectionViewModel> ConvertInspectionTableModelToViewModel(ObservableCollection<InspectionsTable> _aAllInspectionModel, OrderListViewModel parent, bool isLandingScreen)
        {
            var newList = new TrulyObservableCollection<InspectionViewModel>();
            foreach (var data in _aAllInspectionModel)
            {
                // Each row gets a new InspectionViewModel that points back at the given
                // OrderListViewModel parent.
                var viewmodel = new InspectionViewModel(parent);
                viewmodel.InspectionId = data.InspectionId;
                viewmodel.InspectionState = data.InspectionState;
                viewmodel.OrderId = data.OrderId;
                viewmodel.OrderStatus = data.OrderStatus;
                viewmodel.PDFPath = data.PDFPath;
                viewmodel.SaveAsDraftStatus = data.SaveAsDraftStatus;
                viewmodel.CarrierInfo = data.CarrierInfo;
                viewmodel.VehicleInfo = data.VehicleInfo;
                // Flattens the photos of all vehicles into one list, so two vehicles with 3 and 4
                // photos give 7.
                viewmodel.InspectionPhotos = data.VehicleInfo.SelectMany(s => s.InspectionPhotos).ToList();
                viewmodel.IsLandingScreen = isLandingScreen;
                // The landing screen shows the bare order id, while other lists show the stored
                // full name.
                viewmodel.FullOrderName = isLandingScreen ? data.OrderId : data.FullOrderName;
                newList.Add(viewmodel);
            }
            return newList;
        }

        public void RemoveNavigationMessage()
        {
            var navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            navigationParameter.MessageString = "";
            // Parameter becomes an empty string rather than null, and ReviewViewModel's
            // constructor treats that as no dictionary.
            navigationParameter.Parameter = "";
            navigationParameter.ID = null;
        }

        public void UserChangedGeoAccess(bool geoTagging)
        {
            // App.UpdateUserGeoTag runs synchronously between showing and dismissing the progress
            // indicator.
            ShowProgressBar("Common_Progress_Message");
            App.IsGeoTagging = geoTagging;
            App.UpdateUserGeoTag();
            DissmissProgressBar();
        }

    }
}
