using System.Linq;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using ZenveZa.Helpers;

namespace ZenveZa.ViewModels
{
    /// <summary>
    /// Inspections saved with SAVE AS DRAFT. Each row is an InspectionViewModel of this list, whose
    /// edit goes on with the draft and whose delete comes back here.
    /// </summary>
    public class DraftListViewModel : SACBaseViewModel
    {
        TrulyObservableCollection<InspectionViewModel> _allDrafts;
        bool _isDraftsAvailable;
        int _prevInspectionState;

        public DraftListViewModel()
        {
            // LandingViewModel puts its pickup/delivery state here before it navigates.
            var navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            if (navigationParameter.Parameter is int)
            {
                _prevInspectionState = (int)navigationParameter.Parameter;
            }
            GetAllDrafts();
            AddCommonUI();
        }

        public void AddCommonUI()
        {
            BaseScreenTitle = TextScreenTitle;
            IsRightBtnVisible = false;
            IsBackBtnVisible = true;
        }

        public static string TextScreenTitle => "DraftList_Label_Title";

        public TrulyObservableCollection<InspectionViewModel> AllDrafts
        {
            get
            {
                return _allDrafts ?? (_allDrafts = new TrulyObservableCollection<InspectionViewModel>());
            }
            set
            {
                _allDrafts = value;
                RaisePropertyChanged(() => AllDrafts);
            }
        }

        public bool IsDraftsAvailable
        {
            get { return _isDraftsAvailable; }
            set
            {
                _isDraftsAvailable = value;
                RaisePropertyChanged(() => IsDraftsAvailable);
            }
        }

        /// <summary>
        /// async void, so the list fills after the constructor returns.
        /// </summary>
        public async void GetAllDrafts()
        {
            SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message");
            var tableOrders = await SACTableManipulations.Instance.GetAllData<InspectionsTable>();
            AllDrafts.Clear();
            if (tableOrders != null)
            {
                foreach (var data in tableOrders.Where(i => i.SaveAsDraftStatus == (int)DraftStatus.SaveAsDraft))
                {
                    AllDrafts.Add(ConvertInspectionTableToDraftViewModel(data));
                }
            }
            IsDraftsAvailable = AllDrafts.Count > 0;
        }

        /// <summary>
        /// Copies the stored inspection, with its carrier and vehicles, into a row of this list.
        /// </summary>
        InspectionViewModel ConvertInspectionTableToDraftViewModel(InspectionsTable data)
        {
            var viewmodel = new InspectionViewModel(this);
            viewmodel.InspectionId = data.InspectionId;
            viewmodel.InspectionState = data.InspectionState;
            viewmodel.OrderId = data.OrderId;
            viewmodel.OrderStatus = data.OrderStatus;
            viewmodel.PDFPath = data.PDFPath;
            viewmodel.SaveAsDraftStatus = data.SaveAsDraftStatus;
            viewmodel.CarrierInfo = data.CarrierInfo;
            viewmodel.VehicleInfo = data.VehicleInfo;
            viewmodel.IsLandingScreen = false;
            viewmodel.FullOrderName = string.IsNullOrEmpty(data.FullOrderName) ? data.OrderId : data.FullOrderName;
            return viewmodel;
        }

        MvxCommand<InspectionsTable> _deleteDraftCommand;
        public ICommand DeleteDraftCommand
        {
            get
            {
                _deleteDraftCommand = _deleteDraftCommand ?? new MvxCommand<InspectionsTable>(DoDeleteDraftCommand);
                return _deleteDraftCommand;
            }
        }

        public void DoDeleteDraftCommand(InspectionsTable _inspectionModel)
        {
            SACCommonUtility.DisplayAlertWithActionAsync(this["DraftList_AlertMessage_Delete"] + " \"" + _inspectionModel.FullOrderName + "\" ?", this["Common_Confirmation_Title"], this["Common_No_Title"], this["Common_Yes_Title"], (result) =>
            {
                if (result)
                {
                    DeleteDraft(_inspectionModel);
                }
            });
        }

        /// <summary>
        /// Removes the draft with its carrier, vehicles, photo rows and photo folder, then reloads
        /// the list.
        /// </summary>
        public async void DeleteDraft(InspectionsTable _inspectionModel)
        {
            if (await DeleteInspectionWithPhotos(_inspectionModel))
            {
                GetAllDrafts();
            }
        }

        /// <summary>
        /// Hands the landing screen's pickup/delivery state back, as OrderListViewModel does.
        /// </summary>
        protected override void DoBackButtonCommand()
        {
            Mvx.IoCProvider.Resolve<INavigationParameter>().ID = _prevInspectionState;
            base.DoBackButtonCommand();
        }
    }
}
