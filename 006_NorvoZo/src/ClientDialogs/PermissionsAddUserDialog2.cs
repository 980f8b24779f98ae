/*
 * Runs a client-side dialog for building a list of user names. The client sends selection changes,
 * typed text and picks from a registered-users list, and each handler updates fields held on the
 * server. Each handler then pushes back only the parts of the state it changed, through
 * InvalidateDialogState. PermissionParts flags choose which values DialogState fills in, and
 * values that were not requested are null. InvokeClientDialog sends the full state once, using
 * All.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
	internal class PermissionsAddUserDialog2 : ClientDialog
	{
		/// <summary>
		/// Flags are combined with | to request several parts at once; All sets every defined bit,
		/// so passing it yields the full state.
		/// </summary>
		[System.Flags]
		private enum PermissionParts
		{
			Modified = 1,
			Index = 2,
			UserName = 4,
			Users = 8,
			SelectedIndex = 16,
			SelectedUserName = 32,
			AvailableUsers = 64,
			CanAddUser = 128,
			All = 0xFFFF,
			Everything = 0xFFFF
		}

		public PermissionsAddUserDialog2(CommandSender commandSender, NorvoZo.ServerVisualisation.TextViewGenerator textViewGenerator, IEnumerable<string> newlyAddedUsers, IEnumerable<string> registeredUsers, bool hideRegisteredUsersView = true)
			: base(commandSender, HTMLDialogType.PermissionsAddUserDialog)
		{
			this.textViewGenerator = textViewGenerator;
			// Both lists are sorted only here, with the default string comparer; names added later
			// are appended at the end, not inserted in order.
			this.m_newlyAddedUsers = newlyAddedUsers.OrderBy(name => name).ToList();
			this.m_registeredUsers = registeredUsers.OrderBy(name => name).ToList();
			this.m_hideRegisteredUsersView = hideRegisteredUsersView;
		}

		public PermissionsAddUserDialog2(CommandSender commandSender, NorvoZo.ServerVisualisation.TextViewGenerator textViewGenerator) :
			this(commandSender, textViewGenerator, new string[] { }, new string[] { })
		{
		}

		/// <summary>
		/// The flag passed is m_userNamesHaveChanged, which becomes true after the first successful
		/// add or remove and is never reset.
		/// </summary>
		ClientDialog.DialogItem ButtonRemove
		{
			get { return new DialogItem(null, m_userNamesHaveChanged); }
		}

		ClientDialog.DialogItem ButtonAdd
		{
			get { return new DialogItem(null, (m_tbxUserName.Length > 0)); }
		}

		/// <summary>
		/// True while there is a selection; RemoveSelectedUser sets the index to -1 once the list
		/// is empty.
		/// </summary>
		ClientDialog.DialogItem ButtonAddSelectedUser
		{
			get { return new DialogItem(null, (m_indexOfSelectedItem > -1)); }
		}

		public string[] Users
		{
			get
			{
				return m_newlyAddedUsers.ToArray();
			}
		}

		private readonly NorvoZo.ServerVisualisation.TextViewGenerator textViewGenerator;
		private readonly List<string> m_newlyAddedUsers;
		private readonly List<string> m_registeredUsers;
		private bool m_userNamesHaveChanged;
		private readonly bool m_hideRegisteredUsersView;
		private string m_tbxUserName = "";
		/// <summary>
		/// -1 means no selection; otherwise this is a position in m_newlyAddedUsers.
		/// </summary>
		private int m_indexOfSelectedItem = -1;

		public void SelectUserIndex(Dictionary<string, object> data)
		{
			try
			{
				// Unboxing throws if the key is missing or the value is not a boxed int, and the
				// empty catch then leaves the selection unchanged and sends nothing. On success
				// only the Index part, the add-selected button, is sent.
				m_indexOfSelectedItem = (int)data["index"];
				InvalidateDialogState(PermissionParts.Index);
			}
			catch
			{
			}
		}

		public void SetUserName(Dictionary<string, object> data)
		{
			try
			{
				m_tbxUserName = (string)data["userName"];
				// UserName maps to buttonAdd in DialogState, so only the add button's state goes
				// back, not the text itself.
				InvalidateDialogState(PermissionParts.UserName);
			}
			catch
			{
			}
		}

		public void RemoveSelectedUser()
		{
			// Indexes out of range, including -1, are ignored.
			if (m_indexOfSelectedItem < 0 || m_indexOfSelectedItem >= m_newlyAddedUsers.Count) { return; }

			m_newlyAddedUsers.RemoveAt(m_indexOfSelectedItem);
			m_userNamesHaveChanged = true;

			// Keeps the selection at the same position or moves it to the new last item. With
			// three names and index 2 removed, Count-1 is 1, so the index becomes 1. Removing the
			// only name gives -1.
			m_indexOfSelectedItem = System.Math.Min(m_newlyAddedUsers.Count - 1, m_indexOfSelectedItem);
			InvalidateDialogState(PermissionParts.Modified | PermissionParts.Index | PermissionParts.Users | PermissionParts.SelectedIndex);
		}

		public void AddTypedUser()
		{
			// Input of only whitespace adds nothing; "  ann " is stored as "ann".
			string userName = m_tbxUserName.Trim();
			if (userName.Length == 0) { return; }

			if (!TryAddUser(userName)) { return; }

			// The box is cleared only on success, so a duplicate leaves the typed text in place.
			m_tbxUserName = "";
			InvalidateDialogState(PermissionParts.Modified | PermissionParts.UserName | PermissionParts.Users | PermissionParts.SelectedIndex | PermissionParts.SelectedUserName);
		}

		/// <summary>
		/// Adds a user name.
		/// </summary>
		/// <param name="userName">Name of the user to be added.</param>
		/// <returns>False if the user name has not been added because it is already defined.</returns>
		public bool TryAddUser(string userName)
		{
			// An exact, case-sensitive match against the newly added list only; registered users
			// are not checked here.
			if (m_newlyAddedUsers.Contains(userName))
			{
				global::Dialogs.DialogWindow.SendMessage(NorvoZo.Web.Server.Process.Properties.Resources.PERMISSIONSADDUSER_DLG_MSG_USER_ALREADY_DEFINED_CAPTION, NorvoZo.Web.Server.Process.Properties.Resources.PERMISSIONSADDUSER_DLG_MSG_USER_ALREADY_DEFINED, m_commandSender);
				return false;
			}
			m_newlyAddedUsers.Add(userName);
			m_userNamesHaveChanged = true;
			return true;
		}

		public void AddRegisteredUser(Dictionary<string, object> data)
		{
			string userName;
			try
			{
				// Unlike AddTypedUser, this name is not trimmed and the typed text is left
				// untouched.
				userName = (string)data["userName"];
			}
			catch (System.Exception ex)
			{
				System.Console.WriteLine("{0} in PermissionsAddUserdialog.AddRegisteredUserName: {1}", ex.GetType().Name, ex.Message);
				return;
			}
			if (!TryAddUser(userName)) { return; }

			InvalidateDialogState(PermissionParts.Modified | PermissionParts.Users | PermissionParts.SelectedIndex);
		}

		private object DialogState(PermissionParts whichState = PermissionParts.All)
		{
			// Each flag selects one value, but the value names differ from the flag names:
			// Modified sends the remove button and SelectedUserName sends the text box content.
			var buttonAdd = whichState.HasFlag(PermissionParts.UserName) ? ButtonAdd : null;
			var buttonRemove = whichState.HasFlag(PermissionParts.Modified) ? ButtonRemove : null;
			var buttonAddSelectedUser = whichState.HasFlag(PermissionParts.Index) ? ButtonAddSelectedUser : null;
			var newUserNames = whichState.HasFlag(PermissionParts.Users) ? m_newlyAddedUsers : null;
			var registeredUsers = whichState.HasFlag(PermissionParts.AvailableUsers) ? m_registeredUsers : null;
			int? tbxIndex = whichState.HasFlag(PermissionParts.SelectedIndex) ? m_indexOfSelectedItem : (int?)null;
			string tbxContent = whichState.HasFlag(PermissionParts.SelectedUserName) ? m_tbxUserName : null;
			bool? hideRegisteredUsersView = whichState.HasFlag(PermissionParts.CanAddUser) ? m_hideRegisteredUsersView : (bool?)null;

			return new
			{
				buttonAdd,
				buttonRemove,
				buttonAddSelectedUser,
				newUserNames,
				registeredUsers,
				tbxIndex,
				tbxContent,
				hideRegisteredUsersView
			};
		}

		private void InvalidateDialogState(PermissionParts whichState)
		{
			m_commandSender.SendHTMLDialogState(m_dialogType, DialogState(whichState));
		}

		protected override void ApplyDialogState(Dictionary<string, object> data)
		{
			try
			{
				DialogResult = (bool)data["dialogResult"];
			}
			catch
			{
			}
		}

		protected override void InvokeClientDialog()
		{
			InvokeClientDialog(DialogState(PermissionParts.All));
		}
	}
}
