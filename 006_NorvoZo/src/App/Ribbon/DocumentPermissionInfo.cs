/*
 * Immutable holder that pairs a document-permissions value with an allowed flag; both are set once
 * in the constructor, because the property setters are private.
 */
namespace App.Ribbon
{
    internal class DocumentPermissionInfo
    {
        private bool isAllowed;
        private NorvoZo.Web.Server.DocumentPermissionsProperty permissions;
        /// <summary>
        /// Stores both arguments exactly as given; a null permissions value is accepted and kept.
        /// </summary>
        public DocumentPermissionInfo(NorvoZo.Web.Server.DocumentPermissionsProperty permissions, bool isAllowed)
        {
            this.Permissions = permissions;
            this.IsAllowed = isAllowed;
        }

        public bool IsAllowed
        {
            get
            {
                return this.isAllowed;
            }
            private set
            {
                this.isAllowed = value;
            }
        }

        public NorvoZo.Web.Server.DocumentPermissionsProperty Permissions
        {
            get
            {
                return this.permissions;
            }
            private set
            {
                this.permissions = value;
            }
        }
    }   
}
