/*
 * MvvmCross messenger payload carrying a text and a flag telling subscribers whether to show it.
 */
namespace ZenveZa
{
    using MvvmCross.Plugin.Messenger;

    public class ProgressMessage : MvxMessage
    {
        public string Message { get; set; }

        public bool WantToShow { get; set; }

        public ProgressMessage(object sender) : base(sender)
        {
        }
    }
}
