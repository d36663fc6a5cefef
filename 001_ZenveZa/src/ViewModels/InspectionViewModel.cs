/*
 * Wraps one inspection record as a bindable row for the order list or the draft list, and turns
 * row actions into calls on the owning list or into navigation. The constructor used decides which
 * parent field is set, so the delete-order action applies only to rows built from an order list
 * and delete-draft only to rows built from a draft list. Most properties read and write straight
 * through to the wrapped record and announce changes on the separate InspectionPropertyChanged
 * event. The edit and detail actions pass the record to the next screen by storing it in the
 * shared navigation parameter before navigating, so the target screen reads it from there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.Messenger;
namespace ZenveZa.ViewModels
{
	public class InspectionViewModel : SACBaseViewModel
	{
		/// <summary>
		/// Raised by RaisePropertyChangedEvent for the record-backed properties; listeners
		/// subscribe here, not to the base PropertyChanged, to hear about those changes.
		/// </summary>
		public event PropertyChangedEventHandler InspectionPropertyChanged;

		/// <summary>
		/// Filled in asynchronously by CheckIfUserExist in the order-list constructor; the
		/// draft-list constructor leaves it unset, so EmailAddress must not be read on draft rows.
		/// </summary>
		UserProfileTable _userProfileModel;
		OrderListViewModel _parent;
		DraftListViewModel _draftListViewModel;
		InspectionsTable _inspectionModel;

		MvxCommand _deleteOrderCommand;
		MvxCommand _deleteDraftCommand;
		MvxCommand _editDraftCommand;
		MvxCommand _orderDetailCommand;
		MvxCommand _sendMailCommand;

		/// <summary>
		/// Starts true, which makes DoOrderDetailCommand start the delivery photo flow; setting it
		/// false sends the detail action to the review screen instead.
		/// </summary>
		bool _isLandingScreen = true;

		public InspectionViewModel(OrderListViewModel _aParent)
		{
			_inspectionModel = new InspectionsTable();
			_userProfileModel = new UserProfileTable();
			// Not awaited: the constructor returns before the stored profile is loaded, and
			// UserProfileModel is set later, raising a change for all properties.
			CheckIfUserExist();
			_parent = _aParent;
		}
		public InspectionViewModel(DraftListViewModel draftListViewModel)
		{
			_inspectionModel = new InspectionsTable();
			_draftListViewModel = draftListViewModel;
		}

		protected void RaisePropertyChangedEvent(string propertyName)
		{
			if (this.InspectionPropertyChanged != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				this.InspectionPropertyChanged(this, e);
			}
		}

        /// <summary>
        /// Takes the most recently stored profile and copies it into the app-wide App.User and
        /// App.IsGeoTagging; if none is stored, nothing changes.
        /// </summary>
        public async void CheckIfUserExist()
		{
			var savedUser = await SACTableManipulations.Instance.GetLastestInsertedRecord<UserProfileTable>();
			if (savedUser != null)
			{
				this.UserProfileModel = savedUser;
				App.User = savedUser;
				App.IsGeoTagging = savedUser.IsGeoTagging;
			}
		}
		public UserProfileTable UserProfileModel
		{
			get { return _userProfileModel; }
			set { _userProfileModel = value; this.RaiseAllPropertiesChanged(); }
		}

		public string EmailAddress
		{
			get { return _userProfileModel.EmailAddress; }
			set
			{
				_userProfileModel.EmailAddress = value;
				RaisePropertyChanged(() => EmailAddress);
			}
		}

		public int InspectionId
		{
			get { return (_inspectionModel.InspectionId); }
			set { _inspectionModel.InspectionId = value; RaisePropertyChangedEvent("InspectionId"); }
		}

		public string OrderId
		{
			get { return (_inspectionModel.OrderId); }
			set { _inspectionModel.OrderId = value; RaisePropertyChangedEvent("OrderId"); }
		}

		public int SaveAsDraftStatus
		{
			get { return (_inspectionModel.SaveAsDraftStatus); }
			set { _inspectionModel.SaveAsDraftStatus = value; RaisePropertyChangedEvent("SaveAsDraftStatus"); }
		}

		public int OrderStatus
		{
			get { return (_inspectionModel.OrderStatus); }
			set { _inspectionModel.OrderStatus = value; RaisePropertyChangedEvent("OrderStatus"); }
		}

		public CarrierInfoTable CarrierInfo
		{
			get { return (_inspectionModel.CarrierInfo); }
			set { _inspectionModel.CarrierInfo = value; RaisePropertyChangedEvent("CarrierInfo"); }
		}

		public List<VehicleInfoTable> VehicleInfo
		{
			get { return (_inspectionModel.VehicleInfo); }
			set { _inspectionModel.VehicleInfo = value; RaisePropertyChangedEvent("VehicleInfo"); }
		}

		public List<InspectionPhotosTable> InspectionPhotos
		{
			// Flattens the photos of every vehicle into one new list, so adding to the returned
			// list adds to no vehicle; VehicleInfo must not be null here.
			get { return (VehicleInfo.SelectMany(s => s.InspectionPhotos).ToList()); }
			set { _inspectionModel.VehicleInfo.Where(i => i.InspectionPhotos == value); RaisePropertyChangedEvent("InspectionPhotos"); }
		}

		public string FullOrderName 
		{
			get { return (_inspectionModel.FullOrderName); }
			set { _inspectionModel.FullOrderName = value; RaisePropertyChangedEvent("FullOrderName"); }
		}

		public int InspectionState
		{
			get { return (_inspectionModel.InspectionState); }
			set { _inspectionModel.InspectionState = value; RaisePropertyChangedEvent("InspectionState"); }
		}

		public bool IsLandingScreen
		{
			get { return (_isLandingScreen ); }
			set { _isLandingScreen = value; RaisePropertyChangedEvent("IsLandingScreen"); }
		}

		public string PDFPath
		{
			get { return (_inspectionModel.PDFPath); }
			set { _inspectionModel.PDFPath = value; RaisePropertyChangedEvent("PDFPath"); }
		}

		#region DeleteOrderCommand
		public System.Windows.Input.ICommand DeleteOrderCommand
		{
			get
			{
				_deleteOrderCommand = _deleteOrderCommand ?? new MvxCommand(DoDeleteOrderCommand);
				return _deleteOrderCommand;
			}
		}

		public void DoDeleteOrderCommand()
		{
			// Passes the whole record, not this wrapper, to the order list's command; valid only
			// on rows built with the OrderListViewModel constructor.
			_parent.DeleteOrderCommand.Execute(this._inspectionModel);
		}
		#endregion

		#region DeleteDraftCommand
		public System.Windows.Input.ICommand DeleteDraftCommand
		{
			get
			{
				_deleteDraftCommand = _deleteDraftCommand ?? new MvxCommand(DoDeleteDraftCommand);
				return _deleteDraftCommand;
			}
		}

		public void DoDeleteDraftCommand()
		{
			// Same as the order delete, but routed to the draft list; valid only on rows built
			// with the DraftListViewModel constructor.
			_draftListViewModel.DeleteDraftCommand.Execute(this._inspectionModel);
		}
		#endregion

		#region EditDraftCommand
		public System.Windows.Input.ICommand EditDraftCommand
		{
			get
			{
				_editDraftCommand = _editDraftCommand ?? new MvxCommand(DoEditDraftCommand);
				return _editDraftCommand;
			}
		}

		public void DoEditDraftCommand()
		{
			var nav = Mvx.IoCProvider.Resolve<INavigationParameter>();
			// The string flag is set on the record itself before it is shared, so the next screen
			// sees edit mode.
			_inspectionModel.IsEditMode = "true";
			nav.Parameter = _inspectionModel;
			// Example: a Delivery draft with one vehicle goes to the vehicle list; a draft that is
			// neither Pickup nor Delivery and has one vehicle or none goes straight to photo
			// upload.
			if (_inspectionModel.OrderStatus == (int)InspectionStatus.Pickup)
			{
				this.navigationSVC.Navigate<VehicleListViewModel>();
			}
			else if ((_inspectionModel.VehicleInfo != null && _inspectionModel.VehicleInfo.Count > 1)
				|| _inspectionModel.OrderStatus == (int)InspectionStatus.Delivery)
			{
				this.navigationSVC.Navigate<VehicleListViewModel>();
			}
			else
			{
				this.navigationSVC.Navigate<DUploadPhotoViewModel>();
			}
		}
		#endregion

		#region OrderDetailCommand
		public System.Windows.Input.ICommand OrderDetailCommand
		{
			get
			{
				_orderDetailCommand = _orderDetailCommand ?? new MvxCommand(DoOrderDetailCommand);
				return _orderDetailCommand;
			}
		}
		public void DoOrderDetailCommand()
		{
			if (this.IsLandingScreen)
			{
				var nav = Mvx.IoCProvider.Resolve<INavigationParameter>();
                // Moves the record to PendingDelivery and the delivery inspection type before
                // sharing it, so the next screen starts a delivery inspection on this same record.
                _inspectionModel.OrderStatus = (int)InspectionStatus.PendingDelivery;
				this.InspectionState = (int)InspectionTypes.Delivery;
				nav.Parameter = _inspectionModel;

				// Two or more vehicles open the list to pick one; one vehicle or a null list opens
				// photo upload directly.
				if (_inspectionModel.VehicleInfo != null && _inspectionModel.VehicleInfo.Count > 1)
				{
					this.navigationSVC.Navigate<VehicleListViewModel>();
				}
				else
				{
					this.navigationSVC.Navigate<DUploadPhotoViewModel>();
				}
			}
            else
            {
                var reviewParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
                reviewParameter.Parameter = _inspectionModel;

                // The review screen receives a dictionary holding the record under "inspection"
                // and showFooter set to false, which is the last value placed in the shared
                // parameter before navigating.
                var navParameters = new Dictionary<string, object>();
                navParameters.Add("inspection", _inspectionModel);
                navParameters.Add("showFooter", false);
                reviewParameter.Parameter = navParameters;
                this.navigationSVC.Navigate<ReviewViewModel>();
                return;
            }
		}
		#endregion

		#region SendMailCommand
		public System.Windows.Input.ICommand SendMailCommand
		{
			get
			{
                _sendMailCommand = _sendMailCommand ?? new MvxCommand(DoSendMailCommand);
				return _sendMailCommand;
			}
		}
		public void DoSendMailCommand()
		{
			// Publishes a reload message that carries this view model and the record's PDF path to
			// subscribers of SACReloadScreen.
			SACReloadScreen reloadScreen = new SACReloadScreen(this);
			reloadScreen.Parameter = _inspectionModel.PDFPath;
			Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish<SACReloadScreen>(reloadScreen);
		}
		#endregion
	}
}
