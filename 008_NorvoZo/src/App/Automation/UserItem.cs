/*
 * Holds one entry of the permission user list: a user name, an optional display name, a group
 * flag, and the editable region currently tied to that user.
 */
using System.Windows.Controls;

namespace App.Automation
{
    internal class UserItem
    {
        private string _userName;

        private string _displayName;
        private bool _isGroupItem;
        private NorvoZo.EditableRegion _region;

        internal UserItem(string _userName)
        {
            UserName = _userName;
        }

        internal string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        internal string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        internal bool IsGroupItem
        {
            get { return _isGroupItem; }
            set { _isGroupItem = value; }
        }

        /// <summary>
        /// RibbonPermissionsTab sets this when the user's checkbox becomes checked for a region,
        /// and clears it to null when the checkbox is unchecked.
        /// </summary>
        internal NorvoZo.EditableRegion Region
        {
            get { return _region; }
            set { _region = value; }
        }

        /// <summary>
        /// Returns UserName, not DisplayName, so any list that shows the object directly shows the
        /// raw name.
        /// </summary>
        public override string ToString()
        {
            return UserName;
        }
    }
}
