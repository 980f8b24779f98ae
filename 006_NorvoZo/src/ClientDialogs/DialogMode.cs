using System;

namespace ClientDialogs
{
    /// <summary>The parts of the spell check dialog a state sent to the client holds.</summary>
    [Flags]
    internal enum DialogMode
    {
        TextArea = 1,
        Dictionaries = 2,
        Suggestions = 4,
        DictionaryState = 8,
        Status = 16,
        Buttons = 32,
        All = TextArea | Dictionaries | Suggestions | DictionaryState | Status | Buttons,
        Full = All
    }
}
