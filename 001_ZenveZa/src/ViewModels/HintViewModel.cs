using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using ZenveZa.Helpers;

namespace ZenveZa.ViewModels
{
    /// <summary>
    /// Shows which spot of the vehicle to photograph next. The photo screen passes the spot as the
    /// navigation parameter; capture hands it back through LocationNavigationParameter, so the
    /// photo screen opens the camera for it when it appears again.
    /// </summary>
    public class HintViewModel : SACBaseViewModel
    {
        int _locationType;

        public HintViewModel()
        {
            var navigationParameter = Mvx.IoCProvider.Resolve<INavigationParameter>();
            if (navigationParameter.Parameter is int)
            {
                _locationType = (int)navigationParameter.Parameter;
            }
            // The photo screen has read the shared message by now; clearing it keeps a
            // "CaptureNext" left by the note screen from opening a hint again when the photo
            // screen reappears, whether the user captures or goes back.
            RemoveNavigationMessage();
            AddCommonUI();
        }

        public void AddCommonUI()
        {
            BaseScreenTitle = LocationName;
            IsRightBtnVisible = false;
            IsBackBtnVisible = true;
        }

        public int LocationType => _locationType;

        /// <summary>
        /// The spot's label, e.g. "Hood"; empty for a number that is no spot.
        /// </summary>
        public string LocationName => SACLocationTypes.GetStringValue((EnumLocationTypes)_locationType);

        /// <summary>
        /// The prompt for the close-up of the spot.
        /// </summary>
        public string LocationDescription => SACLocationTypes.GetDescriptionValue((EnumLocationTypes)_locationType);

        ICommand _captureCommand;
        public ICommand CaptureCommand
        {
            get
            {
                _captureCommand = _captureCommand ?? new MvxCommand(DoCaptureCommand);
                return _captureCommand;
            }
        }

        public void DoCaptureCommand()
        {
            Mvx.IoCProvider.Resolve<LocationNavigationParameter>().LocationType = _locationType;
            navigationSVC.Close(this);
        }
    }
}
