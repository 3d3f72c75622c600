/*
 * Event arguments that carry a single mutable text message.
 */
using System;

namespace HotFolder
{
    public class StringEventArgs : EventArgs
    {
        public StringEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
