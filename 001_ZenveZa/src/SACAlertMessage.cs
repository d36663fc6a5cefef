/*
 * Messenger payload with a title and text; when the sender is an SACBaseViewModel it is kept, so a
 * subscriber can later call CloseScreen to raise closeScreen with that view model.
 */
namespace ZenveZa
{
    using System;
    using MvvmCross.Navigation;
    using MvvmCross.Plugin.Messenger;
    using MvvmCross.ViewModels;

    public class SACAlertMessage : MvxMessage
    {
        public SACBaseViewModel BaseViewModel;
        public string Title { get; set; }

        public string Message { get; set; }

        public SACAlertMessage(object sender) : base(sender) {
            if (sender is SACBaseViewModel) {
                BaseViewModel = (SACBaseViewModel)sender;
            }
        }

        public event EventHandler<SACBaseViewModel> closeScreen;
        public void CloseScreen()
        {
            // Nothing is raised unless a handler is attached and the sender was an
            // SACBaseViewModel.
            if ((closeScreen != null) && (BaseViewModel != null))
            {
                closeScreen(this, BaseViewModel);
            }
        }
    }
}
