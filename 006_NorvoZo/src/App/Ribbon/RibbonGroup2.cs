/*
 * Models a ribbon group: a titled container whose child controls and optional dialog launcher are
 * either built from a parsed dictionary or left empty when the group is created from a tab name
 * and an item name. Each typed dictionary property filters Children by control type and keys the
 * result by Name. It rebuilds that result on every access, so children added later show up on the
 * next read. Popups and AllPopups reach menus only through the RibbonButton children.
 * Serialization here writes just the title and the launcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon {

	class RibbonGroup2 : RibbonControl {

		private string m_sTitle;

		/// <summary>
		/// Builds an empty group: strTabName goes to the base constructor and strItemName becomes
		/// the title, with no children and no dialog launcher.
		/// </summary>
		public RibbonGroup2(string strTabName, string strItemName, CommandSender commandSender, RibbonTab container)
			: base(strTabName, commandSender, container) {

			this.m_sTitle = strItemName;
		}

		public RibbonGroup2(Dictionary<string, object> dictionary, CommandSender commandSender, RibbonTab container)
			: base(dictionary, commandSender, container) {

			this.fromDictionary(dictionary);
		}


		public string Title {
			get { return m_sTitle; }
			set { m_sTitle = value; }
		}

		DialogLauncher2 m_dialogLauncher;

		public DialogLauncher2 DialogLauncher {
			get { return m_dialogLauncher; }
			set { m_dialogLauncher = value; }
		}

		public override RibbonControlType ControlType {
			get { return RibbonControlType.RibbonGroup; }
		}

		/// <summary>
		/// ToDictionary throws if two RibbonButton children share a Name or one has a null Name;
		/// unlike Buttons, Labels and Images, this does not filter out empty names.
		/// </summary>
		public Dictionary<string, RibbonButton> Sections {
			get {
				return this.GetChildrenOfType<RibbonButton>().ToDictionary(b => b.Name, b => b);
			}
		}

		public Dictionary<string, SmallControlGroup2> Buttons {
			get {
				return this.GetChildrenOfType<SmallControlGroup2>().Where(b => !String.IsNullOrEmpty(b.Name)).ToDictionary(b => b.Name, b => b);
			}
		}

		public Dictionary<string, RibbonTextBox> ComboBoxes {
			get {
				return this.GetChildrenOfType<RibbonTextBox>().ToDictionary(b => b.Name, b => b);
			}
		}

		public Dictionary<string, RibbonLabel> Labels {
			get {
				return GetChildrenOfType<RibbonLabel>().Where(l => !String.IsNullOrEmpty(l.Name)).ToDictionary(l => l.Name, l => l);
			}
		}

		public Dictionary<string, RibbonImage> Images {
			get {
				return GetChildrenOfType<RibbonImage>().Where(i => !String.IsNullOrEmpty(i.Name)).ToDictionary(i => i.Name, i => i);
			}
		}

		public Dictionary<string, RibbonStringListBox2> ToggleButtons {
			get {
				return this.GetChildrenOfType<RibbonStringListBox2>().ToDictionary(lb => lb.Name, lb => lb);
			}
		}

		public Dictionary<string, RibbonComboBox> Galleries {
			get {
				return this.GetChildrenOfType<RibbonComboBox>().ToDictionary(cb => cb.Name, cb => cb);
			}
		}

		public Dictionary<string, ParagraphStructureLevelEntry2> Edits {
			get {
				return this.GetChildrenOfType<ParagraphStructureLevelEntry2>().ToDictionary(e => e.Name, e => e);
			}
		}

		public Dictionary<string, RibbonMenu> Popups {
			get {
				return this.Sections.Values.Where(b => b.Menu != null).Select(b => b.Menu)
					.ToDictionary(m => m.Name, m => m);
			}
		}

		/// <summary>
		/// Lazily walks the buttons each time it is enumerated, yielding a button's menu and then
		/// the submenus of that menu's items; no deeper levels are visited.
		/// </summary>
		public IEnumerable<RibbonMenu> AllPopups {
			get {

				foreach (var menuButton in this.Sections.Values) {
					if (menuButton.Menu != null) {
						yield return menuButton.Menu;

						foreach (var menuItem in menuButton.Menu.Items) {
							if (menuItem.Menu != null) {
								yield return menuItem.Menu;
							}
						}
					}
				}
			}
		}

		private void fromDictionary(Dictionary<string, object> dictionary) {
			string sTitle = dictionary.GetValue<string>("title");
			if (sTitle != null) {
				Title = sTitle.ToLocalizedString(StringResourceOrigin);
			}

			Dictionary<string, Object> dialogLaucherData = dictionary.GetValue<Dictionary<string, Object>>("dialogLauncher");
			if (dialogLaucherData != null) {
				m_dialogLauncher = new DialogLauncher2(dialogLaucherData, this.m_commandSender, this.m_container);
			}

			// The indexer throws when "elements" is absent, and each entry must be a dictionary;
			// entries for which IsDebug returns true are dropped, and the rest become children in
			// their original order.
			IEnumerable<Dictionary<string, Object>> elements = ((object[])dictionary["elements"]).Cast<Dictionary<string, Object>>();
			elements = elements.Where(d => !RibbonControl.IsDebug(d));
			this.Children.AddRange(elements.Select(f => RibbonControl.CreateFromDictionary(f, this.m_commandSender, this.m_container)));
		}

		protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep) {
			expando.title = Title;
			
			// A group without a dialog launcher serializes it as null rather than leaving the
			// member out.
			expando.dialogLauncher =DialogLauncher != null ?
				DialogLauncher.PrepareForSerialization(fetchType) : null;
		}
	}
}
