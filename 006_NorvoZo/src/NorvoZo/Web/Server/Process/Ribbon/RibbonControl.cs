/*
 * Defines the shared base for server-side ribbon controls, which hold layout and state properties,
 * tell the client about enabled and visible changes through a CommandSender, and turn themselves
 * into dictionaries for output. A control is built either from a name or from a parsed dictionary.
 * The dictionary constructor first chains to the name constructor, so the collections exist before
 * ParseDictionary fills them. CreateFromDictionary picks the concrete subclass from the
 * "controlType" string. PrepareForSerialization writes the common keys and then lets each subclass
 * add its own through PrepareForSerializationInternal. A static helper recolors a named rectangle
 * inside a base64 SVG data URL.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Text;
using App.Ribbon;
using NorvoZo.Web.Server.Process;

namespace NorvoZo.Web.Server.Process.Ribbon
{
	internal abstract class RibbonControl
	{
		/// <summary>
		/// The XPath in UpdateColorRectangle uses the "defns" prefix registered here, because SVG
		/// elements sit in the SVG namespace and an unprefixed name would match nothing.
		/// </summary>
		public readonly static XmlNamespaceManager SvgNsMgr = new XmlNamespaceManager(new NameTable());

		protected readonly RibbonTab m_container;
		protected CommandSender m_commandSender;
		/// <summary>
		/// Left at default(ResourceOrigin) to mean "not set", so the StringResourceOrigin getter
		/// falls back to the container.
		/// </summary>
		private ResourceOrigin m_stringResourceOrigin;

		protected bool m_bEnabled = true;
		protected bool m_bVisible = true;
		private string m_name;

		internal enum SerializationDepth
		{
			Shallow = 0,
			Deep = 1,
			// Removed items are sent with their own properties only, as Shallow does.
			FullProperties = Shallow
		}

		static RibbonControl()
		{
			SvgNsMgr.AddNamespace("defns", "http://www.w3.org/2000/svg");
		}

		/// <summary>
		/// Constructors
		/// </summary>
		public RibbonControl(string name, CommandSender commandSender, RibbonTab container)
		{
			m_commandSender = commandSender;
			m_container = container;

			// This assignment goes through the property, so the name is normalized at once.
			Name = name;
			// Children and CustomCSS are created here so that the dictionary constructor, which
			// runs this one first, can add to them.
			ColSpan = RowSpan = 1;
			Children = new List<RibbonControl>();
			CustomCSS = new Dictionary<string, string>();
		}

		public RibbonControl(Dictionary<string, object> dict, CommandSender commandSender, RibbonTab container)
			: this(String.Empty, commandSender, container)
		{
			// This runs before the body of any derived constructor, so fields that a subclass sets
			// in its own constructor are still unset here.
			this.ParseDictionary(dict);
		}

		public abstract RibbonControlType ControlType { get; }

		protected abstract void PrepareForSerializationInternal(object expando, SerializationDepth fetchType);

		public bool Enabled
		{
			get
			{
				return m_bEnabled;
			}
			set
			{
				// A command is sent only on a real change, while the Visible setter sends one and
				// calls OnVisibleChanged on every assignment, even to the same value.
				if (m_bEnabled != value)
				{
					m_bEnabled = value;
					SendRibbonControlState(RibbonControlStateType.Enabled, value);
				}
			}
		}

		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				SendRibbonControlState(RibbonControlStateType.Visible, value);
				OnVisibleChanged();
			}
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
				// Null or empty names are stored as they are. Otherwise edges are trimmed and
				// inner spaces become underscores, so " Save As " becomes "Save_As"; tabs and
				// other whitespace inside are kept.
				if (!string.IsNullOrEmpty(m_name))
				{
					m_name = m_name.Trim();
					m_name = m_name.Replace(" ", "_");
				}
			}
		}

		public int ColSpan { get; set; }

		public int RowSpan { get; set; }

		public int? CellWidth { get; set; }

		public string TextAlign { get; set; }

		public string Tooltip { get; set; }

		public virtual List<RibbonControl> Children { get; private set; }

		public RibbonTab Container
		{
			get
			{
				return m_container;
			}
		}

		public Dictionary<string, string> CustomCSS { get; private set; }

		public ResourceOrigin StringResourceOrigin
		{
			get
			{
				// Lookup order is the explicit value, then the container's origin, then Local.
				// Explicitly setting the enum's default value cannot be told apart from "unset"
				// and also falls through.
				if (m_stringResourceOrigin != default(ResourceOrigin))
				{
					return m_stringResourceOrigin;
				}

				if (m_container != null)
				{
					return m_container.StringResourceOrigin;
				}

				return ResourceOrigin.Local;
			}
			set
			{
				m_stringResourceOrigin = value;
			}
		}

		public bool NeedsFSAccess { get; private set; }

		public bool PreventFocusChange { get; private set; }

		/// <summary>
		/// Prepares the output data for serialization.
		/// </summary>
		/// <param name="fetchType">Shallow: leave out the child nodes; Deep: serialize the entire tree.</param>
		public Dictionary<string, object> PrepareForSerialization(SerializationDepth fetchType = SerializationDepth.Deep)
		{
			dynamic expando = new ExpandoObject();

			expando.enabled = Enabled;
			expando.visible = Visible;
			expando.needsFSAccess = this.NeedsFSAccess;
			// Null when the control has no container tab.
			expando.tabName = m_container?.Name;
			expando.name = Name;
			expando.colSpan = ColSpan;
			expando.rowSpan = RowSpan;
			expando.textAlign = TextAlign;
			expando.controlType = ControlType;
			expando.cellWidth = CellWidth;
			expando.tooltip = Tooltip;
			// An empty CSS map is written as null instead of an empty object.
			expando.customCSS = CustomCSS.Values.Count > 0 ? CustomCSS : null;

			expando.preventFocusChange = this.PreventFocusChange;

			// Deep recurses with the same depth, and a null child stays a null entry through the
			// ?. operator. Shallow, and FullProperties because it equals Shallow, leave out the
			// "children" key entirely.
			if (fetchType != SerializationDepth.Shallow)
			{
				expando.children = Children
					.Select(c => c?.PrepareForSerialization(fetchType))
					.ToArray();
			}

			// The expando object allows us to "Extend" the output data of derived
			// classes without even knowing what that data is.
			this.PrepareForSerializationInternal(expando, fetchType);

			// Keep in mind that the actual object is an ExpandoObject, but 
			// we MUST return a Dictionary for this to work correctly.
			return ((IDictionary<string, object>)expando).ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		private void ParseDictionary(Dictionary<string, object> dict)
		{
			if (IsDebug(dict))
			{
				throw new Exception("RibbonControl.ParseDictionary(): Debug control parsed in non-debug configuration.");
			}

			if (dict.ContainsKey("name"))
			{
				Name = (string)dict["name"];
			}

			if (dict.ContainsKey("colSpan"))
			{
				ColSpan = (int)dict["colSpan"];
			}

			if (dict.ContainsKey("rowSpan"))
			{
				RowSpan = (int)dict["rowSpan"];
			}

			if (dict.ContainsKey("cellWidth"))
			{
				CellWidth = (int)dict["cellWidth"];
			}

			if (dict.ContainsKey("textAlign"))
			{
				TextAlign = (string)dict["textAlign"];
			}

			if (dict.ContainsKey("tooltip"))
			{
				// Localized with the origin resolved at this point. Because "stringRes" is read
				// further down, the tooltip uses the container's origin or Local even when the
				// same dictionary sets stringRes.
				Tooltip = ((string)dict["tooltip"]).ToLocalizedString(StringResourceOrigin);
			}

			if (dict.ContainsKey("stringRes"))
			{
				m_stringResourceOrigin = ((string)dict["stringRes"]).ToEnumValue<ResourceOrigin>();
			}

			// Assigned to the field, not the property, so parsing sends no state command and calls
			// no OnVisibleChanged. A missing key means visible.
			m_bVisible = dict.ContainsKey("visible") ? (bool)dict["visible"] : true;

			if (dict.ContainsKey("customCSS"))
			{
				ParseCustomCSS((Dictionary<string, object>)dict["customCSS"]);
			}

			NeedsFSAccess = dict.GetValue<bool>("needsFSAccess");
			PreventFocusChange = dict.GetValue<bool>("preventFocusChange");
		}

		/// <summary>
		/// Instantiates a ribbon control from a dictionary.
		/// </summary>
		/// <param name="dictElem">The dictionary in which to search for the ribbon control members</param>
		/// <param name="commandSender">A CommandSender instance used to send commands</param>
		/// <param name="container">Container of the ribbon element</param>
		internal static RibbonControl CreateFromDictionary(Dictionary<string, object> dictElem, CommandSender commandSender, RibbonTab container)
		{
			// A null dictionary gives null instead of an exception, while a dictionary without
			// "controlType" throws.
			if (dictElem == null)
			{
				return null;
			}

			if (!dictElem.ContainsKey("controlType"))
			{
				throw new ArgumentException("Ribbon controls must define a control type.", nameof(dictElem));
			}

			RibbonControlType type = ((string)dictElem["controlType"]).ToEnumValue<RibbonControlType>();

			// Any control type without a case here, including ones the enum defines, ends in
			// NotImplementedException.
			switch (type)
			{
				case RibbonControlType.StackedButtonWrapper:
					return new StackedButtonWrapper2(dictElem, commandSender, container);

				case RibbonControlType.Button:
					return new RibbonButton(dictElem, commandSender, container);

				case RibbonControlType.Image:
					return new RibbonImage(dictElem, commandSender, container);

				case RibbonControlType.Label:
					return new RibbonLabel(dictElem, commandSender, container);

				case RibbonControlType.TextBox:
					return new RibbonTextBox(dictElem, commandSender, container);

				case RibbonControlType.LayoutTable:
					return new RibbonTableLayout(dictElem, commandSender, container);

				case RibbonControlType.RibbonStringListBox:
					return new RibbonStringListBox2(dictElem, commandSender, container);

				case RibbonControlType.ComboBox:
					return new RibbonComboBox(dictElem, commandSender, container);

				case RibbonControlType.SmallControlGroup:
					return new SmallControlGroup2(dictElem, commandSender, container);

				case RibbonControlType.CheckBox:
					return new RibbonCheckBox(dictElem, commandSender, container);

				case RibbonControlType.ListView:
					return new RibbonListView(dictElem, commandSender, container);

				default:
					throw new NotImplementedException($"RibbonControl.CreateFromDictionary: No implementation found for RibbonControlType: {type}");
			}
		}

		/// <summary>
		/// Returns direct children of type T first, then the matches found recursively inside each
		/// of the four container kinds, grouped by container kind rather than in tree order. A
		/// container that is itself a T appears once, followed by its own matches.
		/// </summary>
		public List<T> GetChildrenOfType<T>() where T : RibbonControl
		{
			List<T> l = new List<T>();

			l.AddRange(this.Children.OfType<T>());
			l.AddRange(this.Children.OfType<StackedButtonWrapper2>()
				.SelectMany(w => w.GetChildrenOfType<T>()));

			l.AddRange(this.Children.OfType<RibbonTableLayout>()
				.SelectMany(t => t.GetChildrenOfType<T>()));

			l.AddRange(this.Children.OfType<SmallControlGroup2>()
				.SelectMany(g => g.GetChildrenOfType<T>()));

			l.AddRange(this.Children.OfType<RibbonListView>()
				.SelectMany(g => g.GetChildrenOfType<T>()));

			return l;
		}

		protected virtual void OnVisibleChanged()
		{ }

		private void SendRibbonControlState(RibbonControlStateType stateType, bool value)
		{
			// The message carries the normalized name, the state kind, the new value, and the tab
			// name, or null when there is no container.
			var commandArgs = new ControlStateMessage<string, RibbonControlStateType, bool, string>(
				Name, 
				stateType, 
				value,
				m_container == null 
					? null
					: m_container.Name);

			m_commandSender.SendCommand(
				ServerCommand.RibbonControlState,
				commandArgs);
		}

		/// <summary>
		/// Decodes the base64 payload after the SVG data-URL prefix as UTF-8 XML and restyles the
		/// rectangle whose name attribute is "ColorRect". It then re-encodes the document
		/// unindented behind the same prefix. It throws on an empty URL, on any other prefix, and
		/// when no such rectangle exists.
		/// </summary>
		protected static string UpdateColorRectangle(string svgImageDataURL, Color? colNew)
		{
			if (string.IsNullOrEmpty(svgImageDataURL))
			{
				throw new ArgumentException("Current image data URL is null or empty.", nameof(svgImageDataURL));
			}

			if (!svgImageDataURL.StartsWith("data:image/svg+xml;base64,"))
			{
				throw new Exception("Color rectangle can only be set in SVG images.");
			}

			byte[] data = Convert.FromBase64String(svgImageDataURL.Substring("data:image/svg+xml;base64,".Length));

			var svgDoc = XDocument.Parse(UTF8Encoding.UTF8.GetString(data));

			// The // axis searches the whole document, and only the first matching rect is
			// changed.
			var rect = svgDoc.Root.XPathSelectElement("//defns:rect[@name='ColorRect']", SvgNsMgr);

			if (rect == null)
			{
				throw new Exception("Missing color rectangle in SVG data.");
			}

			// A null color, or one that IsTransparent or IsWhite matches, gets the neutral white
			// fill with a grey outline, so the swatch still shows as an empty box.
			if (colNew.HasValue && !colNew.Value.IsTransparent() && !colNew.Value.IsWhite())
			{
				rect.SetAttributeValue("style", string.Format("fill: {0}; stroke: {0}; stroke-width: 0.75pt", colNew.Value.ToCssHexColor()));
			}
			else
			{
				rect.SetAttributeValue("style", "fill: white; stroke: #646766; stroke-width: 0.75pt");
			}

			StringBuilder sb = new StringBuilder();
			sb.Append("data:image/svg+xml;base64,");

			data = UTF8Encoding.UTF8.GetBytes(svgDoc.ToString(SaveOptions.DisableFormatting));
			sb.Append(Convert.ToBase64String(data));

			return sb.ToString();
		}

		private void ParseCustomCSS(Dictionary<string, object> dictCSS)
		{
			foreach (string key in dictCSS.Keys)
			{
				// Add throws on a key already in CustomCSS, and a value that is not a string fails
				// the cast.
				this.CustomCSS.Add(key, (string)dictCSS[key]);
			}
		}

		internal static bool IsDebug(Dictionary<string, object> dictControl)
		{
			// True only when the key exists and holds the boolean true. A null dictionary, a
			// missing key, or a non-bool value gives false.
			return dictControl?.ContainsKey("isDebug") == true && dictControl["isDebug"] is bool val && val;
		}
	}
}
