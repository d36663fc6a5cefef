using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;

namespace ZenveZa
{
    /// <summary>
    /// The user's profile: the first screen for a new user, and Settings from the landing menu for
    /// a returning one. It edits the latest saved UserProfileTable, or a new one.
    /// </summary>
    public class UserProfileViewModel : SACBaseViewModel
    {
        UserProfileTable _userProfileModel;
        bool _isNewUser;

        public UserProfileViewModel()
        {
            _isNewUser = !Helpers.Settings.UserAvailable;
            _userProfileModel = new UserProfileTable();
            AddCommonUI();
            LoadSavedProfile();
        }

        public void AddCommonUI()
        {
            BaseScreenTitle = TextScreenTitle;
            IsRightBtnVisible = false;
            IsBackBtnVisible = !IsNewUser;
        }

        /// <summary>
        /// async void: the fields fill once the latest stored profile is read. A new user keeps the
        /// empty profile, whose geo-tagging default becomes the app's setting.
        /// </summary>
        public async void LoadSavedProfile()
        {
            var savedUser = await SACTableManipulations.Instance.GetLastestInsertedRecord<UserProfileTable>();
            if (savedUser != null)
            {
                _userProfileModel = savedUser;
            }
            App.IsGeoTagging = _userProfileModel.IsGeoTagging;
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// True until a profile has been saved once; feedback is offered only when this is false.
        /// </summary>
        public bool IsNewUser
        {
            get { return _isNewUser; }
            set
            {
                _isNewUser = value;
                RaisePropertyChanged(() => IsNewUser);
            }
        }

        public string TextScreenTitle => IsNewUser ? "Profile_Label_ScreenTitle" : "Profile_Label_ScreenTitleSetting";

        public string LabelProfileTitle => this["Profile_Label_ProfileTitle"];

        public string LabelGeneralTitle => this["Profile_Label_GeneralTitle"];

        public string LabelFirstNameTitle => this["Profile_Label_FirstName"];

        public string LabelLastNameTitle => this["Profile_Label_LastName"];

        public string LabelEmailAddressTitle => this["Profile_Label_EmailAddress"];

        public string LabelGeoTaggingTitle => this["Profile_Label_GeoTagging"];

        public string ButtonGetStartedTitle => this["Profile_Button_GetStarted"];

        public string ButtonFeedbackTitle => this["Profile_Button_Feedback"];

        public string FirstName
        {
            get { return _userProfileModel.FirstName; }
            set
            {
                _userProfileModel.FirstName = value;
                RaisePropertyChanged(() => FirstName);
            }
        }

        public string LastName
        {
            get { return _userProfileModel.LastName; }
            set
            {
                _userProfileModel.LastName = value;
                RaisePropertyChanged(() => LastName);
            }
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

        ICommand _getGeoTagCommand;
        public ICommand GetGeoTagCommand
        {
            get
            {
                _getGeoTagCommand = _getGeoTagCommand ?? new MvxCommand(DoGetGeoTagCommand);
                return _getGeoTagCommand;
            }
        }

        /// <summary>
        /// Turns geo-tagging on or off. UserChangedGeoAccess writes it to the saved user at once;
        /// for a new user it is kept on the profile until the save.
        /// </summary>
        public void DoGetGeoTagCommand()
        {
            var geoTagging = !IsGeoTagging;
            UserChangedGeoAccess(geoTagging);
            _userProfileModel.IsGeoTagging = geoTagging;
            RaisePropertyChanged(() => IsGeoTagging);
        }

        ICommand _saveProfileCommand;
        public ICommand SaveProfileCommand
        {
            get
            {
                _saveProfileCommand = _saveProfileCommand ?? new MvxAsyncCommand(DoSaveProfileCommand);
                return _saveProfileCommand;
            }
        }

        /// <summary>
        /// Checks the names with ProfileValidator, then inserts or updates the profile. A new user
        /// goes on to the landing screen, a returning one is told the profile was saved.
        /// </summary>
        public async Task DoSaveProfileCommand()
        {
            var validator = new ProfileValidator();
            if (!validator.Validate(_userProfileModel))
            {
                ShowAlert(validator.Title, validator.ErrorMessage);
                return;
            }

            ShowProgressBar("Common_Progress_Message");
            var savedRows = _userProfileModel.Id == 0
                ? await SACTableManipulations.Instance.InsertData(_userProfileModel)
                : await SACTableManipulations.Instance.UpdateData(_userProfileModel);
            DissmissProgressBar();
            if (savedRows == 0)
            {
                return;
            }

            App.User = _userProfileModel;
            App.IsGeoTagging = _userProfileModel.IsGeoTagging;
            Helpers.Settings.UserAvailable = true;
            if (IsNewUser)
            {
                IsNewUser = false;
                await navigationSVC.Navigate<LandingViewModel>();
                await navigationSVC.Close(this);
            }
            else
            {
                ShowAlert("Common_Message_Title", "Profile_Saved");
            }
        }
    }
}
