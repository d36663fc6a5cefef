/*
 * Drives the review screen that finishes a vehicle inspection. It reads the inspection and a
 * footer flag from the shared navigation parameter, builds one VehicleDetailViewModel per vehicle
 * with its photos split into pickup and delivery lists, and sets the title and header buttons.
 * Saving runs from DoneCommand or SendReportCommand through SaveEntireInspection, which fixes
 * OrderStatus, into SaveInspToDatabase. The isSendMail flag links these steps. When it is set, a
 * successful save publishes the PDF path for mailing, and the next RefereshScreenAsViewAppeared
 * clears it and returns to the landing screen. When it is clear, an alert leads home.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using ZenveZa.ViewModels;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ZenveZa.Helpers;
using MvvmCross.Plugin.Messenger;

namespace ZenveZa
{
    public class ReviewViewModel : ReviewItemsViewModel
    {
        /// <summary>
        /// DoSendReportCommand sets this and DoSaveCommand clears it. It is read after the database
        /// write and again when the view reappears, and it stays set until
        /// RefereshScreenAsViewAppeared sees it.
        /// </summary>
        public bool isSendMail = false;
        private TrulyObservableCollection<VehicleDetailViewModel> _allVehicles;
        private InspectionsTable _inspectionModel;
        private bool _showFooterButtons = true;
        private MvxCommand<string> _doneCommand;
        private MvxCommand<string> _sendReportCommand;

        public ReviewViewModel() : base()
        {
            // The parameter is expected to be a Dictionary with the keys "inspection" and
            // "showFooter". Any other type, such as the empty string left by
            // RemoveNavigationMessage, makes param null and skips both assignments.
            var navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            var param = navigationParameter.Parameter as Dictionary<string, object>;
            if (param != null)
            {
                _inspectionModel = param["inspection"] as InspectionsTable;
                // The inspection is assigned first because this setter evaluates TextScreenTitle,
                // which reads _inspectionModel.FullOrderName when the footer is hidden. A missing
                // or non-bool value gives false.
                ShowFooterButtons = (param["showFooter"] as bool?).GetValueOrDefault();
            }

            if (InspectionModel != null)
            {
                var carrier = _inspectionModel.CarrierInfo;
                // Pickup orders use CarrierInfo.EDelivaryDate and all other statuses use
                // DelivaryDate. ConvertInspectionTableModelToViewModel, SaveInspToDatabase and
                // FireMessageToUpdateScreen make the same choice.
                if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
                {
                    this.DateValue = carrier.EDelivaryDate;
                }
                else
                {
                    this.DateValue = carrier.DelivaryDate;
                }
                // This writes back the value the model already holds, so its only effect is the
                // OrderStatus change notification.
                this.OrderStatus = this.InspectionModel.OrderStatus;

            }

            // CheckIfUserExist is async void and is not awaited, so the vehicles and header are
            // set up before any saved user has been restored.
            CheckIfUserExist();
            GetAllVehicles();
            AddCommonUI();
        }

        /// <summary>
        /// Only when no user is loaded, this copies the most recently inserted UserProfileTable row
        /// into App.User and App.IsGeoTagging. With no saved row, App.User stays null.
        /// </summary>
        public async void CheckIfUserExist()
        {
            if (App.User == null)
            {
                var savedUser = await SACTableManipulations.Instance.GetLastestInsertedRecord<UserProfileTable>();
                if (savedUser != null)
                {
                    App.User = savedUser;
                    App.IsGeoTagging = savedUser.IsGeoTagging;
                }
            }
        }

        public void AddCommonUI()
        {
            BaseScreenTitle = TextScreenTitle;
            // The right header button is shown exactly when the footer buttons are hidden. The
            // ShowFooterButtons setter keeps the same rule.
            IsRightBtnVisible = !ShowFooterButtons;
            IsBackBtnVisible = true;
        }

        /// <summary>
        /// Each row takes its order id and both dates from the shared InspectionModel. Only the id,
        /// make, model and photos come from the vehicle row. For Make "Ford" and Model "Focus",
        /// FullVehicleName becomes "Ford Focus".
        /// </summary>
        public TrulyObservableCollection<VehicleDetailViewModel> ConvertInspectionTableModelToViewModel(List<VehicleInfoTable> _aAllInspectionModel, ReviewViewModel parent, bool isLandingScreen)
        {
            var newList = new TrulyObservableCollection<VehicleDetailViewModel>();
            foreach (var data in _aAllInspectionModel)
            {
                var viewmodel = new VehicleDetailViewModel(parent);
                viewmodel.InspectionId = data.InspectionId;
                viewmodel.Make = data.Make;
                viewmodel.OrderId = InspectionModel.OrderId;
                viewmodel.Model = data.Model;
                viewmodel.InspectionPhotos = data.InspectionPhotos;
                viewmodel.FullVehicleName = data.Make + " " + data.Model;
                viewmodel.PickupDate = InspectionModel.CarrierInfo.PickUpDate;
                if (InspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
                {
                    viewmodel.DeliveryDate = InspectionModel.CarrierInfo.EDelivaryDate;
                }
                else
                {
                    viewmodel.DeliveryDate = InspectionModel.CarrierInfo.DelivaryDate;
                }
                newList.Add(viewmodel);
            }
            return newList;
        }

        public void GetAllVehicles()
        {
            // Clearing instead of replacing keeps the same collection instance that the view is
            // bound to.
            var vehiclesList = _inspectionModel.VehicleInfo;
            if (AllVehiclesList != null)
            {
                AllVehiclesList.Clear();
            }

            var newViewModel = ConvertInspectionTableModelToViewModel(vehiclesList, this, false);

            foreach (var veh in newViewModel)
            {
                try
                {
                    var photos = veh.InspectionPhotos;
                    veh.PickupList = new List<InspectionPhotosTable>();
                    // Photos are split by OrderStatus. Pickup fills only PickupList, Complete
                    // fills both lists, and any other status fills only DeliveryList, leaving
                    // PickupList as the empty list assigned above.
                    if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
                    {

                        veh.PickupList = photos.ToList().Where(i => i.InspectionType == (int)InspectionTypes.Pickup).ToList();
                    }
                    else if (_inspectionModel.OrderStatus == (int)InspectionStatus.Complete)
                    {
                        veh.PickupList = photos.ToList().Where(i => i.InspectionType == (int)InspectionTypes.Pickup).ToList();
                        veh.DeliveryList = photos.ToList().Where(i => i.InspectionType == (int)InspectionTypes.Delivery).ToList();
                    }
                    else
                    {
                        veh.DeliveryList = photos.ToList().Where(i => i.InspectionType == (int)InspectionTypes.Delivery).ToList();
                    }

                }
                catch (Exception)
                {
                }

                // A vehicle whose photo split throws is still added, with whichever lists were
                // assigned before the exception.
                AllVehiclesList.Add(veh);
            }
        }

        /// <summary>
        /// This runs when the view shows again, for example after the mail screen started by
        /// DoSendMessageForMail closes. The flag is cleared before navigating, so each send leads
        /// to a single return home.
        /// </summary>
        public override void RefereshScreenAsViewAppeared()
        {
            if (isSendMail)
            {
                isSendMail = false;
                NavigateToHome();
            }
        }

        public TrulyObservableCollection<VehicleDetailViewModel> AllVehiclesList
        {
            get
            {
                // The getter never returns null, so callers can Clear and Add without checking.
                return _allVehicles ?? (_allVehicles = new TrulyObservableCollection<VehicleDetailViewModel>());
            }
            set
            {
                _allVehicles = value;
                RaisePropertyChanged(() => AllVehiclesList);
            }
        }

        public InspectionsTable InspectionModel
        {
            get
            {
                return _inspectionModel;
            }
            set
            {
                _inspectionModel = value;
                RaisePropertyChanged(() => InspectionModel);
            }
        }

        public bool ShowFooterButtons
        {
            get
            {
                return _showFooterButtons;
            }
            set
            {
                _showFooterButtons = value;
                RaisePropertyChanged(() => ShowFooterButtons);
                // Evaluating TextScreenTitle here also rewrites BaseScreenTitle, so the title
                // follows the footer mode.
                RaisePropertyChanged(TextScreenTitle);
                IsRightBtnVisible = !value;
            }
        }

        /// <summary>
        /// This property reads and writes _inspectionModel directly and needs a loaded inspection.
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

        public string TextScreenTitle
        {
            get
            {
                // Reading this property also sets BaseScreenTitle. That setter treats the value as
                // a resource key, so in footer mode the key becomes its localized text. An order
                // name that is not a key is shown as it is.
                var screenName = ShowFooterButtons ? "Review_Label_ReviewTitle" : _inspectionModel.FullOrderName;
                BaseScreenTitle = screenName;
                return BaseScreenTitle;
            }
        }

        public string ButtonSaveAndEmailTitle
        {
            get
            {
                return this["Review_Button_SendReportTitle"];
            }
        }

        public string ButtonSaveOnlyTitle
        {
            get
            {
                return this["Review_Button_SaveOnlyTitle"];
            }
        }

        public string ButtonSubmitReportTitle
        {
            get
            {
                return "Submit Report";
            }
        }
        public string LabelUserFullNameTitle
        {
            get
            {
                // Both user properties need App.User, which CheckIfUserExist may still be
                // restoring.
                return App.User.FirstName + " " + App.User.LastName;
            }
        }

        public string UserEmailAddress
        {
            get
            {
                return App.User.EmailAddress;
            }
        }

        /// <summary>
        /// This publishes the PDF path already stored on the inspection, without saving again.
        /// </summary>
        protected override void DoRightButtonCommand()
        {
            DoSendMessageForMail();
        }

        public ICommand DoneCommand
        {
            get
            {
                _doneCommand = _doneCommand ?? new MvxCommand<string>(DoSaveCommand);
                return _doneCommand;
            }
        }

        /// <summary>
        /// Pickup orders notify other screens before saving. SaveEntireInspection then runs with
        /// mailing off, so a successful save ends in an alert and a return home.
        /// </summary>
        public void DoSaveCommand(string pdfPath)
        {
            if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
            {
                FireMessageToUpdateScreen(_inspectionModel.OrderId);
            }

            isSendMail = false;
            SaveEntireInspection(pdfPath);
        }

        public ICommand SendReportCommand
        {
            get
            {
                _sendReportCommand = _sendReportCommand ?? new MvxCommand<string>(DoSendReportCommand);
                return _sendReportCommand;
            }
        }

        /// <summary>
        /// This matches DoSaveCommand except that isSendMail is set, so a successful save publishes
        /// the mail message instead of showing the alert.
        /// </summary>
        public void DoSendReportCommand(string pdfPath)
        {
            if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
            {
                FireMessageToUpdateScreen(_inspectionModel.OrderId);
            }

            isSendMail = true;
            SaveEntireInspection(pdfPath);
        }

        /// <summary>
        /// Marks the inspection Complete and rebuilds FullOrderName from the localized pickup or
        /// delivery label and the order id, giving "&lt;label&gt; - 1234" for order 1234. It reads
        /// the old InspectionId before deleting the inspection with its children. Only if that
        /// delete succeeds are the photos handled by that old id.
        /// </summary>
        public async Task UpdateAllInspId()
        {
            _inspectionModel.OrderStatus = (int)InspectionStatus.Complete;

            string orderStatusString = _inspectionModel.InspectionState == (int)InspectionTypes.Pickup ? this["OrderList_Label_PickupText"] : this["OrderList_Label_DeliveryText"]; 
           
             string fullName = string.Format("{0} - {1}", orderStatusString, _inspectionModel.OrderId);
            _inspectionModel.FullOrderName = fullName;

            var oldId = _inspectionModel.InspectionId;
            var isDeleteSuccess = await SACTableManipulations.Instance.DeleteAllDataWithChildren<InspectionsTable>(_inspectionModel);
            if (isDeleteSuccess)
            {
                await UpdateInspIdWithNew(oldId);
            }
        }

        /// <summary>
        /// PDFPath and the Completed draft status are set before branching, and InspectionState
        /// decides the status. A pickup inspection is saved as Pickup. A delivery inspection keeps
        /// Complete if it is already complete and otherwise becomes Delivery, so a delivery
        /// inspection with status Pickup is saved as Delivery.
        /// </summary>
        public void SaveEntireInspection(string pdfPath)
        {
            this.ShowProgressBar("Common_Progress_Message");
            _inspectionModel.PDFPath = pdfPath;
            _inspectionModel.SaveAsDraftStatus = (int)DraftStatus.Completed;

            if (_inspectionModel.InspectionState == (int)InspectionTypes.Pickup)
            {
                _inspectionModel.OrderStatus = (int)InspectionStatus.Pickup;
                SaveInspToDatabase();
            }
            else if (_inspectionModel.OrderStatus == (int)InspectionStatus.Complete)
            {
                SaveInspToDatabase();
            }
            else
            {
                _inspectionModel.OrderStatus = (int)InspectionStatus.Delivery;
                SaveInspToDatabase();
            }

        }

        public async Task UpdateInspIdWithNew(int oldId)
        {
            // Loads the photo rows that still carry the old InspectionId and deletes them. The
            // block below runs only when the lookup returned a list and the delete reported
            // success.
            var resultOldInspId = await SACTableManipulations.Instance.GetRecordsFromId<InspectionPhotosTable>("InspectionPhotosTable", "InspectionId", oldId.ToString());
            var isSuccess = await SACTableManipulations.Instance.DeleteMultipleData<InspectionPhotosTable>(resultOldInspId);
            if (resultOldInspId != null && isSuccess)
            {
                var photos = new List<InspectionPhotosTable>();
                foreach (var photo in resultOldInspId)
                {
                    photos.Add(photo);
                    var vehicleUpdate = _inspectionModel.VehicleInfo.Where(i => i.InspectionPhotos == photos);
                }
            }
        }

        public void DoSendMessageForMail()
        {
            // The PDF path travels in strinParameter to whatever subscribes to
            // SACParameterMessage; this class only publishes the message.
            SACParameterMessage message = new SACParameterMessage(this);
            message.strinParameter = _inspectionModel.PDFPath;
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);
        }

        public async void SaveInspToDatabase()
        {
            var endDate = _inspectionModel.OrderStatus == (int)InspectionStatus.Pickup ? DateTime.Parse(_inspectionModel.CarrierInfo.EDelivaryDate) : DateTime.Parse(_inspectionModel.CarrierInfo.DelivaryDate);
            //Preference Initialization (For Rating Purpose)
            var currentCycleStarDate = DateTime.Now;
            // The rating cycle start is stored as the current time before the database write, so
            // it is recorded even when the save fails.
            SACPreference.Instance.SetRatingDateInPreference(currentCycleStarDate);
            // Upserts the inspection together with its children. On failure, nothing further
            // happens here.
            var isSuccess = await SACTableManipulations.Instance.UpdateorInsertDataWithChildren<InspectionsTable>(_inspectionModel);
            if (isSuccess)
            {
                if (isSendMail)
                {
                    DoSendMessageForMail();
                }
                else
                {
                    SACCommonUtility.DisplayAlert(this["Review_Message_ReportSave"], this["Common_Message_Title"], "Ok", () =>
                    {
                        NavigateToHome();
                    });
                }
            }
        }

        public void NavigateToHome()
        {
            // Before switching to the landing screen, this raises App.IsOrderManipulated and hands
            // the inspection state over through the shared parameter's ID, with Parameter cleared.
            App.IsOrderManipulated = true;
            var navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            navigationParameter.Parameter = null;
            navigationParameter.ID = _inspectionModel.InspectionState;
            navigationSVC.ChangePresentation(new RandomNavigationHint(typeof(LandingViewModel)));
        }

        void FireMessageToUpdateScreen(string id)
        {
            IMvxMessenger messenger
                = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            SACReloadScreen message = new SACReloadScreen(this);
            message.Parameter = _inspectionModel.OrderId;
            // The order id and the date both come from _inspectionModel, with the date chosen by
            // OrderStatus as in the constructor.
            message.date = _inspectionModel.OrderStatus == (int)InspectionStatus.Pickup ? _inspectionModel.CarrierInfo.EDelivaryDate : _inspectionModel.CarrierInfo.DelivaryDate;
            messenger.Publish(message);
        }
    }
}
