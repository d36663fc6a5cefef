/*
 * Messenger payload that hands a location holder, or an error text, to subscribers.
 */
namespace ZenveZa
{
    using MvvmCross.Plugin.Messenger;

    public class SACLocationMessage : MvxMessage
    {
        public SACLocationUtility locationModel { get; set; }

        public string ErrorString { get; set; }

        public SACLocationMessage(object sender) : base(sender)
        {
        }
    }
}
