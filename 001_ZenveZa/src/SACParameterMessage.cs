/*
 * Generic messenger payload with one integer, one string and one object slot, read by subscribers
 * by agreement with the sender.
 */
namespace ZenveZa
{
    using MvvmCross.Plugin.Messenger;

    public class SACParameterMessage : MvxMessage
    {
        public int intParameter { get; set; }

        public string strinParameter { get; set; }

        public object objParameter { get; set; }

        public SACParameterMessage(object sender) : base(sender)
        {
            
        }
    }
}
