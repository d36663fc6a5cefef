/*
 * Drives a landing screen where the user picks pickup or delivery, types an order id and presses
 * Go. The working record is _inspectionModel, and InspectionState, OrderId and FullOrderName read
 * and write through it. DoGoCommand validates that record and looks for a stored row with the same
 * id. It then gives the order a new "(n)" copy suffix, resumes the stored row as a pending record,
 * or starts fresh, before InsertInspectionDetail sets the status and navigates. Screens exchange
 * values through the resolved INavigationParameter.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using System.Windows.Input;
using Plugin.Media.Abstractions;
using MvvmCross.Plugin.Location;
using System.Threading.Tasks;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using System.Linq;
using MvvmCross;
using MvvmCross.Plugin.File;
using Plugin.Settings;
using Plugin.Media;
using Xamarin.Essentials;
using System.Text.RegularExpressions;
using ZenveZa.Services;
using ZenveZa.Services.Impl;
using ZenveZa.Helpers;
using ZenveZa.ViewModels;

namespace ZenveZa
{
    public class LandingViewModel : SACBaseViewModel
    {
        #region Variables
        /// <summary>
        /// Working record behind InspectionState, OrderId and FullOrderName. It is created in
        /// InitializeLandingData, and those properties need it non-null. It is swapped for the
        /// stored row when a pending pickup is resumed.
        /// </summary>
        private InspectionsTable _inspectionModel;
        /// <summary>
        /// Stored row being continued when a delivery is entered for an id whose pickup is still
        /// open. It is null when Go starts a new or renamed order.
        /// </summary>
        private InspectionsTable _pendingInspModel;
        /// <summary>
        /// Delivery-mode list of stored pickup orders, filled by DoGetAllOrdersFromDatabase without
        /// drafts.
        /// </summary>
        public TrulyObservableCollection<InspectionViewModel> _allOrders;
        private bool _isViewAppearing;
        /// <summary>
        /// Guards against repeated loads from the delivery button. It is set before the load starts
        /// and cleared only in InsertInspectionDetail, so while it is true a further delivery tap
        /// skips the database, even if no orders came back.
        /// </summary>
        public bool IsScreenOn;
        /// <summary>
        /// Matches a copy suffix of digits in parentheses at the very end of an id, such as the
        /// "(3)" in "A12(3)". An inner "A(3)B" does not match.
        /// </summary>
        private readonly string regexOfFetchOrderId = "\\(\\d+\\)$";
        private bool _isOrdersAvailable;
        private bool _isLandingScreen = true;

        #endregion

        /// <summary>
        /// Resets the form whenever a model exists, then restores the pickup/delivery mode from ID,
        /// which OrderListViewModel sets on its back button. With no ID the new model keeps
        /// whatever state it starts with. Raising every property afterwards refreshes the title and
        /// full-name bindings.
        /// </summary>
        public override void RefereshScreenAsViewAppeared()
        {
            if(_inspectionModel != null)
            {
                _inspectionModel = null;
                _inspectionModel = new InspectionsTable();
            }
            INavigationParameter navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();

            if (navigationParameter.ID.HasValue)
            {
                InspectionState = navigationParameter.ID.Value;
            }         

            RaisePropertyChanged(FullOrderName);
            RaisePropertyChanged(TextScreenTitle);
            RaiseAllPropertiesChanged();

        }

        public LandingViewModel()
        {

            InitializeLandingData();

        }
        /// <summary>
        /// Shared setup for the constructor: no orders shown, an empty working record and list, and
        /// the root-screen buttons. SaveUserNameOnce is not awaited, so App.User may still be null
        /// when this returns.
        /// </summary>
        public override void InitializeLandingData()
        {
            SaveUserNameOnce();
            IsScreenOn = false;
            IsOrdersAvailable = false;
            _inspectionModel = new InspectionsTable();
            _allOrders = new TrulyObservableCollection<InspectionViewModel>();
            AddCommonUI();
        }

        /// <summary>
        /// Loads the most recently inserted user profile into App.User and copies its geo-tagging
        /// flag, only while App.User is unset. As async void it runs on without the caller waiting.
        /// A missing profile leaves App.User null, so the next call tries again.
        /// </summary>
        public async void SaveUserNameOnce()
        {
            if(App.User == null)
            {
                UserProfileTable userDetailModel = await SACTableManipulations.Instance.GetLastestInsertedRecord<UserProfileTable>();
                if (userDetailModel != null)
                {
                    App.User = userDetailModel;
                    App.IsGeoTagging = userDetailModel.IsGeoTagging;
                }
            }
        }

        /// <summary>
        /// Marks the view visible before TriggerRatingView, which reports the app start to the
        /// rating scheduler only while that flag is set.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            SaveUserNameOnce();
            _isViewAppearing = true;
            TriggerRatingView();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            _isViewAppearing = false;
        }

        private void TriggerRatingView()
        {
            if (_isViewAppearing)
            {
                Mvx.IoCProvider.Resolve<AppRatingCheckerScheduler>().OnAppStateChanged(AppState.Started);
            }
        }

        /// <summary>
        /// No back button, because this is the first screen; the right button stays available.
        /// </summary>
        public void AddCommonUI()
        {
            BaseScreenTitle = TextScreenTitle;
            IsRightBtnVisible = true;
            IsBackBtnVisible = false;
        }

        public string TextFieldPlaceHolderOrderId => this["Landing_TextFieldPlaceHolder_OrderId"];

        public string ButtonGoTitle => this["Landing_Button_GoTitle"];

        /// <summary>
        /// Picks the title key from the mode, and every non-pickup value uses the delivery key.
        /// Reading it also stores that key in BaseScreenTitle.
        /// </summary>
        public string TextScreenTitle
        {
            get
            {
                string key = InspectionState == (int)InspectionTypes.Pickup ? "Landing_Label_PickupTitle" : "Landing_Label_DeliveryTitle";
                BaseScreenTitle = key;
                return BaseScreenTitle;
            }
        }
        public string LabelInstructionTitle => this["Landing_Label_InstructionTitle"];

        public string ButtonPickupTitle => this["Landing_Label_PickupTitle"];

        public string ButtonDeliveryTitle => this["Landing_Label_DeliveryTitle"];

        public string LabelPendingReportsTitle => this["Landing_Label_PendingReportsTitle"];

        public static string LabelDropDownSettingTitle => "Landing_Popup_SettingTitle";

        public static string LabelDropDownHistoryTitle => "Landing_Popup_HistoryTitle";

        public bool IsLandingScreen
        {
            get
            {
                return _isLandingScreen;
            }
            set
            {
                _isLandingScreen = value;
                RaisePropertyChanged(() => IsLandingScreen);
            }
        }
        /// <summary>
        /// Lives on _inspectionModel, so the value goes with that model when it is replaced.
        /// Setting it also re-evaluates FullOrderName.
        /// </summary>
        public int InspectionState
        {
            get
            {
                return _inspectionModel.InspectionState;
            }
            set
            {
                _inspectionModel.InspectionState = value;
                RaisePropertyChanged(() => InspectionState);
                RaisePropertyChanged(FullOrderName);
            }
        }

        public bool IsOrdersAvailable
        {
            get
            {
                return _isOrdersAvailable;
            }
            set
            {
                _isOrdersAvailable = value;
                RaisePropertyChanged(() => IsOrdersAvailable);
            }
        }

        /// <summary>
        /// Builds a name such as "&lt;pickup text&gt; - A12" from the mode's label and the order
        /// id. Every read writes the result back into _inspectionModel.FullOrderName, so that field
        /// is current only after this getter runs.
        /// </summary>
        public string FullOrderName
        {
            get
            {
                string prefixOrderName = InspectionState == (int)InspectionTypes.Pickup ? this["OrderList_Label_PickupText"] : this["OrderList_Label_DeliveryText"];
                var combineOrderName = $"{prefixOrderName} - {_inspectionModel.OrderId}";
                return _inspectionModel.FullOrderName = combineOrderName;
            }
        }
        public string OrderId
        {
            get
            {
                return _inspectionModel.OrderId;
            }
            set
            {
                _inspectionModel.OrderId = value;
                RaisePropertyChanged(() => OrderId);
                RaisePropertyChanged(FullOrderName);
            }
        }
        public TrulyObservableCollection<InspectionViewModel> AllOrders
        {
            get
            {
                return _allOrders;
            }
            set
            {
                _allOrders = value;
                RaisePropertyChanged(() => AllOrders);
            }
        }

        #region Commands

        /// <summary>
        /// Each command below is created on first read and cached, so bindings get the same
        /// instance.
        /// </summary>
        ICommand _pickupInspectionCommand;
        public ICommand PickupInspectionCommand
        {
            get
            {
                _pickupInspectionCommand = _pickupInspectionCommand ?? new MvxCommand(DoPickupInspectionCommand);
                return _pickupInspectionCommand;
            }
        }

        /// <summary>
        /// Switching mode clears the typed id; the title is raised because it depends on the mode.
        /// </summary>
        public void DoPickupInspectionCommand()
        {
            OrderId = "";
            InspectionState = (int)InspectionTypes.Pickup;
            RaisePropertyChanged(TextScreenTitle);
        }

        ICommand _deliveryInspectionCommand;
        public ICommand DeliveryInspectionCommand
        {
            get
            {
                _deliveryInspectionCommand = _deliveryInspectionCommand ?? new MvxCommand(DoDeliveryInspectionCommand);
                return _deliveryInspectionCommand;
            }
        }

        /// <summary>
        /// Works like pickup, plus a one-time load of stored pickup orders when the list is empty
        /// and no load is under way. IsScreenOn is set first, so a second tap during the load does
        /// not start another.
        /// </summary>
        public void DoDeliveryInspectionCommand()
        {
            OrderId = "";
            InspectionState = (int)InspectionTypes.Delivery;
            RaisePropertyChanged(TextScreenTitle);
            if (_allOrders.Count == 0 && !IsScreenOn)
            {
                IsScreenOn = true;
                DoGetAllOrdersFromDatabase();
            }
        }

        ICommand _settingsCommand;
        public ICommand SettingsCommand
        {
            get
            {
                _settingsCommand = _settingsCommand ?? new MvxAsyncCommand(DoSettingsCommand);
                return _settingsCommand;
            }
        }

        public async Task DoSettingsCommand()
        {
            await navigationSVC.Navigate<UserProfileViewModel>();
        }

        ICommand _historyCommand;
        public ICommand HistoryCommand
        {
            get
            {
                _historyCommand = _historyCommand ?? new MvxAsyncCommand(DoHistoryCommand);
                return _historyCommand;
            }
        }

        /// <summary>
        /// Hands the current mode to OrderListViewModel, whose constructor unboxes Parameter as an
        /// int and returns it through ID on back.
        /// </summary>
        public async Task DoHistoryCommand()
        {
            Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter = _inspectionModel.InspectionState;
            await navigationSVC.Navigate<OrderListViewModel>();
        }

        ICommand _draftCommand;
        public ICommand DraftCommand
        {
            get
            {
                _draftCommand = _draftCommand ?? new MvxAsyncCommand(DoDraftCommand);
                return _draftCommand;
            }
        }

        /// <summary>
        /// Passes the current mode to DraftListViewModel through the same Parameter slot.
        /// </summary>
        public async Task DoDraftCommand()
        {
            Mvx.IoCProvider.Resolve<INavigationParameter>().Parameter = _inspectionModel.InspectionState;
            await navigationSVC.Navigate<DraftListViewModel>();
        }

        ICommand _goCommand;
        public ICommand GoCommand
        {
            get
            {
                _goCommand = _goCommand ?? new MvxAsyncCommand(DoGoCommand);
                return _goCommand;
            }
        }

        /// <summary>
        /// With a valid model, the first stored row with the same id decides the path. For a
        /// pickup, or when that row is already Delivery or Complete, the id becomes the next free
        /// copy: "A12" with "A12(1)" stored becomes "A12(2)". For a delivery against any other
        /// status, the stored row is resumed as _pendingInspModel. With no match, the order starts
        /// fresh. Every path dismisses the loader.
        /// </summary>
        public async Task DoGoCommand()
        {
            SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message");

            //Artifical delay to complete Loader setup
            await Task.Delay(600);

            // Stays -1 when no stored row has this id.
            int CurrOrderStatus = -1;

            LandingScreenValidator _validationData = new LandingScreenValidator();

            if (_validationData.Validate(_inspectionModel))
            {
                var table = await SACTableManipulations.Instance.GetAllData<InspectionsTable>();
                InspectionsTable existingRecord = null;
                // If several rows share the id, only the first one counts.
                if (table.Count > 0)
                {
                    existingRecord = table.Where((t) => t.OrderId == _inspectionModel.OrderId).FirstOrDefault();
                }

                if (existingRecord != null)
                {
                    CurrOrderStatus = existingRecord.OrderStatus;
                    if (InspectionState == (int)InspectionTypes.Pickup || CurrOrderStatus == (int)InspectionStatus.Delivery || CurrOrderStatus == (int)InspectionStatus.Complete)
                    {
                        // The OrderId setter writes the new id into _inspectionModel before
                        // InsertInspectionDetail reads it; a pending record from an earlier Go is
                        // dropped, as for a new order.
                        _pendingInspModel = null;
                        OrderId = await GetNewIncrementalOrderIdFrom(_inspectionModel.OrderId);
                        await InsertInspectionDetail(CurrOrderStatus);
                        SACCommonUtility.Instance.DismisProgressBar();
                    }
                    else
                    {
                        if (_pendingInspModel == null)
                        {
                            _pendingInspModel = new InspectionsTable();
                        }
                        // The stored row itself becomes the pending record, so later edits act on
                        // that object.
                        _pendingInspModel = existingRecord;

                        await InsertInspectionDetail(CurrOrderStatus);

                        SACCommonUtility.Instance.DismisProgressBar();
                    }
                }
                else
                {
                    _pendingInspModel = null;
                    await InsertInspectionDetail(CurrOrderStatus);
                    SACCommonUtility.Instance.DismisProgressBar();
                }
            }
            else
            {
                SACCommonUtility.Instance.DismisProgressBar();
                ShowAlert(_validationData.Title, _validationData.ErrorMessage);
            }
        }

        /// <summary>
        /// Strips any trailing copy suffix and spaces, then appends one more than the highest
        /// stored copy number. For example, "A12 (3)" gives the base "A12", and if "A12(3)" is the
        /// highest copy the result is "A12(4)". With only "A12" stored, the max is 0 and the result
        /// is "A12(1)".
        /// </summary>
        private async Task<string> GetNewIncrementalOrderIdFrom(string orderId)
        {
            string originalOrderId = Regex.Replace(orderId, regexOfFetchOrderId, "")?.Trim() ?? "";

            int maxImportedOrderId = await GetCurrentMaxNumberOfDuplicateOrder(originalOrderId);
            maxImportedOrderId++;
            return $"{originalOrderId}({maxImportedOrderId})";
        }

        /// <summary>
        /// Returns the number inside a trailing "(n)", such as 7 for "A12(7)". Ids without the
        /// suffix, and digits too large for int, give 0.
        /// </summary>
        private int GetCurrentDuplicateOrderNumberFromOrderId(string orderId)
        {
            Match match = Regex.Match(orderId, regexOfFetchOrderId);
            if (match.Success)
            {
                string value = match.Value;
                int digit = 0;
                if (!string.IsNullOrEmpty(value))
                {
                    Regex regex = new Regex("\\d+");
                    Match match2 = regex.Match(value);
                    if (match2.Success)
                    {
                        if (int.TryParse(match2.Value, out var result))
                        {
                            digit = result;
                        }
                    }
                }
                return digit;
            }
            return 0;
        }

        /// <summary>
        /// Takes the highest copy number among the rows of a LIKE "id%" query that are the id itself
        /// or the id with a "(n)" suffix; longer ids such as "A123" also match the prefix and are
        /// skipped.
        /// </summary>
        private async Task<int> GetCurrentMaxNumberOfDuplicateOrder(string orderId)
        {
            // Stays 0 when only the bare id is stored, so the first copy becomes (1).
            int maxOrderId = 0;

            string sql = $"ORDER by {nameof(InspectionsTable.OrderId)} DESC";
            var rawRecord = await SACTableManipulations.Instance.GetRecordLikeFrom<InspectionsTable>("InspectionsTable", nameof(InspectionsTable.OrderId), $"{orderId}%", sql, true);
            if (rawRecord.Any())
            {
                foreach (var record in rawRecord)
                {
                    if (Regex.Replace(record.OrderId, regexOfFetchOrderId, "").Trim() != orderId)
                    {
                        continue;
                    }
                    var duplicateNumber = GetCurrentDuplicateOrderNumberFromOrderId(record.OrderId);
                    maxOrderId = Math.Max(maxOrderId, duplicateNumber);
                }
            }

            return maxOrderId;
        }

        /// <summary>
        /// Chooses where the user goes next and sets the status of the model that is passed on. A
        /// pickup is Pickup. A pending pickup that has carrier and vehicle info goes on as
        /// PendingDelivery. Anything else is a delivery-only order (Delivery).
        /// </summary>
        public async Task InsertInspectionDetail(int currOrderStatus)
        {
            INavigationParameter navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            // Clears the delivery load guard so the next delivery tap may reload the list.
            IsScreenOn = false;
            // Branch order matters: the mode is checked first, so a pending record is used only in
            // delivery mode. A pending record lacking carrier or vehicle info falls to the last
            // branch, which uses the typed model instead.
            if (_inspectionModel.InspectionState == (int)InspectionTypes.Pickup) // adding pickup report
            {
                _inspectionModel.OrderStatus = (int)InspectionStatus.Pickup;
                navigationParameter.Parameter = _inspectionModel;
                await NavigateUserOnToVehicleListViewModel();
            }
            else if (_pendingInspModel != null && _pendingInspModel.CarrierInfo != null && _pendingInspModel.VehicleInfo != null)// adding exception report to pending pickup inspection
            {
                _pendingInspModel.OrderStatus = (int)InspectionStatus.PendingDelivery;
                // From here the landing screen's working record is the stored row, until
                // RefereshScreenAsViewAppeared replaces it with a new one.
                _inspectionModel = _pendingInspModel;
                navigationParameter.Parameter = _inspectionModel;
                // Several vehicles go to the vehicle list to choose from; one or none goes
                // straight to photo upload.
                if (_inspectionModel.VehicleInfo != null && _inspectionModel.VehicleInfo.Count > 1)
                {
                    await NavigateUserOnToVehicleListViewModel();
                }
                else
                {
                    await NavigateUserOnToDUploadPhotoViewModel();
                }
            }            
            else
            {
                _inspectionModel.OrderStatus = (int)InspectionStatus.Delivery;

                navigationParameter.Parameter = _inspectionModel;
                await NavigateUserOnToVehicleListViewModel();
            }
        }

        private async Task NavigateUserOnToVehicleListViewModel()
        {
            await DisplayAlertIfMailAccountNotConfigured();
            await navigationSVC.Navigate<VehicleInfoViewModel>();
        }

        private async Task NavigateUserOnToDUploadPhotoViewModel()
        {
            await DisplayAlertIfMailAccountNotConfigured();
            await navigationSVC.Navigate<DUploadPhotoViewModel>();
        }

        /// <summary>
        /// Only warns: after the awaited alert, both navigation helpers go on to their screen
        /// whether or not a mail account exists.
        /// </summary>
        private async Task DisplayAlertIfMailAccountNotConfigured()
        {
            var platformService = Mvx.IoCProvider.Resolve<IPlatformService>();
            if (!platformService.IsMailAccountConfigured())
            {
                await DisplayAlertAsync("No Mail account", "It seems, We have not found any mail account that configured in the device.");
                return;
            }
        }

        ICommand _getAllOrdersFromDatabase;
        public ICommand GetAllOrdersFromDatabase
        {
            get
            {
                _getAllOrdersFromDatabase = _getAllOrdersFromDatabase ?? new MvxCommand(DoGetAllOrdersFromDatabase);
                return _getAllOrdersFromDatabase;
            }
        }
        /// <summary>
        /// Shows the loader, keeps only rows in pickup state, and rebuilds AllOrders without
        /// drafts. IsOrdersAvailable is set from the row count before drafts are dropped, so it can
        /// be true while AllOrders ends up empty.
        /// </summary>
        public async void DoGetAllOrdersFromDatabase()
        {
            SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message");
            ObservableCollection<InspectionsTable> tableOrders = new ObservableCollection<InspectionsTable>((await SACTableManipulations.Instance.GetAllData<InspectionsTable>()).Where(i => i.InspectionState == (int)InspectionTypes.Pickup).ToList());

            if (tableOrders != null && tableOrders.Count > 0)
            {
                IsOrdersAvailable = true;
                AllOrders.Clear();
                foreach (InspectionViewModel model in ConvertInspectionTableModelToViewModel(tableOrders, null, true))
                {
                    if (model.SaveAsDraftStatus != (int)DraftStatus.SaveAsDraft)
                    {
                        AllOrders.Add(model);
                    }
                }
            }
            else
            {
                IsOrdersAvailable = false;
            }
        }



        #endregion

        /// <summary>
        /// The right button does nothing on this screen.
        /// </summary>
        protected override void DoRightButtonCommand()
        {

        }
    }
}
