/*
 * Represents a ribbon text label built from a dictionary, with localized text and an optional For
 * value, both written out on serialization.
 */
using System;
using System.Collections.Generic;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon {

	class RibbonLabel : RibbonControl {

		string m_sText;
		string m_sFor;

		public RibbonLabel(Dictionary<string, object> dictionary, CommandSender commandSender, RibbonTab container)
			: base(dictionary, commandSender, container) {

			fromDictionary(dictionary);
		}

		public override RibbonControlType ControlType {
			get { return RibbonControlType.Label; }
		}

		public string Text {
			get { return m_sText; }
			set { m_sText = value; }
		}

		public string For {
			get { return this.m_sFor; }
			set { this.m_sFor = value; }
		}

		protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep) {
			expando.text = Text;
			// Because for is a C# keyword, this member is named for_, and the serialized key
			// carries that name.
			expando.for_ = For;
		}

		private void fromDictionary(Dictionary<string, Object> dictionary) {
			// Text is the only required key, and construction fails with an ArgumentException
			// without it.
			if (!dictionary.ContainsKey("text"))
				throw new ArgumentException("A ribbon label must have text content.");

			this.Text = ((string)dictionary["text"]).ToLocalizedString(StringResourceOrigin);
			// isEnabled defaults to true when absent, and a value that is not a bool makes the
			// cast throw.
			m_bEnabled = dictionary.ContainsKey("isEnabled") ? (bool)dictionary["isEnabled"] : true;
			this.For = dictionary.GetValue<string>("for");
		}
	}
}
