/*
 * Event arguments whose only payload is a key string.
 */
using System;

namespace Monetization.ViewModels
{
    public class EnterKeyClickedEventArgs : EventArgs
    {
        public EnterKeyClickedEventArgs(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
