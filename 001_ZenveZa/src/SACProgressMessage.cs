/*
 * Messenger payload with a text and a flag telling subscribers whether to show it.
 */
namespace ZenveZa
{
    using MvvmCross.Plugin.Messenger;

    public class SACProgressMessage : MvxMessage
    {
        public string Message { get; set; }

        public bool WantToShow { get; set; }

        public SACProgressMessage(object sender) : base(sender)
        {
        }
    }
}
