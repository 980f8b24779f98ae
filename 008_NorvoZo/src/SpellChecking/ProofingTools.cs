/*
 * Backs the spell-check dialog's buttons. Each SuggestionButton owns a WPF Button and a kind; its
 * click handlers forward to the SuggestionController and the SpellCheckDialog, and its two Active
 * setters add it to or remove it from the controller's button lists. The Handle methods test the
 * current kind first: a Delete button deletes, and an UndoEdit button moves to the next word
 * (except on ignore-all), whatever action the button was wired to. SuggestionButtonCollection is a
 * typed list whose AddRange does nothing while locked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using NorvoZo;
using NorvoZo.WPF.Proofing;


namespace SpellChecking
{
	internal sealed class SuggestionButton
	{
		/// <summary>
		/// Current behavior kind; DefaultKind keeps the kind given at construction so it can be
		/// restored when the button leaves the suggestion list.
		/// </summary>
		internal ButtonType ButtonKind;
		private bool _isIgnoreActive, _isSuggestionActive;
		internal SuggestionController Controller;
		internal NorvoZo.WPF.Proofing.ButtonType DefaultKind;
		internal string ContentText = "Button";
		internal bool IsDefault, IsHidden;
		internal Button ViewButton;
		internal SpellCheckDialog Dialog;
		private System.Resources.ResourceManager _resourceManager;

		internal SuggestionButton(ButtonType kind)
		{
			ButtonKind = kind;
			DefaultKind = kind;
			ViewButton = new Button();
			ViewButton.Content = ContentText;
			ViewButton.MinWidth = 75;
			ViewButton.MinHeight = 23;
			// A NaN width lets the button size to its content, but never narrower than 75.
			ViewButton.Width = double.NaN;

			_resourceManager = new System.Resources.ResourceManager(
				typeof(ObteZoCore));

			// Each size change lays out the dialog's buttons again, so Dialog must be set before
			// the button is measured.
			ViewButton.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
		}

		internal bool IsSuggestionActive
		{
			get
			{
				return _isSuggestionActive;
			}

			// Keeps membership in Controller.SuggestionButtons matching the flag; with no
			// Controller, only the flag changes. Leaving the list restores the default text,
			// enabled state and kind.
			set
			{
				if (Controller != null)
				{
					bool isOnProofingTools =
						Controller.SuggestionButtons.Contains(this);

					if (value == true)
					{
						if (isOnProofingTools == false)
							Controller.SuggestionButtons.Add(this);
					}
					else
					{
						if (isOnProofingTools == true)
						{
							Controller.SuggestionButtons.Remove(this);
							ViewButton.Content = ContentText;
							ViewButton.IsEnabled = true;
							ButtonKind = DefaultKind;
						}
					}
				}

				_isSuggestionActive = value;
			}
		}

		internal bool IsIgnoreActive
		{
			get
			{
				return _isIgnoreActive;
			}

			// Same list sync as IsSuggestionActive, against Controller.IgnoreButtons, but without
			// resetting the button.
			set
			{
				if (Controller != null)
				{
					bool isOnProofingTools =
						Controller.IgnoreButtons.Contains(this);

					if (value == true)
					{
						if (isOnProofingTools == false)
							Controller.IgnoreButtons.Add(this);
					}
					else
					{
						if (isOnProofingTools == true)
							Controller.IgnoreButtons.Remove(this);
					}
				}

				_isIgnoreActive = value;
			}
		}

		internal void OnDefaultClick(object sender, EventArgs e)
		{
			HandleDefault();
		}

		internal void OnAlternateClick(object sender, EventArgs e)
		{
			HandleAlternate();
		}

		internal void OnIgnoreClick(object sender, EventArgs e)
		{
			HandleIgnore();
		}

		internal void OnReplaceClick(object sender, EventArgs e)
		{
			HandleReplace();
		}

		internal void OnReplaceAllClick(object sender, EventArgs e)
		{
			HandleReplaceAll();
		}

		internal void OnIgnoreAllClick(object sender, EventArgs e)
		{
			HandleIgnoreAll();
		}

		internal void OnCloseClick(object sender, EventArgs e)
		{
			// Ends the check first. The dialog closes only if closing isn't suppressed and no word
			// is pending, and SuppressClose is cleared afterward, so a suppression lasts for one
			// click.
			Controller.EndCheck();

			if (Dialog.SuppressClose == false &&
				Controller.PendingWord == null)
			{
				Dialog.Close();
			}

			Dialog.SuppressClose = false;
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			Dialog.ArrangeButtons();
		}

		void HandleDefault()
		{
			if (ButtonKind == ButtonType.Delete)
				Controller.Delete();
			else if (ButtonKind == ButtonType.UndoEdit)
			{
				Dialog.CheckNext();
				Controller.SpellChecker.isHighlighted = false;
			}
			else
				Controller.ExecuteDefaultAction();
		}

		void HandleAlternate()
		{
			if (ButtonKind == ButtonType.Delete)
				Controller.Delete();
			else if (ButtonKind == ButtonType.UndoEdit)
			{
				Dialog.CheckNext();
				Controller.SpellChecker.isHighlighted = false;
			}
			else
				Controller.ExecuteAlternateAction();
		}

		void HandleIgnore()
		{
			if (ButtonKind == ButtonType.Delete)
				Controller.Delete();
			else if (ButtonKind == ButtonType.UndoEdit)
			{
				Dialog.CheckNext();
				Controller.SpellChecker.isHighlighted = false;
			}
			else
			{
				Controller.IgnoreOnce();
				Dialog.CheckNext();
				Controller.SpellChecker.isHighlighted = false;
			}
		}

		void HandleReplace()
		{
			if (ButtonKind == ButtonType.Delete)
				Controller.Delete();
			else if (ButtonKind == ButtonType.UndoEdit)
			{
				Dialog.CheckNext();
				Controller.SpellChecker.isHighlighted = false;
			}
			else
			{
				// When the user has edited the word in the text box, that edited text replaces it
				// and the check moves on. Otherwise the selected suggestion is used, and if none
				// is selected an ArgumentException with the ERR_NO_SUGGESTION resource text is
				// thrown.
				if (Controller.SpellChecker.isHighlighted == true)
				{
					Controller.Replace(Controller._ignoredText);
					Dialog.CheckNext();
					Controller.SpellChecker.isHighlighted = false;
				}
				else
				{
					if (Dialog._correctionTextBox.SelectedItem != null)
						Controller.Replace(Dialog._correctionTextBox.SelectedItem.ToString());
					else
						throw new ArgumentException(_resourceManager.GetString(
							"ERR_NO_SUGGESTION"));
				}
			}
		}

		void HandleReplaceAll()
		{
			if (ButtonKind == ButtonType.Delete)
				Controller.Delete();
			else if (ButtonKind == ButtonType.UndoEdit)
			{
				Dialog.CheckNext();
				Controller.SpellChecker.isHighlighted = false;
			}
			else
			{
				if (Controller.SpellChecker.isHighlighted == true)
				{
					// Replacing all with the edited text also resets the edit and refreshes the
					// buttons before isHighlighted is cleared.
					Controller.ReplaceAll(Controller._ignoredText);
					Controller.ResetEdit();
					Controller.RefreshButtons();
					Controller.SpellChecker.isHighlighted = false;
				}
				else
				{
					if (Dialog._correctionTextBox.SelectedItem != null)
						Controller.ReplaceAll(Dialog._correctionTextBox.SelectedItem.ToString());
					else
						throw new ArgumentException(_resourceManager.GetString(
							"ERR_NO_SUGGESTION"));
				}
			}
		}

		void HandleIgnoreAll()
		{
			if (ButtonKind == ButtonType.Delete)
				Controller.Delete();
			else if (ButtonKind != ButtonType.UndoEdit)
			{
				Controller.IgnoreAll();
				Controller.SpellChecker.isHighlighted = false;
			}
		}
	}

	internal class SuggestionButtonCollection : CollectionBase
	{
		/// <summary>
		/// When set, AddRange leaves the list unchanged.
		/// </summary>
		internal bool IsLocked;

		internal SuggestionButton this[int index]
		{
			get
			{
				// CollectionBase stores items untyped, so each read casts back.
				return (SuggestionButton)List[index];
			}
		}

		internal void AddRange(IEnumerable<SuggestionButton> buttons)
		{
			if (IsLocked == false)
			{
				foreach (SuggestionButton button in buttons)
					List.Add(button);
			}
		}
	}
}
