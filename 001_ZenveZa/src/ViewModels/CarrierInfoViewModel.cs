/*
 * Edits the carrier details of one inspection: it takes the inspection from the shared navigation
 * parameter, works on its carrier record or a new one, and exposes that record's fields as bound
 * properties. The date the user picks lives in DateValue and is written into EDelivaryDate while
 * the order is in pickup status, otherwise into DelivaryDate. Moving forward validates and then
 * hands the inspection to the review screen through the same shared parameter; going back stores
 * the date into the record first.
 */
namespace ZenveZa.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.ViewModels;
    using ZenveZa;
    using ZenveZa.ViewModels;

    /// <summary>
    /// Carrier info view model.
    /// </summary>
    public class CarrierInfoViewModel : ReviewItemsViewModel
    {
        /// <summary>
        /// Read from the navigation parameter; the constructor and every property dereference it,
        /// so the parameter must be an InspectionsTable when this view model is built.
        /// </summary>
        InspectionsTable _inspectionModel;
        /// <summary>
        /// The carrier record being edited; it is attached back to the inspection on both forward
        /// and back navigation.
        /// </summary>
        CarrierInfoTable _carrierInfoModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZenveZa.ViewModels.CarrierInfoViewModel"/> class.
        /// </summary>
        public CarrierInfoViewModel()
        {

            var navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            if (navigationParameter.Parameter != null && navigationParameter.Parameter is InspectionsTable)
            {
                _inspectionModel = navigationParameter.Parameter as InspectionsTable;
            }

            // An existing record means the screen is reopened: DateValue is restored from the
            // field that matches the order status and IsAlertShown is set true; a new record sets
            // it false.
            if (_inspectionModel.CarrierInfo != null)
            {
                _carrierInfoModel = _inspectionModel.CarrierInfo;
                IsAlertShown = true;

                if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
                {
                    DateValue = _carrierInfoModel.EDelivaryDate;
                }
                else
                {
                    // The delivery date is copied only when present, so a null leaves DateValue
                    // untouched.
                    if (_carrierInfoModel.DelivaryDate != null) {
                        DateValue = _carrierInfoModel.DelivaryDate;
                    }
                }
            }
            else
            {
                _carrierInfoModel = new CarrierInfoTable();
                IsAlertShown = false;
            }
            // Runs after the models are set, since the title reads the inspection.
            AddCommonUI();
        }

        /// <summary>
        /// Adds the common user interface.
        /// </summary>
        public void AddCommonUI()
        {
            // The title is a resource key chosen from InspectionState, not from OrderStatus.
            BaseScreenTitle = TextScreenTitle;

			IsRightBtnVisible = false;
			IsBackBtnVisible = true;
		}
		/// <summary>
		/// Sets the date values.
		/// </summary>
		/// <param name="dateSelected">Date selected.</param>
        public void SetDateValues(string dateSelected)
        {
            // Same status test as the constructor, so a date restored from EDelivaryDate goes back
            // into EDelivaryDate; a Pickup order only ever updates that field here.
            if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
            {
                _carrierInfoModel.EDelivaryDate = dateSelected;
            }
            else
            {
                _carrierInfoModel.DelivaryDate = dateSelected;
            }
        }

        /// <summary>
        /// Gets or sets the name of the driver.
        /// </summary>
        /// <value>The name of the driver.</value>
        public string DriverName
        {
            get
            {
                return _carrierInfoModel.DriverName;
            }
            set
            {
                _carrierInfoModel.DriverName = value;
                RaisePropertyChanged(() => DriverName);
            }
        }

        /// <summary>
        /// Gets or sets the name of the carrier.
        /// </summary>
        /// <value>The name of the carrier.</value>
        public string CarrierName
        {
            get
            {
                return _carrierInfoModel.CarrierName;
            }
            set
            {
                _carrierInfoModel.CarrierName = value;
                RaisePropertyChanged(() => CarrierName);
            }
        }

        /// <summary>
        /// Gets or sets the order status.
        /// </summary>
        /// <value>The order status.</value>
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

		
        /// <summary>
        /// Gets or sets the driver contact number.
        /// </summary>
        /// <value>The driver contact number.</value>
        public string DriverContactNumber
        {
            get
            {
                return _carrierInfoModel.DriverContactNumber;
            }
            set
            {
                _carrierInfoModel.DriverContactNumber = value;
                RaisePropertyChanged(() => DriverContactNumber);
            }
        }

        /// <summary>
        /// Gets or sets the pick up date.
        /// </summary>
        /// <value>The pick up date.</value>
        public string PickUpDate
        {
            get
            {
                return _carrierInfoModel.PickUpDate;
            }
            set
            {
                _carrierInfoModel.PickUpDate = value;

                // The value is stored before parsing, and parsing runs on every assignment, so it
                // must be a string DateTime.Parse accepts. A pickup more than three days ahead
                // raises an alert but is still kept: now plus 4 days warns, now plus 2 days or any
                // past date does not.
                var FromDate = DateTime.Parse(_carrierInfoModel.PickUpDate);
                if (FromDate > DateTime.Now)
                {
                    if ((FromDate - DateTime.Now).TotalDays > 3)
                    {
                        ShowAlert(this["Common_Alert_Title"], this["Carrier_AlertMessage_PickupDate"]);
                    }
                }
                RaisePropertyChanged(() => PickUpDate);
            }
        }

        /// <summary>
        /// Gets the text screen title.
        /// </summary>
        /// <value>The text screen title.</value>
        public string TextScreenTitle
        {
            get
            {
                // Any state other than Pickup, including unknown values, gets the delivery title.
                if (_inspectionModel.InspectionState != (int)InspectionTypes.Pickup)
                {
                    return "Landing_Label_DeliveryTitle";
                }
                return "Landing_Label_PickupTitle";
            }
        }

        ICommand _lastStepCommand;
        /// <summary>
        /// Gets the last step command.
        /// </summary>
        /// <value>The last step command.</value>
        public ICommand LastStepCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                _lastStepCommand = _lastStepCommand ?? new MvxCommand(DoLastStepCommand);
                return _lastStepCommand;
            }
        }
        /// <summary>
        /// Dos the last step command.
        /// </summary>
        public void DoLastStepCommand()
        {

            // The progress bar is dismissed here only when validation fails; on success it stays
            // up while navigating to review.
            SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message");

            var dateSelected = DateValue;
            // The date goes into the record before validation, because the validator compares
            // dates read from the record while checking emptiness on the value passed to it.
            SetDateValues(dateSelected);
            var validator = new CarrierInfoValidator(LabelDateTitle, dateSelected);
            // Pickup orders get the full check: pickup date present, delivery date present and not
            // before pickup. Any other status only needs a non-blank date.
            if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
            {
                if (validator.Validate(_carrierInfoModel, _inspectionModel.OrderStatus))
                {
                    GoToReviewScreen();
                }
                else
                {
                    SACCommonUtility.Instance.DismisProgressBar();
                    // ErrorMessage holds a resource key such as
                    // Validator_Carrier_EmptyDeliveryDate, and Title is the base default.
                    ShowAlert(validator.Title, validator.ErrorMessage);
                }
            }
            else
            {
                if (validator.ValidatePendingDelivery(_carrierInfoModel, _inspectionModel.OrderStatus))
                {
                    GoToReviewScreen();
                }
                else
                {
                    SACCommonUtility.Instance.DismisProgressBar();
                    ShowAlert(validator.Title, validator.ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Gos to review screen.
        /// </summary>
        public void GoToReviewScreen()
        {
            // The record is attached to the inspection before the parameter is replaced, so the
            // review screen receives the edits.
            _inspectionModel.CarrierInfo = _carrierInfoModel;
            var parameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            // The shared parameter is overwritten with a dictionary keyed inspection and
            // showFooter, replacing the InspectionsTable this screen was opened with.
            parameter.Parameter = new Dictionary<string, object>
            {
                { "inspection", _inspectionModel },
                { "showFooter",  true },
            };
            navigationSVC.Navigate<ReviewViewModel>();
        }



        ICommand _previousCommand;
        /// <summary>
        /// Gets the previous command.
        /// </summary>
        /// <value>The previous command.</value>
        public ICommand PreviousCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                _previousCommand = _previousCommand ?? new MvxCommand(DoPreviousCommand);
                return _previousCommand;
            }
        }
        /// <summary>
        /// The previous button takes the same path as the back button.
        /// </summary>
        public void DoPreviousCommand()
        {
            DoBackButtonCommand();
        }

        protected override void DoBackButtonCommand()
        {
            // The picked date is stored and the record attached before leaving, with no
            // validation, so edits survive going back.
            var dateSelected = DateValue;
            SetDateValues(dateSelected);
            _inspectionModel.CarrierInfo = _carrierInfoModel;
            base.DoBackButtonCommand();
        }
    }
}
