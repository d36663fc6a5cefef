using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using ZenveZa.ViewModels;

namespace ZenveZa
{
    /// <summary>
    /// Vehicle details of an inspection (screen VehicalInfoView): make, model, the pickup date and
    /// the delivery date, estimated for a pickup (status 0). The inspection comes as the navigation
    /// parameter; VehicleInfo[EditItemId] is edited when IsEditMode is "true", else a new vehicle.
    /// </summary>
    public class VehicleInfoViewModel : ReviewItemsViewModel
    {
        InspectionsTable _inspectionModel;
        CarrierInfoTable _carrierInfoModel;
        VehicleInfoTable _vehicleInfoModel;

        public VehicleInfoViewModel()
        {
            var navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            _inspectionModel = navigationParameter.Parameter as InspectionsTable;

            // The carrier is shared by all vehicles of the order, so its dates are shown again for
            // every vehicle after the first.
            _carrierInfoModel = _inspectionModel.CarrierInfo ?? new CarrierInfoTable();
            IsAlertShown = _inspectionModel.CarrierInfo != null;
            if (_inspectionModel.IsEditMode == "true" && _inspectionModel.VehicleInfo != null && _inspectionModel.EditItemId < _inspectionModel.VehicleInfo.Count)
            {
                _vehicleInfoModel = _inspectionModel.VehicleInfo[_inspectionModel.EditItemId];
            }
            else
            {
                _vehicleInfoModel = new VehicleInfoTable();
            }
            DateValue = OrderStatus == (int)InspectionStatus.Pickup ? _carrierInfoModel.EDelivaryDate : _carrierInfoModel.DelivaryDate;
            AddCommonUI();
        }

        public void AddCommonUI()
        {
            BaseScreenTitle = TextScreenTitle;
            IsRightBtnVisible = false;
            IsBackBtnVisible = true;
        }

        public string TextScreenTitle => _inspectionModel.InspectionState == (int)InspectionTypes.Pickup ? "Landing_Label_PickupTitle" : "Landing_Label_DeliveryTitle";

        public int OrderStatus
        {
            get { return _inspectionModel.OrderStatus; }
            set
            {
                _inspectionModel.OrderStatus = value;
                RaisePropertyChanged(() => OrderStatus);
            }
        }

        public string Make
        {
            get { return _vehicleInfoModel.Make; }
            set
            {
                _vehicleInfoModel.Make = value;
                RaisePropertyChanged(() => Make);
            }
        }

        public string Model
        {
            get { return _vehicleInfoModel.Model; }
            set
            {
                _vehicleInfoModel.Model = value;
                RaisePropertyChanged(() => Model);
            }
        }

        public string PickUpDate
        {
            get { return _carrierInfoModel.PickUpDate; }
            set
            {
                _carrierInfoModel.PickUpDate = value;
                RaisePropertyChanged(() => PickUpDate);
            }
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
        /// The picked delivery date goes into the carrier before the check, which compares it with
        /// the pickup date. On success the vehicle joins the inspection once and the photos open:
        /// delivery photos for a delivery-only order (status 2), pickup photos otherwise.
        /// </summary>
        public void DoNextCommand()
        {
            if (OrderStatus == (int)InspectionStatus.Pickup)
            {
                _carrierInfoModel.EDelivaryDate = DateValue;
            }
            else
            {
                _carrierInfoModel.DelivaryDate = DateValue;
            }
            var validator = new VehicleInfoValidator(DateValue);
            if (!validator.Validate(_inspectionModel, _carrierInfoModel, _vehicleInfoModel, OrderStatus))
            {
                ShowAlert(validator.Title, validator.ErrorMessage);
                return;
            }

            _vehicleInfoModel.FullVehicleName = Make + " " + Model;
            _inspectionModel.CarrierInfo = _carrierInfoModel;
            if (_inspectionModel.VehicleInfo == null)
            {
                _inspectionModel.VehicleInfo = new List<VehicleInfoTable>();
            }
            if (!_inspectionModel.VehicleInfo.Contains(_vehicleInfoModel))
            {
                _inspectionModel.VehicleInfo.Add(_vehicleInfoModel);
            }

            Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter = _inspectionModel;
            if (OrderStatus == (int)InspectionStatus.Delivery)
            {
                navigationSVC.Navigate<DUploadPhotoViewModel>();
            }
            else
            {
                navigationSVC.Navigate<UploadPhotoViewModel>();
            }
        }
    }
}
