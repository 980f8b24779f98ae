/*
 * Pairs an HTML dialog type with a dictionary of named values for that dialog. Both are set once
 * in the constructor and cannot be replaced afterwards because the setters are private. The
 * dictionary is kept by reference, so changes made through Data also change the caller's
 * dictionary.
 */
using System.Collections.Generic;

namespace App.Overlays
{
    internal class DialogRequest
    {
        private NorvoZo.Web.Server.HTMLDialogType _dialogType;
        private Dictionary<string, object> _dictionary;

        public DialogRequest(NorvoZo.Web.Server.HTMLDialogType dialogType, Dictionary<string, object> dictionary)
        {
            DialogType = dialogType;
            Data = dictionary;
        }

        public NorvoZo.Web.Server.HTMLDialogType DialogType
        {
            get
            {
                return _dialogType;
            }
            private set
            {
                _dialogType = value;
            }
        }

        public Dictionary<string, object> Data
        {
            get
            {
                return _dictionary;
            }
            private set
            {
                _dictionary = value;
            }
        }
    }
}
