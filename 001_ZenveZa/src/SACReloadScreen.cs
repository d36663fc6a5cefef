/*
 * Messenger payload carrying a date string and a parameter string for a screen reload request.
 */
namespace ZenveZa
{
    using MvvmCross.Plugin.Messenger;
    using ZenveZa.ViewModels;

    public class SACReloadScreen : MvxMessage
    {
        public string date { get; set; }

        public string Parameter { get; set; }

        public SACReloadScreen(object sender) : base(sender)
        {
        }
    }
}
