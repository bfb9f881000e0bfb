/*
 * Immutable pair of text and MessageIcon, set once in the constructor and exposed through
 * getter-only properties.
 */
using FenbeDor.IVUS.Client.Views;

namespace FenbeDor.IVUS.Client
{
    public class ToastMsg
    {
        public ToastMsg(string message, MessageIcon icon)
        {
            Message = message;
            Icon = icon;
        }

        public string Message { get; }
        public MessageIcon Icon { get; }
    }
}
