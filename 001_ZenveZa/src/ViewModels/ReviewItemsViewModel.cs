/*
 * Supplies the review screen with label text looked up by key, placeholders that depend on whether
 * the order is at pickup, and a date field that warns about old dates. The inspection record is
 * taken from the shared navigation parameter at construction, either inside a dictionary under
 * "inspection" or as the record itself. Several members read its OrderStatus, so a record must
 * have been shared before this view model is built.
 */
using System;
using System.Collections.Generic;
using MvvmCross;

namespace ZenveZa.ViewModels
{
	public class ReviewItemsViewModel : SACBaseViewModel
	{
		InspectionsTable _inspectionModel;
		string _dateValue;
		bool _isAlertShown;

		public ReviewItemsViewModel()
		{
			// Accepts two shapes: a dictionary, as built by the order detail action, or a bare
			// InspectionsTable; a dictionary without the "inspection" key throws
			// KeyNotFoundException, and any other value leaves the record null.
			var navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
			var parameters = navigationParameter.Parameter as Dictionary<string,object>;
			if(parameters != null)
			{
				_inspectionModel = parameters["inspection"] as InspectionsTable;
			}

			if (navigationParameter.Parameter != null && navigationParameter.Parameter is InspectionsTable)
			{
				_inspectionModel = navigationParameter.Parameter as InspectionsTable;
			}
		}

		public string MessageEmailNotConfigured
		{
			get { return this["Review_NoEmailAlert_Message"]; }
		}

		public string LabelOrderIdTitle
		{
			get { return this["UserInfo_Label_OrderIdTitle"]; }
		}
		public string LabelUserNameTitle
		{
			get { return this["UserInfo_Label_UserNameTitle"];}
		}

		public string LabelUserEmailTitle
		{
			get { return this["UserInfo_Label_UserEmailTitle"]; }
		}

		public string LabelUserInfoTitle
		{
			get { return this["UserInfo_Label_UserInfoTitle"]; }
		}

		public string LabelPickupTitle
		{
			get { return this["Landing_Label_PickupTitle"]; }
		}

		public string LabelDeliveryTitle
		{
			get { return this["Landing_Label_DeliveryTitle"]; }
		}

		public string LabelPickupDate
		{
			get { return this["Carrier_Label_PickupDate"]; }
		}

		public string LabelEDeliveryDateTitle
		{
			get { return this["Carrier_Label_EDeliveryDate"]; }
		}

		public string TextFieldPlaceHolderRequired
		{
			get { return this["Common_TextFieldPlaceHolder_Required"]; }
		}

		public string TextFieldPlaceHolderConditional
		{
			// Pickup orders show the required placeholder; every other status shows the optional
			// one.
			get { return (_inspectionModel.OrderStatus != (int)InspectionStatus.Pickup ? this["Carrier_TextFieldPlaceHolder_Optional"] : this["Common_TextFieldPlaceHolder_Required"]); }
		}

		public string DateValue
		{
			
			get { return _dateValue;}
			set
			{
				_dateValue = value;
				// The date is checked only when the order is not at pickup; a null value skips the
				// check, while a string DateTime.Parse cannot read throws before the change is
				// raised.
				if (_dateValue != null && _inspectionModel.OrderStatus != (int)InspectionStatus.Pickup)
				{
					var date = DateTime.Parse(_dateValue);
					if (date < DateTime.Now)
					{
						// Example: a date five days ago gives 5 > 3 and shows the alert unless
						// IsAlertShown is true; a date two days ago, or any future date, shows
						// none.
						if ((DateTime.Now - date).TotalDays > 3 && !IsAlertShown)
						{
							ShowAlert(this["Common_Alert_Title"], this["Carrier_AlertMessage_DeliveryDate"]);
						}
					}
				}
				RaisePropertyChanged(() => DateValue);
			}
		}

		public string LabelDateTitle
		{
            // Follows the placeholder rule: Pickup uses the Carrier_Label_EDeliveryDate text, all
            // other statuses the delivery date label.
            get { return (_inspectionModel.OrderStatus != (int)InspectionStatus.Pickup ? this["Carrier_Label_DeliveryDate"] : this["Carrier_Label_EDeliveryDate"]); }
		}

		public string LabelContactNumber
		{
			get { return this["Carrier_Label_ContactNumber"]; }
		}

		public string LabelDriverName
		{
			get { return this["Carrier_Label_DriverName"]; }
		}

		public string LabelCarrierName
		{
			get { return this["Carrier_Label_CarrierName"]; }
		}

		public string LabelCarrierTitle
		{
			get { return this["Carrier_Label_CarrierTitle"]; }
		}

		public string LabelVehicleTitle
		{
			get { return this["Vehicle_Label_VehicleTitle"]; }
		}

		public string LabelMakeTitle
		{
			get { return this["Vehicle_Label_MakeTitle"]; }
		}

		public string LabelModelTitle
		{
			get { return this["Vehicle_Label_ModelTitle"]; }
		}
		public string PDFLabelInitialInspTitle
		{
			get { return this["PDF_Lable_InitialInspTitle"]; }
		}
		public string PlaceHolderEnterNote
		{
			// Unlike the other texts, this one is fixed and not looked up by key.
			get { return "Note"; }
		}
		/// <summary>
		/// Only read in this class, to suppress the old-date alert; nothing here sets it.
		/// </summary>
		public bool IsAlertShown
		{
			get { return _isAlertShown; }
			set { _isAlertShown = value; RaisePropertyChanged("IsAlertShown"); }
		}
	}
}
