/*
 * Base class for overlay controls whose layout and font settings are mirrored to a client through
 * a CommandSender. A control is first configured locally. Create then sends a full snapshot built
 * by PrepareForSerialization, which subclasses extend through PrepareForSerializationInternal.
 * After Create, each setter that sees a changed value sends only that value as a State message
 * tagged with Name. Before Create, setters only update fields, and the snapshot carries those
 * values. Remove and Focus send their messages directly, while Blur and OnChange raise local
 * events.
 */
using System.Drawing;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System;
using App.Overlays;

namespace NorvoZo.Web.Server.Process
{
	internal abstract class OverlayControl
	{
		public abstract OverlayControlType ControlType { get; }

		/// <summary>
		/// Places the control at (10,10) with a size of 64 by 25, then falls through to the next
		/// constructor, which adds plain Arial at size 10.
		/// </summary>
		public OverlayControl(string name, CommandSender commandSender)
			: this(name, new Point(10, 10), new Size(64, 25), commandSender)
		{
		}

		public OverlayControl(string name, Point position, Size size, CommandSender commandSender)
			: this(name, position, size, "Arial", 10f, false, false, commandSender)
		{ }

		protected bool m_bEnabled = true;
		protected bool m_bVisible = true;

		/// <summary>
		/// A null size is kept as is and is serialized as a null size value.
		/// </summary>
		public OverlayControl(string name, Point location, Size? size, string fontName, double fontSize, bool italic, bool bold, CommandSender commandSender)
		{
			Name = name;

			this.m_commandSender = commandSender;

			m_location = location;
			m_size = size;
			m_fontName = fontName;
			m_fontSize = fontSize;
			m_italic = italic;
			m_bold = bold;

			CustomCSS = new Dictionary<string, string>();
		}
		public string Name { get; private set; }

		protected Point m_location;
		public Point Location
		{
			get { return m_location; }
			set
			{
				// Comparing first means assigning the same value again sends no State message;
				// every setter below follows this pattern.
				if (m_location != value)
				{
					m_location = value;

					SendControlState(OverlayControlStateType.Location, new { X = value.X, Y = value.Y });

				}
			}
		}

		protected Size? m_size;
		public Size? Size
		{
			get { return m_size; }
			set
			{

				if (m_size != value)
				{
					m_size = value;
					// Clearing the size sends a State value of null instead of a width and height.
					SendControlState(OverlayControlStateType.Size, value != null ? new { Width = value.Value.Width, Height = value.Value.Height } : null);
				}
			}
		}


		public bool Enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled != value)
				{
					m_bEnabled = value;
					SendControlState(OverlayControlStateType.Enabled, value);
				}
			}
		}

		public bool Visible
		{
			get { return m_bVisible; }
			set
			{
				if (m_bVisible != value)
				{
					m_bVisible = value;
					SendControlState(OverlayControlStateType.Visible, value);
				}
			}
		}

		/// <summary>
		/// Tooltip has no setter logic, so its value reaches the client only in the Create payload.
		/// </summary>
		public string Tooltip
		{
			get;
			set;
		}

		/// <summary>
		/// Entries added here produce no State message; they travel only in the Create payload, and
		/// only when the dictionary has at least one entry.
		/// </summary>
		public Dictionary<string, string> CustomCSS
		{
			get;
			private set;
		}

		protected string m_fontName;

		public string FontName
		{
			get { return m_fontName; }
			set
			{
				if (m_fontName != value)
				{
					m_fontName = value;
					SendControlState(OverlayControlStateType.FontName, value);
				}
			}
		}

		protected double m_fontSize;

		public double FontSize
		{
			get { return m_fontSize; }
			set
			{
				if (m_fontSize != value)
				{
					m_fontSize = value;
					SendControlState(OverlayControlStateType.FontSize, value);
				}
			}
		}

		protected bool m_italic;

		public bool Italic
		{
			get { return m_italic; }
			set
			{
				if (m_italic != value)
				{
					m_italic = value;
					SendControlState(OverlayControlStateType.Italic, value);

				}
			}
		}

		protected bool m_bold;

		public bool Bold
		{
			get { return m_bold; }
			set
			{

				if (m_bold != value)
				{
					m_bold = value;
					SendControlState(OverlayControlStateType.Bold, value);

				}
			}
		}

		protected CommandSender m_commandSender;

		/// <summary>
		/// Set by Create; until then SendControlState drops changes, because the Create snapshot
		/// will include them.
		/// </summary>
		private bool m_bIsCreated = false;

		public void Create()
		{
			Dictionary<string, object> create = PrepareForSerialization();

			m_commandSender.SendCommand(ServerCommand.OverlayControlCommand, (int)OverlayControlMessage.Create, create);

			m_bIsCreated = true;
		}

		public Dictionary<string, object> PrepareForSerialization()
		{
			//as we are now serializing the object manually we cannot put the control into the dictionary itself because of protected and other fields that would be serialized
			dynamic create = new ExpandoObject();

			create.name = Name;
			create.controlType = ControlType;
			create.enabled = Enabled;
			create.visible = Visible;
			create.tooltip = Tooltip;

			create.location = new { X = m_location.X, Y = m_location.Y };
			create.size = m_size != null ? new { Width = m_size.Value.Width, Height = m_size.Value.Height } : null;
			create.fontName = m_fontName;
			create.fontSize = m_fontSize;
			create.italic = m_italic;
			create.bold = m_bold;

			create.customCSS = CustomCSS.Values.Count > 0 ? CustomCSS : null;

			// Subclass members are added last, so a subclass that reuses a key replaces the base
			// value.
			PrepareForSerializationInternal(create);

			// Copies the expando's members into a plain dictionary keyed by the lower-case names
			// assigned above.
			return ((IDictionary<string, object>)create).ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		protected abstract void PrepareForSerializationInternal(dynamic expando);

		/// <summary>
		/// Sent whether or not Create has run.
		/// </summary>
		public void Remove()
		{
			m_commandSender.SendCommand(ServerCommand.OverlayControlCommand, (int)OverlayControlMessage.Remove, new { Name });
		}

		public void Focus()
		{
			m_commandSender.SendCommand(ServerCommand.OverlayControlCommand, (int)OverlayControlMessage.Focus, new { Name });

		}

		protected void SendControlState(OverlayControlStateType stateType, object value)
		{
			if (!m_bIsCreated)
				return;

			// use anonymous object to allow comparison on client
			var controlArgs = new
			{
				Name,
				stateType,
				value
			};

			m_commandSender.SendCommand(ServerCommand.OverlayControlCommand, (int)OverlayControlMessage.State, controlArgs);
		}

		public event EventHandler<TextHolder> Change;

		public event EventHandler LostFocus;

		/// <summary>
		/// Raises LostFocus locally; no command is sent to the client.
		/// </summary>
		public void Blur()
		{
			OnLostFocus();
		}

		protected virtual void OnLostFocus()
		{
			LostFocus?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// Wraps the text in a TextHolder before raising Change.
		/// </summary>
		protected virtual void OnChange(string value)
		{
			Change?.Invoke(this, new TextHolder(value));
		}

	}
}
