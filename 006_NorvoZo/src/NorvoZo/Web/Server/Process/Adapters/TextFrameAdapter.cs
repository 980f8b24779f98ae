using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.ComponentModel.Design.Serialization;

namespace NorvoZo.Web.Server.Process.Adapters
{
    /// <summary>
    /// Defines the TextFrameAdapter class.<br />
    /// This class implements the TextFrame class of the JavaScript API on the server.
    /// </summary>
    [Obfuscation(Exclude = true)]
    class TextFrameAdapter : FormattedTextAdapter<TextFrame>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextFrameAdapter"/> class.
        /// </summary>
        /// <param name="textFrame">The text frame.</param>
        /// <param name="index">The index.</param>
        /// <param name="isTextPart">if set to <c>true</c> [is text part].</param>
		public TextFrameAdapter(TextFrame textFrame, int index = -1, bool isTextPart = false) : base(textFrame, index, isTextPart)
        {
        }

        /// <summary>
        /// Gets or sets the alignment.
        /// </summary>
        /// <value>
        /// The alignment.
        /// </value>
        public int Alignment
        {
            // Enum values cross the script boundary as plain integers, so the getter casts to int
            // and the setter casts back without range checking; an undefined number is passed to
            // the frame as is.
            get
            {
                return (int)m_wrapped.Alignment;
            }
            set
            {
                m_wrapped.Alignment = (HorizontalAlignment)value;
            }
        }

		/// <summary>
		/// Gets or sets the back color.
		/// </summary>
		/// <value>
		/// The back color.
		/// </value>
		public string BackColor
		{
			// Colors travel to and from the browser as HTML color strings and are converted in
			// both directions by HtmlColorTranslator.
			get
			{
				return HtmlColorTranslator.ToHtml(m_wrapped.BackColor);
			}
			set
			{
				m_wrapped.BackColor = HtmlColorTranslator.FromHtml(value);
			}
		}

        /// <summary>
        /// Gets the bounds.
        /// </summary>
        /// <value>
        /// The bounds.
        /// </value>
        public object Bounds
        {
            get
            {
                // The rectangle is serialized to a plain object so the script side can read it;
                // there is no setter, so bounds change only through Location and Size.
                return RectangleExtensions.Serialize(m_wrapped.Bounds);
            }
        }

		/// <summary>
		/// Gets or sets the color of the border.
		/// </summary>
		/// <value>
		/// The color of the border.
		/// </value>
		public string BorderColor
		{
			get
			{
				return HtmlColorTranslator.ToHtml(m_wrapped.BorderColor);
			}
			set
			{
				m_wrapped.BorderColor = HtmlColorTranslator.FromHtml(value);
			}
		}

		/// <summary>
		/// Gets or sets the width of the border.
		/// </summary>
		/// <value>
		/// The width of the border.
		/// </value>
		public int BorderWidth
		{
			get
			{
				return m_wrapped.BorderWidth;
			}
			set
			{
				m_wrapped.BorderWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the border style.
		/// </summary>
		/// <value>
		/// The border style.
		/// </value>
		public int BorderStyle
		{
			get
			{
				return (int)m_wrapped.BorderStyle;
			}
			set
			{
				m_wrapped.BorderStyle = (FrameStyle)value;
			}
		}

		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		/// <value>
		/// The ID.
		/// </value>
		public int ID
		{
			get
			{
				return m_wrapped.ID;
			}
			set
			{
				m_wrapped.ID = value;
			}
		}

		/// <summary>
		/// Gets or sets the insertion mode.
		/// </summary>
		/// <value>
		/// The insertion mode.
		/// </value>
		public int InsertionMode
		{
			get
			{
				return (int)m_wrapped.InsertionMode;
			}
			set
			{
				m_wrapped.InsertionMode = (FrameInsertionMode)value;
			}
		}

		/// <summary>
		/// Gets or sets the internal margins.
		/// </summary>
		/// <value>
		/// The internal margins.
		/// </value>
		public object InternalMargins
		{
			get
			{
				return m_wrapped.InternalMargins.ToDistancesObject();
			}
			set
			{
                // The script layer delivers objects as string-keyed dictionaries; any other value
                // makes the cast yield null, and the result is passed to ToDistances as is.
                Dictionary<string, object> dictDistance = value as Dictionary<string, object>;
				m_wrapped.InternalMargins = dictDistance.ToDistances();
			}
		}

		/// <summary>
		/// Gets or sets the location.
		/// </summary>
		/// <value>
		/// The location.
		/// </value>
		public Dictionary<string, object> Location
		{
			get
			{
				return m_wrapped.Location.Serialize();
			}
			// The dictionary must carry the keys that ToPoint reads; the same shape is produced by
			// the getter, so a value read can be written back unchanged.
			set
			{
				m_wrapped.Location = value.ToPoint();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="TextFrame"/> is moveable.
		/// </summary>
		/// <value>
		///   <c>true</c> if moveable; otherwise, <c>false</c>.
		/// </value>
		public bool Moveable
		{
			get
			{
				return m_wrapped.Moveable;
			}
			set
			{
				m_wrapped.Moveable = value;
			}
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name
		{
			get
			{
				return m_wrapped.Name;
			}
			set
			{
				m_wrapped.Name = value;
			}
		}
        
		/// <summary>
		/// Gets or sets the size.
		/// </summary>
		/// <value>
		/// The size.
		/// </value>
		public Dictionary<string, object> Size
		{
			get
			{
				return m_wrapped.Size.Serialize();
			}
			set
			{
				m_wrapped.Size = value.ToSize();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="TextFrame"/> is sizeable.
		/// </summary>
		/// <value>
		///   <c>true</c> if sizeable; otherwise, <c>false</c>.
		/// </value>
		public bool Sizeable
		{
			get
			{
				return m_wrapped.Sizeable;
			}
			set
			{
				m_wrapped.Sizeable = value;
			}
		}

		/// <summary>
		/// Gets or sets the text distances.
		/// </summary>
		/// <value>
		/// The text distances.
		/// </value>
		public object TextDistances
		{
			get
			{
				return m_wrapped.TextDistances.ToDistancesObject();
			}
			set
			{
                // Same conversion as InternalMargins: a non-dictionary value becomes null before
                // ToDistances is called.
                Dictionary<string, object> dictDistance = value as Dictionary<string, object>;
				m_wrapped.TextDistances = dictDistance.ToDistances();
			}
		}

		/// <summary>
		/// Gets the text position.
		/// </summary>
		/// <value>
		/// The text position.
		/// </value>
		public int TextPosition
		{
			get
			{
				return m_wrapped.TextPosition;
			}
		}

		/// <summary>
		/// Exposed as a fraction from 0 to 1, while the frame stores a byte from 0 to 255. Reading
		/// 128 gives 128 / 255 rounded to three places, 0.502.
		/// </summary>
		public object Transparency
		{
			get
			{
                return Math.Round(((double)m_wrapped.Transparency / 255), 3);
			}
			set
			{
                double val = Convert.ToDouble(value);
                // The value is scaled, rounded and clamped before the byte cast, so 1.2 becomes
                // 255 and -0.5 becomes 0 instead of wrapping around; 0.502 gives 128.
                m_wrapped.Transparency = (byte)Math.Max(
                    0, Math.Min(
                    255, (int)Math.Round(val * 255))); 
			}
		}

        /// <summary>
        /// Activates this instance.
        /// </summary>
        /// <returns></returns>
        public bool Activate()
        {
            return m_wrapped.Activate();
        }

		/// <summary>
		/// Changes the Z-Order of the text frame.
		/// </summary>
		/// <param name="nZOrder">The Z order.</param>
		/// <returns></returns>
		public bool ChangeZOrder(int nZOrder)
		{
			// The integer is cast straight to ZOrder; the frame's own return value reports
			// success.
			return m_wrapped.ChangeZOrder((ZOrder)nZOrder);
		}

        /// <summary>
        /// Prepares for js API.
        /// </summary>
        /// <returns></returns>
        public override object PrepareForJsApi()
        {
            // With no wrapped frame there is nothing to describe, so null is returned before the
            // base serialization runs.
            if (m_wrapped == null)
                return null;
            Dictionary<string, object> Serialized = (base.PrepareForJsApi() as Dictionary<string, object>);
            // The runtime type name is added so the script side can tell which kind of frame it
            // received.
            Serialized["frameType"] = m_wrapped.GetType().Name;
            return Serialized;
        }

        #region Abstract base upgrade

        /// <summary>
        /// Saves the specified document.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="streamType">Type of the stream.</param>
        /// <param name="ss">The save settings.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        protected override void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
        {
            // A single frame cannot be saved as a document on its own, so both Save overloads
            // refuse.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Saves the specified document.
        /// </summary>
        /// <param name="strDoc">The document.</param>
        /// <param name="streamType">Type of the stream.</param>
        /// <param name="ss">The save settings.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        protected override void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> Serialize()
        {
            // Only identifying and positional values are included; colors, borders and margins are
            // left for separate property reads.
            return new Dictionary<string, object> {
                { "textPosition", this.TextPosition },
                { "size", this.Size },
                { "name", this.Name },
                { "location", this.Location },
                { "id", this.ID }
            };
        }

        #endregion
    }
}
