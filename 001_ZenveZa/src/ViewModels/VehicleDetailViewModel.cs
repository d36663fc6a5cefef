/*
 * Holds the display state of one vehicle in an inspection flow: IDs, name and photos kept in a
 * VehicleInfoTable, pickup and delivery photo lists, dates, make, model and the signed-in user's
 * name and email. Each constructor sets one of two parents, a VehicleListViewModel or a
 * ReviewViewModel, and leaves the other null. Assigning InspectionPhotos recomputes
 * IsPhotoSelectionCompleted from photo counts and the list parent's order status. Most setters
 * notify through the inherited RaisePropertyChanged, while PickupDate also raises this class's own
 * PropertyChanged event.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenveZa.ViewModels
{
    public class VehicleDetailViewModel : ReviewItemsViewModel
    {
        /// <summary>
        /// Set only by the list constructor and null otherwise, so a view model built from a
        /// ReviewViewModel never marks its photo selection complete.
        /// </summary>
        VehicleListViewModel _parent;
        /// <summary>
        /// Set only by the review constructor; the DeliveryDate setter reads through it, so that
        /// setter needs this constructor.
        /// </summary>
        public ReviewViewModel _reviewViewModel;
        /// <summary>
        /// Created in both constructors, so the getters that read through it always have a table.
        /// </summary>
        VehicleInfoTable _vehicleInfoTable;
        List<InspectionPhotosTable> _pickupList;
        List<InspectionPhotosTable> _deliveryList;
        string _pickupDate;
        string _deliveryDate;
        string _make;
        string _model;
        string _orderId;
        bool _isPhotoSelectionCompleted;

        /// <summary>
        /// Raised only by RaisePropertyChangedEvent, which PickupDate alone calls.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public VehicleDetailViewModel(VehicleListViewModel _aParent)
        {
            _vehicleInfoTable = new VehicleInfoTable();
            _parent = _aParent;
        }

        public VehicleDetailViewModel(ReviewViewModel _bParent)
        {
            _vehicleInfoTable = new VehicleInfoTable();
            _reviewViewModel = _bParent;
        }

        public void VehiclePhotoList()
        {

        }
        public List<InspectionPhotosTable> PickupList
        {
            get
            {
                return _pickupList;
            }
            set
            {
                _pickupList = value;
                RaisePropertyChanged(() => PickupList);
            }
        }
        public List<InspectionPhotosTable> DeliveryList
        {
            get
            {
                return _deliveryList;
            }
            set
            {
                _deliveryList = value;
                RaisePropertyChanged(() => DeliveryList);
            }
        }

        public string FullVehicleName
        {
            get
            {
                return _vehicleInfoTable.FullVehicleName;
            }
            set
            {
                _vehicleInfoTable.FullVehicleName = value;
                RaisePropertyChanged(() => FullVehicleName);
            }
        }
        public string PickupDate
        {
            get
            {
                return _pickupDate;
            }
            set
            {
                _pickupDate = value;
                RaisePropertyChanged(() => PickupDate);
                // Raised as well as the inherited notification, so listeners on this class's own
                // event see PickupDate changes.
                RaisePropertyChangedEvent("PickupDate");
            }
        }

        public string DeliveryDate
        {
            get
            {
                return _deliveryDate;

            }
            set
            {
                // The assigned value is discarded: the date comes from the review parent's carrier
                // info, EDelivaryDate while the order status is Pickup and DelivaryDate otherwise.
                // No change notification is raised.
                if (_reviewViewModel.InspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
                {
                    _deliveryDate = _reviewViewModel.InspectionModel.CarrierInfo.EDelivaryDate;
                }
                else
                {
                    _deliveryDate = _reviewViewModel.InspectionModel.CarrierInfo.DelivaryDate;
                }
            }

        }

        public string Make
        {
            get
            {
                return _make;
            }
            set
            {
                _make = value;
                RaisePropertyChanged(() => Make);
            }
        }
        public string Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                RaisePropertyChanged(() => Model);
            }
        }

        public string LabelUserFullNameTitle
        {
            get
            {
                // A null name part becomes empty text in string.Format, which leaves a stray
                // leading or trailing space.
                return string.Format("{0} {1}", ZenveZa.App.User.FirstName, ZenveZa.App.User.LastName);
            }
        }

        public string UserEmailAddress
        {
            get
            {
                return ZenveZa.App.User.EmailAddress;
            }
        }

        public List<InspectionPhotosTable> InspectionPhotos
        {
            get { return _vehicleInfoTable.InspectionPhotos; }
            set
            {
                _vehicleInfoTable.InspectionPhotos = value;
                // Counts only pickup-stage exterior or interior photos that have a file path.
                // Other cell types and slots without a file are ignored. The query runs lazily at
                // the Count() calls below, against the list just stored; a null list is not queried.
                var pickupPhotos = _vehicleInfoTable.InspectionPhotos?.Where(inspectionPhtoModel =>
                {
                    if (inspectionPhtoModel.InspectionType == (int)InspectionTypes.Pickup)
                    {
                        if (inspectionPhtoModel.CellType == (int)CellType.Photo || inspectionPhtoModel.CellType == (int)CellType.AdditionalPhoto)
                        {
                            return inspectionPhtoModel.FilePath != null;
                        }
                    }
                    return false;
                });

                var deliveryPhotos = _vehicleInfoTable.InspectionPhotos?.Where(inspectionPhtoModel =>
                {
                    if (inspectionPhtoModel.InspectionType == (int)InspectionTypes.Delivery)
                    {
                        if (inspectionPhtoModel.CellType == (int)CellType.Photo || inspectionPhtoModel.CellType == (int)CellType.AdditionalPhoto)
                        {
                            return inspectionPhtoModel.FilePath != null;
                        }
                    }
                    return false;
                });

                // Cleared before the checks so that clearing the list, a photo shortfall or a
                // missing parent turns the flag off. The flag's setter notifies on every
                // assignment, even when the value stays the same.
                IsPhotoSelectionCompleted = false;

                // The value != null test short-circuits before Count(), because with a null list
                // the ?. leaves the query null. A count of 12 or more qualifies: for example, 12
                // pickup photos with file paths under Pickup status sets true, while 11 falls
                // through to the delivery check.
                if (value != null && pickupPhotos.Count() >= 12 && _parent != null && _parent.OrderStatus == (int)InspectionStatus.Pickup)
                {
                    IsPhotoSelectionCompleted = true;
                }
                else if (value != null && deliveryPhotos.Count() >= 12 && _parent != null && (_parent.OrderStatus == (int)InspectionStatus.Delivery || _parent.OrderStatus == (int)InspectionStatus.PendingDelivery))
                {
                    // Reached only when the pickup branch fails; Delivery and PendingDelivery
                    // statuses need 12 or more delivery photos with file paths.
                    IsPhotoSelectionCompleted = true;
                }
                // Raised after the flag is updated, so listeners of InspectionPhotos already see
                // the new completion state.
                RaisePropertyChanged(() => InspectionPhotos);
            }
        }

        public int VehicleId
        {
            get
            {
                return _vehicleInfoTable.VehicleId;
            }
            set
            {
                _vehicleInfoTable.VehicleId = value;
                RaisePropertyChanged(() => VehicleId);
            }
        }
        public int InspectionId
        {
            get
            {
                return _vehicleInfoTable.InspectionId;
            }
            set
            {
                _vehicleInfoTable.InspectionId = value;
                RaisePropertyChanged(() => InspectionId);
            }
        }
        public string OrderId
        {
            get
            {
                return _orderId;
            }
            set
            {
                _orderId = value;
                RaisePropertyChanged(() => OrderId);
            }
        }

        /// <summary>
        /// Checks for subscribers first, because invoking an event that has none throws.
        /// </summary>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var eventInProject = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, eventInProject);
            }
        }


        /// <summary>
        /// The InspectionPhotos setter recomputes this flag, but its public setter also lets other
        /// code override it until the next photo assignment.
        /// </summary>
        public bool IsPhotoSelectionCompleted
        {
            get
            {
                return _isPhotoSelectionCompleted;
            }
            set
            {
                _isPhotoSelectionCompleted = value;
                RaisePropertyChanged(() => IsPhotoSelectionCompleted);
            }
        }
    }
}
