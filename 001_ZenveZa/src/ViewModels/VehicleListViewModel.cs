/*
 * View model for the vehicle list of one inspection, which it takes from the shared
 * INavigationParameter when it is built. It mirrors each VehicleInfoTable into a
 * VehicleDetailViewModel and sets button visibility and text from the order status. Row taps, the
 * right button and the last-step command all pass the same InspectionsTable on through
 * INavigationParameter. Pickup and Delivery orders lead to VehicleInfoViewModel and
 * ReviewViewModel, other statuses to DUploadPhotoViewModel and DCarrierViewModel. Moving on needs
 * at least one stored photo for every vehicle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
namespace ZenveZa.ViewModels
{
    public class VehicleListViewModel : SACBaseViewModel
    {
        InspectionsTable _inspectionModel;
        /// <summary>
        /// Set in the constructor and cleared on the first ViewAppeared, so the one-vehicle alert
        /// is shown at most once per instance.
        /// </summary>
        private bool IsFromPreviousScreen;
        private Helpers.TrulyObservableCollection<VehicleDetailViewModel> _allVehicles;
        bool _isPreviousButtonVisible;
        string _nextButtonText;
        #region Constructor
        public VehicleListViewModel()
        {
            var navigationPara = MvvmCross.Mvx.IoCProvider.Resolve<INavigationParameter>();
            // AddCommonUI below reads _inspectionModel, so the parameter must hold an
            // InspectionsTable before this view model is created.
            if (navigationPara.Parameter != null
                && navigationPara.Parameter is InspectionsTable)
            {
                _inspectionModel = navigationPara.Parameter as InspectionsTable;
                // Assigning through the property writes the same value back and raises the change
                // notification for OrderStatus.
                OrderStatus = _inspectionModel.OrderStatus;

                GetAllVehicles();
            }
            IsFromPreviousScreen = true;

            AddCommonUI();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (IsFromPreviousScreen)
            {
                // IsRightBtnVisible is true only for Pickup and Delivery orders, so the alert
                // appears only there, and only when exactly one vehicle exists.
                if (IsRightBtnVisible)
                {
                    if (_inspectionModel.VehicleInfo != null && _inspectionModel.VehicleInfo.Count == 1)
                    {
                        SACCommonUtility.DisplayAlert(this["AddMoreVehicle_Alert"], this["Common_Message_Title"], "Ok", () =>
                        {
                        });
                    }
                }
                IsFromPreviousScreen = false;

            }
        }

        void AddCommonUI()
        {

            // TextScreenTitle's string is assigned as is, not looked up through the indexer.
            BaseScreenTitle = TextScreenTitle;
            // Pickup and Delivery get the same settings. The backing fields are written directly,
            // so only IsRightBtnVisible raises a change notification here.
            if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
            {
                IsRightBtnVisible = true;
                _isPreviousButtonVisible = true;
                _nextButtonText = ButtonreviewTitle;
            }
            else if (_inspectionModel.OrderStatus == (int)InspectionStatus.Delivery)
            {
                IsRightBtnVisible = true;
                _isPreviousButtonVisible = true;
                _nextButtonText = ButtonreviewTitle;
            }
            else
            {
                IsRightBtnVisible = false;
                _isPreviousButtonVisible = false;
                _nextButtonText = ButtonNextTitle;
            }
            IsBackBtnVisible = true;
            RaisePropertyChanged(() => IsRightBtnVisible);
        }

        /// <summary>
        /// Refills the existing collection rather than replacing it, so views bound to
        /// AllVehiclesList keep the same instance. VehicleInfo must not be null, since the
        /// conversion loop enumerates it.
        /// </summary>
        void GetAllVehicles()
        {
            // load all vehicles
            var inspectionList = _inspectionModel.VehicleInfo;
            if (AllVehiclesList != null)
            {
                AllVehiclesList.Clear();
            }
            var vehicesData = ConvertInspectionTableModelToViewModel(inspectionList, this, false);
            foreach (var item in vehicesData)
            {
                AllVehiclesList.Add(item);
            }
        }
        private Helpers.TrulyObservableCollection<VehicleDetailViewModel> ConvertInspectionTableModelToViewModel(List<VehicleInfoTable> _aAllInspectionModel,
           VehicleListViewModel parent, bool isLandingScreen)
        {

            // data into GUI ViewModel
            Helpers.TrulyObservableCollection<VehicleDetailViewModel> avVehicle = new Helpers.TrulyObservableCollection<VehicleDetailViewModel>();

            foreach (var inspection in _aAllInspectionModel)
            {

                // Each row gets the parent view model. FullVehicleName joins Make and Model with a
                // space: "Ford" and "Transit" give "Ford Transit", and a null Make gives "
                // Transit".
                VehicleDetailViewModel singleVehicle = new VehicleDetailViewModel(parent)
                {
                    InspectionId = inspection.InspectionId,
                    Make = inspection.Make,
                    Model = inspection.Model,
                    InspectionPhotos = inspection.InspectionPhotos,
                    FullVehicleName = inspection.Make + " " + inspection.Model,

                };

                avVehicle.Add(singleVehicle);
            }
            return avVehicle;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Created on first read, so callers never see null unless the setter is given null.
        /// </summary>
        public Helpers.TrulyObservableCollection<VehicleDetailViewModel> AllVehiclesList
        {
            get
            {
                return _allVehicles ?? (_allVehicles = new Helpers.TrulyObservableCollection<VehicleDetailViewModel>());
            }

            set
            {
                _allVehicles = value;
                RaisePropertyChanged(() => AllVehiclesList);
            }
        }

        /// <summary>
        /// Reads and writes go straight to the inspection record; no separate copy is kept.
        /// </summary>
        public int OrderStatus
        {
            get
            {
                return _inspectionModel.OrderStatus;
            }
            set
            {
                _inspectionModel.OrderStatus = value;

                RaisePropertyChanged(() => OrderStatus);
            }
        }


        public bool IsPreviousButtonVisible
        {
            get
            {
                return _isPreviousButtonVisible;
            }
            set
            {

                _isPreviousButtonVisible = value;
                RaisePropertyChanged(() => IsPreviousButtonVisible);

            }
        }

        public string NexButtonText
        {
            get
            {
                return _nextButtonText;
            }
            set
            {

                _nextButtonText = value;
                RaisePropertyChanged(() => NexButtonText);

            }
        }

        /// <summary>
        /// Returns a resource key, not localized text.
        /// </summary>
        public static string TextScreenTitle
        {
            get
            {
                return "Vahicle_Label_VehicleList";
            }
        }
        /// <summary>
        /// Localized through the indexer; NextButtonTitle below returns the same key's text.
        /// </summary>
        public string LabelInspectionTitle
        {
            get
            {
                return this["VehicleList_Label_SubTitle"];
            }
        }
        public string NextButtonTitle
        {
            get
            {
                return this["VehicleList_Label_SubTitle"];
            }
        }
        #endregion

        #region RightButtonCommand
        /// <summary>
        /// Passes the inspection on with IsEditMode as the string "false", which tells
        /// VehicleInfoViewModel that no existing item is being edited.
        /// </summary>
        protected override void DoRightButtonCommand()
        {
            var navigationPara = MvvmCross.Mvx.IoCProvider.Resolve<INavigationParameter>();
            _inspectionModel.IsEditMode = "false";
            navigationPara.Parameter = _inspectionModel;
            navigationSVC.Navigate<VehicleInfoViewModel>();
        }
        #endregion



        #region RowSelectedCommand

        ICommand _rowSelectedCommand;
        public ICommand RowSelectedCommand
        {
            get
            {
                // Built once on first access; the binding supplies the selected item's id as the
                // int argument.
                _rowSelectedCommand = _rowSelectedCommand ?? new MvxCommand<int>(DoRowSelectedCommand);
                return _rowSelectedCommand;
            }
        }

        /// <summary>
        /// Both branches store the tapped id in EditItemId and hand over the same record; only the
        /// target screen depends on the order status.
        /// </summary>
        private void DoRowSelectedCommand(int selectedItemId)
        {
            _inspectionModel.IsEditMode = "true";
            if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup || _inspectionModel.OrderStatus == (int)InspectionStatus.Delivery)
            {
                _inspectionModel.EditItemId = selectedItemId;
                var navigation = MvvmCross.Mvx.IoCProvider.Resolve<INavigationParameter>();
                navigation.Parameter = _inspectionModel;
                navigationSVC.Navigate<VehicleInfoViewModel>();

            }
            else
            {
                _inspectionModel.EditItemId = selectedItemId;
                var navigation = MvvmCross.Mvx.IoCProvider.Resolve<INavigationParameter>();
                navigation.Parameter = _inspectionModel;
                navigationSVC.Navigate<DUploadPhotoViewModel>();
            }
        }
        #endregion

        #region SaveAsDraftCommand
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
        /// Marks the record as a draft before handing it to SaveAsDraftToDatabase, so the stored
        /// row carries that status.
        /// </summary>
        public void DoSaveAsDraftCommand()
        {
            _inspectionModel.SaveAsDraftStatus = (int)DraftStatus.SaveAsDraft;
            SaveAsDraftToDatabase(_inspectionModel);
        }
        #endregion
        #region NextCommand

        ICommand _lastStepCommand;
        public ICommand LastStepCommand
        {
            get
            {
                _lastStepCommand = _lastStepCommand ?? new MvxCommand(DoLastStepCommand);
                return _lastStepCommand;
            }
        }

        public void DoLastStepCommand()
        {
            GoToReviewScreen();
        }


        /// <summary>
        /// The navigation parameter ends up as a dictionary holding the inspection and showFooter =
        /// true, and that is what ReviewViewModel receives. The carrier branch puts the bare record
        /// back before navigating. When validation fails, the dictionary is left in place.
        /// </summary>
        public void GoToReviewScreen()
        {
            var navigation = MvvmCross.Mvx.IoCProvider.Resolve<INavigationParameter>();
            navigation.Parameter = _inspectionModel;
            var navigationPara = new Dictionary<string, object>
                                    {
                                        { "inspection", _inspectionModel },
                                        { "showFooter",true }
                                    };
            navigation.Parameter = navigationPara;


            if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup || _inspectionModel.OrderStatus == (int)InspectionStatus.Delivery)
            {


                // Counts vehicles that have at least one Photo or AdditionalPhoto cell with a file
                // path, of either Pickup or Delivery type. With 3 vehicles and 2 counted, 2 != 3
                // shows the alert. With no vehicles, 0 == 0 lets navigation go ahead.
                var vehicleInfoCount = 0;
                for (var i = 0; i < _inspectionModel.VehicleInfo.Count; i++)
                {
                    var deliveryInspectionPhotos = _inspectionModel.VehicleInfo[i].InspectionPhotos.Where(inspectionPhtoModel => inspectionPhtoModel.InspectionType == (int)InspectionTypes.Delivery).Where(inspectionPhtoModel => inspectionPhtoModel.CellType == (int)CellType.Photo || inspectionPhtoModel.CellType == (int)CellType.AdditionalPhoto).Where(inspectionPhtoModel => inspectionPhtoModel.FilePath != null);
                    var pickupInspectionPhotos = _inspectionModel.VehicleInfo[i].InspectionPhotos.Where(inspectionPhtoModel => inspectionPhtoModel.InspectionType == (int)InspectionTypes.Pickup).Where(inspectionPhtoModel => inspectionPhtoModel.CellType == (int)CellType.Photo || inspectionPhtoModel.CellType == (int)CellType.AdditionalPhoto).Where(inspectionPhtoModel => inspectionPhtoModel.FilePath != null);

                    if (deliveryInspectionPhotos.Count() > 0 || pickupInspectionPhotos.Count() > 0)
                    {
                        vehicleInfoCount++;
                    }
                }
                if (vehicleInfoCount == _inspectionModel.VehicleInfo.Count)
                {
                    navigationSVC.Navigate<ReviewViewModel>();
                }
                else
                {
                    SACCommonUtility.DisplayAlert(this["FillAllVehicleDetail"], this["Common_Message_Title"], "Ok", () =>
                    {
                    });
                }
            }
            else
            {
                // Outside Pickup and Delivery orders, only Delivery-type photos count toward a
                // vehicle being complete.
                var vehicleInfoCount = 0;
                for (var i = 0; i < _inspectionModel.VehicleInfo.Count; i++)
                {
                    var photoWithFilePath = _inspectionModel.VehicleInfo[i].InspectionPhotos.Where(inspectionPhtoModel => inspectionPhtoModel.InspectionType == (int)InspectionTypes.Delivery).Where(inspectionPhtoModel => inspectionPhtoModel.CellType == (int)CellType.Photo || inspectionPhtoModel.CellType == (int)CellType.AdditionalPhoto)
                        .Where(inspectionPhtoModel => inspectionPhtoModel.FilePath != null).Count();
                    if (photoWithFilePath > 0)
                    {
                        vehicleInfoCount++;
                    }
                }
                if (vehicleInfoCount == _inspectionModel.VehicleInfo.Count)
                {
                    navigation.Parameter = _inspectionModel;
                    navigationSVC.Navigate<DCarrierViewModel>();
                }
                else
                {
                    SACCommonUtility.DisplayAlert(this["FillAllVehicleDetail"], this["Common_Message_Title"], "Ok", () =>
                    {
                    });
                }
            }
        }
        #endregion


        #region PreviousCommand

        ICommand _previousCommand;
        public ICommand PreviousCommand
        {
            get
            {
                _previousCommand = _previousCommand ?? new MvxCommand(DoPreviousCommand);
                return _previousCommand;
            }
        }

        /// <summary>
        /// The Previous button behaves exactly like the back button.
        /// </summary>
        public void DoPreviousCommand()
        {
            DoBackButtonCommand();
        }
        #endregion
        #region BackButtonCommand
        protected override void DoBackButtonCommand()
        {
            base.DoBackButtonCommand();
        }
        #endregion
    }
}
