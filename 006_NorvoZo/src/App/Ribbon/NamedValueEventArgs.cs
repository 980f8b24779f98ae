/*
 * Carries a string key and a string value to event handlers; both are set at construction and are
 * read-only afterwards.
 */
using System;

namespace App.Ribbon
{
    internal class NamedValueEventArgs : EventArgs
    {
        public NamedValueEventArgs(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key
        {
            get; private set;
        }

        public string Value
        {
            get; private set;
        }
    }
}
