/*
 * Lists every stored inspection except drafts, whatever the mode, and lets the user delete them.
 * The constructor unboxes the landing screen's mode from the navigation Parameter, starts with an
 * empty profile, and fires two unawaited loads: the latest user profile and the order list. The
 * mode is kept only to hand back through ID on the back button, so the landing screen reopens in
 * the same mode.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using System.Windows.Input;
using Plugin.Media.Abstractions;
using MvvmCross.Plugin.Location;
using Acr.UserDialogs;
using System.IO;
using MvvmCross;
using MvvmCross.Plugin.File;
using Plugin.Settings;
using Plugin.Media;
using ZenveZa.ViewModels;
using ZenveZa.Helpers;

namespace ZenveZa
{
    public class OrderListViewModel : SACBaseViewModel
    {
        #region Variables

        private TrulyObservableCollection<InspectionViewModel> _allOrders;
        public TrulyObservableCollection<InspectionViewModel> AllOrders
        {
            get
            {
                return _allOrders ?? (_allOrders = new TrulyObservableCollection<InspectionViewModel>());
            }
            set
            {
                _allOrders = value;
                RaisePropertyChanged(() => AllOrders);
            }
        }

        private UserProfileTable _userProfileModel;

        int _prevInspectionState;
        #endregion

        public OrderListViewModel()
        {
            INavigationParameter navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            // Unboxing needs Parameter to hold an int, as DoHistoryCommand on the landing screen
            // sets it; null or another type throws.
            _prevInspectionState = (int)navigationParameter.Parameter;
            _userProfileModel = new UserProfileTable();
            CheckIfUserExist();
            GetAllOrders();
            AddCommonUI();

        }

        public void AddCommonUI()
        {
            BaseScreenTitle = TextScreenTitle;
            IsRightBtnVisible = false;
            IsBackBtnVisible = true;
        }
        /// <summary>
        /// Replaces the empty placeholder profile with the latest stored one when there is one. The
        /// setter raises every property, so EmailAddress bindings update.
        /// </summary>
        public async void CheckIfUserExist()
        {
            UserProfileTable userDetailModel = await SACTableManipulations.Instance.GetLastestInsertedRecord<UserProfileTable>();
            if (userDetailModel != null)
            {
                UserProfileModel = userDetailModel;
            }
        }
        public UserProfileTable UserProfileModel
        {
            get
            {
                return _userProfileModel;
            }
            set
            {
                _userProfileModel = value;
                RaiseAllPropertiesChanged();
            }
        }

        public string EmailAddress
        {
            get
            {
                return _userProfileModel.EmailAddress;
            }
            set
            {
                _userProfileModel.EmailAddress = value;
                RaisePropertyChanged(() => EmailAddress);
            }
        }

        /// <summary>
        /// Overwrites the mode that the constructor took from Parameter.
        /// </summary>
        public void Init(int aPrevInspState)
        {
            _prevInspectionState = aPrevInspState;
        }

        /// <summary>
        /// Loads rows of both modes, not just pickups, and leaves drafts out. It clears the list
        /// before refilling it, so a reload after a delete adds no duplicates.
        /// </summary>
        public async void GetAllOrders()
        {
            SACCommonUtility.Instance.ShowProgressBar("Common_Progress_Message");
            var tableOrders = await SACTableManipulations.Instance.GetAllData<InspectionsTable>();
            if (AllOrders != null)
            {
                AllOrders.Clear();
            }

            foreach (InspectionViewModel model in ConvertInspectionTableModelToViewModel(tableOrders, this, false))
            {
                if (model.SaveAsDraftStatus != (int)DraftStatus.SaveAsDraft)
                {
                    AllOrders.Add(model);
                }
            }

        }


        public static string TextScreenTitle => "OrderList_Label_Title";

        protected override void DoBackButtonCommand()
        {
            INavigationParameter navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            navigationParameter.ID = _prevInspectionState;
            base.DoBackButtonCommand();
        }

        #region Commands

        MvxCommand<InspectionsTable> _deleteOrderCommand;
        public System.Windows.Input.ICommand DeleteOrderCommand
        {
            get
            {
                _deleteOrderCommand = _deleteOrderCommand ?? new MvxCommand<InspectionsTable>(DoDeleteOrderCommand);
                return _deleteOrderCommand;
            }
        }

        public void DoDeleteOrderCommand(InspectionsTable _inspectionModel)
        {

            // Asks for confirmation with the order's full name quoted; DeleteOrder runs only when
            // the callback's result is true.
            SACCommonUtility.DisplayAlertWithActionAsync(string.Format(this["OrderList_AlertMessage_Delete"] + " \"" + _inspectionModel.FullOrderName + "\" ?"), this["Common_Confirmation_Title"], this["Common_No_Title"], this["Common_Yes_Title"], (result) =>
            {
                if (result)
                {
                    DeleteOrder(_inspectionModel);
                }
            }, null);
        }

        /// <summary>
        /// When the inspection and its photos are deleted, shows a notice and reloads the whole
        /// list. If the delete fails, this method changes nothing.
        /// </summary>
        public async void DeleteOrder(InspectionsTable _inspectionModel)
        {
            if (await DeleteInspectionWithPhotos(_inspectionModel))
            {
                ShowAlert(this["Common_Alert_Title"], this["Order_Message_Deleted"]);
                GetAllOrders();
            }
        }

        #endregion
    }
}
