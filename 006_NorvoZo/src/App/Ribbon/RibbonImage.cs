/*
 * Represents a ribbon image read from a dictionary: an optional name, an enabled flag and a
 * required image reference turned into a data URL, which is the only member this class adds when
 * serializing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon {

	class RibbonImage : RibbonControl {

		string m_sImageDataURL;

		public RibbonImage(Dictionary<string, object> dictionary, CommandSender commandSender, RibbonTab container)
			: base(dictionary, commandSender, container) {

			this.fromDictionary(dictionary);
		}

		public override RibbonControlType ControlType {
			get { return RibbonControlType.Image; }
		}

		public string ImageDataUrl {
			get { return m_sImageDataURL; }
			set { m_sImageDataURL = value; }
		}

		protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep) {
			expando.imageDataURL = ImageDataUrl;
		}

		private void fromDictionary(Dictionary<string, Object> dictionary) {
			// A missing name becomes the empty string, so the group's Images map leaves this
			// control out.
			this.Name = dictionary.GetValue<string>("name") ?? "";
			m_bEnabled = dictionary.ContainsKey("isEnabled") ? (bool)dictionary["isEnabled"] : true;
			// Without an "image" key the indexer throws; the reference is converted using the
			// 24x24 color image kind.
			this.ImageDataUrl = ((string)dictionary["image"]).ToImageDataURL(NorvoZo.ImageProvider.ImageKind.Color24x24);
		}
	}
}
