using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorvoZo
{
	/// <summary>
	/// A control that shows its document in a viewport: the viewport's rectangle in the control.
	/// </summary>
	public interface IViewport
	{
		Rect GetViewportRect();
	}
}

namespace NorvoZo.WPF
{
	/// <summary>
	/// The WPF control as the licence provider sees it.
	/// </summary>
	public interface IObteZo : NorvoZo.IObteZo
	{
	}

	/// <summary>
	/// The mode the control runs in.
	/// </summary>
	public enum ControlMode
	{
		Normal = 0,
		Design = 1
	}

	/// <summary>
	/// Answers the control's mode and the licence type its licence gives.
	/// </summary>
	internal class LicenseInfo
	{
		private readonly ObteZo m_control;
		private readonly System.ComponentModel.License m_license;

		internal LicenseInfo(ObteZo control, System.ComponentModel.License license)
		{
			m_control = control;
			m_license = license;
		}

		internal ControlMode GetMode()
		{
			return DesignerProperties.GetIsInDesignMode(m_control) ? ControlMode.Design : ControlMode.Normal;
		}

		internal LicenseLevel GetLicenseLevel()
		{
			Licensing.ControlLicense license = m_license as Licensing.ControlLicense;
			return license != null ? license.Level : LicenseLevel.Trial;
		}

		internal DocumentServer.LicenseType GetLicenseType()
		{
			switch (GetLicenseLevel())
			{
				case LicenseLevel.Standard: return DocumentServer.LicenseType.Standard;
				case LicenseLevel.Professional: return DocumentServer.LicenseType.Professional;
				case LicenseLevel.Enterprise:
				case LicenseLevel.Server: return DocumentServer.LicenseType.Enterprise;
			}
			return DocumentServer.LicenseType.Trial;
		}
	}

	/// <summary>
	/// The product level of the control's licence.
	/// </summary>
	public class VersionInfo
	{
		public enum ProductLevel
		{
			Viewer = 0,
			Express = 1,
			Standard = 2,
			Professional = 3,
			Enterprise = 4
		}

		internal VersionInfo(LicenseLevel level)
		{
			switch (level)
			{
				case LicenseLevel.Standard: Level = ProductLevel.Standard; break;
				case LicenseLevel.Professional: Level = ProductLevel.Professional; break;
				case LicenseLevel.Enterprise:
				case LicenseLevel.Server:
				case LicenseLevel.Trial: Level = ProductLevel.Enterprise; break;
				default: Level = ProductLevel.Viewer; break;
			}
		}

		public ProductLevel Level { get; private set; }
	}

	/// <summary>
	/// Applies the licence to the user interface after a document was loaded or reset.
	/// </summary>
	internal static class ApplyLicenseUI
	{
		/// <summary>
		/// Raised when the licence is applied.
		/// </summary>
		internal static event EventHandler Applied;

		internal static void ApplyLicense()
		{
			if (Applied != null)
				Applied(null, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Tells its listeners of every engine notification the control gets.
	/// </summary>
	internal class EventNotifier
	{
		internal event Action<EventCode> Notified;

		internal void Notify(EventCode code)
		{
			if (Notified != null)
				Notified(code);
		}
	}

	/// <summary>
	/// Which popup of the control is open.
	/// </summary>
	internal enum PopupState
	{
		DontCare = 0,
		MiniToolbar = 1,
		ContextMenu = 2
	}

	/// <summary>
	/// Keeps which popup of a hosted control is open.
	/// </summary>
	internal class HostableHelper
	{
		internal PopupState MenuState { get; private set; }

		internal void SetMenuIsOpened(PopupState state)
		{
			MenuState = state;
		}
	}

	/// <summary>
	/// The colors the control shows its document in.
	/// </summary>
	public class DisplayColors
	{
		public System.Drawing.Color PageBackColor { get; set; } = System.Drawing.Color.White;
		public System.Drawing.Color DesktopColor { get; set; } = System.Drawing.Color.LightGray;
	}

	/// <summary>
	/// The fonts the control offers.
	/// </summary>
	public class FontSettings
	{
		public string[] AdditionalFonts { get; set; } = new string[0];
	}

	/// <summary>
	/// The result of one of the control's dialogs.
	/// </summary>
	public enum DialogResult
	{
		None = 0,
		OK = 1,
		Cancel = 2
	}

	/// <summary>
	/// What the document allows.
	/// </summary>
	public class DocumentPermissionsInfo
	{
		public bool ReadOnly { get; set; }
		public bool AllowCopy { get; set; } = true;
		public bool AllowPrinting { get; set; } = true;
		public bool AllowFormatting { get; set; } = true;
		public bool AllowFormattingStyles { get; set; } = true;
		public bool AllowEditingFormFields { get; set; } = true;
	}

	/// <summary>
	/// The parts of a document a search goes through.
	/// </summary>
	public static class TextFinder
	{
		[Flags]
		public enum FindFilters
		{
			MainTextFilter = 1,
			HeaderFootersFilter = 2,
			TextframesFilter = 4,
			FootnotesFilter = 8,
			ReplaceAll = 16
		}
	}

	/// <summary>
	/// The context menu of a misspelled word: the spell checker's suggestions, each replacing
	/// the word, and Ignore All.
	/// </summary>
	internal class SpellCheckMenuProvider
	{
		private readonly ObteZo m_control;

		internal SpellCheckMenuProvider(ObteZo control)
		{
			m_control = control;
		}

		/// <summary>
		/// The menu for the misspelled word at text position param.
		/// </summary>
		internal ContextMenu GetContextMenu(ObteZoCore tx, int param)
		{
			MisspelledWord word = m_control.MisspelledWords.GetItem(param, MisspelledWordKind.Misspelled);
			if (word == null || m_control.m_txSpellChecker == null)
				return null;
			ContextMenu menu = new ContextMenu();
			m_control.m_txSpellChecker.CreateSuggestions(word.Text, 5);
			foreach (string suggestion in m_control.m_txSpellChecker.Suggestions)
			{
				MenuItem item = new MenuItem { Header = suggestion };
				item.Click += delegate { m_control.MisspelledWords.Remove(word, suggestion); };
				menu.Items.Add(item);
			}
			if (menu.Items.Count > 0)
				menu.Items.Add(new Separator());
			MenuItem ignore = new MenuItem { Header = Localization.GetString("ID_SPELL_BTN_IGNORE_ALL") };
			ignore.Click += delegate { m_control.MisspelledWords.Ignore(word, word.Text); };
			menu.Items.Add(ignore);
			return menu;
		}
	}

	/// <summary>
	/// What the spell check dialog asks of the spell checker it is given.
	/// </summary>
	internal class ProxyTXSpell
	{
		private readonly Proofing.TXSpellChecker m_spellChecker;

		internal ProxyTXSpell(object spellChecker)
		{
			m_spellChecker = (Proofing.TXSpellChecker)spellChecker;
		}

		internal System.Collections.CollectionBase getDictionaries() { return m_spellChecker.Dictionaries; }
		internal int getDictionaryCount(System.Collections.CollectionBase dictionaries) { return dictionaries.Count; }
		internal bool isInternal(object dictionary) { return ((Proofing.Dictionary)dictionary).IsInternal; }
		internal bool isVisible(object dictionary) { return ((Proofing.Dictionary)dictionary).IsVisible; }
		internal bool isEditable(object dictionary) { return ((Proofing.Dictionary)dictionary).IsEditable; }
		internal void setDictionaryChecked(object dictionary, bool value) { ((Proofing.Dictionary)dictionary).IsChecked = value; }
		internal void setWordToCheck(string text) { m_spellChecker.SetWordToCheck(text); }
		internal System.Collections.ICollection checkWords() { return m_spellChecker.CheckWords(); }
		internal void AddDictionaryWord(object dictionary, string word) { ((Proofing.UserDictionary)dictionary).AddWord(word); }

		/// <summary>
		/// Looks for up to count suggestions for the word; GetSuggestionList answers them.
		/// </summary>
		internal void AddDictionaryWordCount(string word, int count) { m_spellChecker.CreateSuggestions(word, count); }
		internal IList<string> GetSuggestionList() { return m_spellChecker.Suggestions; }
	}
}
