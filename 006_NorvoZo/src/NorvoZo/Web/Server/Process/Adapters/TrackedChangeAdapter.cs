/*
 * Presents one tracked change to the web process. Enums are exposed as ints, colours as HTML
 * strings and the change time as a Unix time value. Serialize gathers the readable fields into a
 * dictionary with camel-case keys. The hash code is the change's UID in
 * TrackedChangeCollectionAdapter.TrackedChangesIDManager, which TextViewGeneratorAdapter fills as
 * changes are created and removes from as they are deleted.
 */
using System.Collections.Generic;
using System.Diagnostics;
using NorvoZo.ServerVisualisation;

namespace NorvoZo.Web.Server.Process.Adapters
{
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class TrackedChangeAdapter : Saveable<TrackedChange>
	{
		/// <summary>
		/// The index defaults to -1 and is passed unchanged to the Saveable base constructor.
		/// </summary>
		public TrackedChangeAdapter(TrackedChange change, int index = -1)
			: base(change, index)
		{
		}

		public bool Active
		{
			get { return m_wrapped.Active; }
			set { m_wrapped.Active = value; }
		}

		public int ChangeKind
		{
			get
			{
				return (int)m_wrapped.ChangeKind;
			}
		}

		public double ChangeTime
		{
			get
			{
				// The timestamp is converted with the ToUnixDateTime extension and exposed as a
				// double.
				return m_wrapped.ChangeTime.ToUnixDateTime();
			}
		}

		public string HighlightColor
		{
			get { return HtmlColorTranslator.ToHtml(m_wrapped.HighlightColor); }
			set { m_wrapped.HighlightColor = HtmlColorTranslator.FromHtml(value); }
		}

		public int HighlightMode
		{
			get { return (int)m_wrapped.HighlightMode; }
			set { m_wrapped.HighlightMode = (HighlightMode)value; }
		}

		public int Length
		{
			get
			{
				return m_wrapped.Length;
			}
		}

		public int Number
		{
			get
			{
				return m_wrapped.Number;
			}
		}

		public int Start
		{
			get
			{
				return m_wrapped.Start;
			}
		}

		public string Text
		{
			get
			{
				return m_wrapped.Text;
			}
		}

		public string UserName
		{
			get
			{
				return m_wrapped.UserName;
			}
		}

		/// <summary>
		/// The hash comes from the shared registry rather than from the wrapper, so adapters built
		/// over the same registered change return the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return TrackedChangeCollectionAdapter.TrackedChangesIDManager.GetRegisteredUID(m_wrapped).Value;
		}

		protected override void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
		{
			m_wrapped.Save(out doc, streamType, ss);
		}

		protected override void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
		{
			m_wrapped.Save(out strDoc, streamType, ss);
		}
		public override Dictionary<string, object> Serialize()
		{
			// The dictionary holds eight fields. Active and Text are not included, even though
			// both are exposed as properties.
			return new Dictionary<string, object>
			{
				{ "highlightMode", HighlightMode },
				{ "highlightColor", HighlightColor },
				{ "changeTime", ChangeTime },
				{ "changeKind", ChangeKind },
				{ "length", Length },
				{ "number", Number },
				{ "start", Start },
				{ "userName", UserName }
			};
		}
	}
}
