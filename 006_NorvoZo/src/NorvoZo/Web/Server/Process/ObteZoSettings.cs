/*
 * Holds editor settings read from JSON by FromJSONString and pushes them onto an EditorBridge in
 * Apply. The constructor turns on edit mode, context menus, table grid lines and text frame marker
 * lines; every other flag starts false, the timeout 0 and the references null. Apply copies the
 * flags unconditionally and skips colors, user names and render mode when they were not given. It
 * also tolerates a printer that cannot be set, and it sends the input position as its last step.
 */
using System;
using System.Drawing;
using NorvoZo.Web.Server.Process.Viewers;
using App.Overlays;

#region External using's
using NorvoZo.Web.Server.Json;
#endregion // External using's

namespace NorvoZo.Web.Server.Process
{
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class ObteZoSettings
	{
		/// <summary>
		/// Inside ObteZoSettings this byte-based nested class hides the outer SimpleColor, so
		/// BackColor and StatusBarColor use this type.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		internal class SimpleColor
		{
			/// <summary>
			/// Byte fields, so each channel is limited to 0 to 255 by its type.
			/// </summary>
			byte m_A;
			byte m_R;
			byte m_G;
			byte m_B;
			public byte R
			{

				get { return m_R; }
				set { m_R = value; }
			}

			public byte G
			{
				get { return m_G; }
				set { m_G = value; }
			}

			public byte B
			{
				get { return m_B; }
				set { m_B = value; }
			}

			public byte A
			{
				get { return m_A; }
				set { m_A = value; }
			}
			/// <summary>
			/// Passing true, as Apply does, gives an opaque color and ignores A; only false uses
			/// the stored A. For A=128, R=10, G=20, B=30, ApplyTo(true) returns (255, 10, 20, 30).
			/// </summary>
			internal Color ApplyTo(bool bSetAlphaChannel = true)
			{
				int a;
				if (!bSetAlphaChannel)
					a = A;
				else
					a = 255;
				return Color.FromArgb(a, R, G, B);
			}
		}

		#region Members

		private bool m_bDocumentTargetMarkers;
		private SimpleColor m_colorBackColor;
		private SimpleColor m_colorStatusBarColor;
		private EditMode m_editMode = EditMode.Edit;
		private bool m_contextMenusEnabled;
		private bool m_bSaveDocumentQuestionDialogEnabled;
		private bool m_tableGridLines;
        private bool m_textFrameMarkerLines;
        private bool m_bControlChars;
		private bool m_textFieldsEditable;
		private string m_formattingPrinter;
		private string[] m_userNames;
		private double m_reconnectTimeout;
		private ComponentRenderMode? m_renderMode;
		#endregion // Members

		#region Constructors

		public ObteZoSettings()
		{
			EditMode = EditMode.Edit;
            ContextMenusEnabled = true;
            TableGridLines = true;
            TextFrameMarkerLines = true;
        }

		#endregion // Constructors

		#region Properties

		public bool DocumentTargetMarkers
		{
			get { return m_bDocumentTargetMarkers; }
			set { m_bDocumentTargetMarkers = value; }
		}

		public SimpleColor BackColor
		{
			get { return m_colorBackColor; }
			set { m_colorBackColor = value; }
		}

		public SimpleColor StatusBarColor
		{
			get { return m_colorStatusBarColor; }
			set { m_colorStatusBarColor = value; }
		}

		public EditMode EditMode
		{
			get { return m_editMode; }
			set { m_editMode = value; }
		}

		public bool ContextMenusEnabled
		{
			get { return m_contextMenusEnabled; }
			set { m_contextMenusEnabled = value; }
		}

		public bool SaveDocumentQuestionDialogEnabled
		{
			get { return m_bSaveDocumentQuestionDialogEnabled; }
			set { m_bSaveDocumentQuestionDialogEnabled = value; }
		}

		public bool TableGridLines
		{
			get { return m_tableGridLines; }
			set { m_tableGridLines = value; }
		}

		public bool TextFrameMarkerLines
		{
			get { return m_textFrameMarkerLines; }
			set { m_textFrameMarkerLines = value; }
		}
		public bool ControlChars
		{
			get { return m_bControlChars; }
			set { m_bControlChars = value; }
		}

		public bool TextFieldsEditable
		{
			get
			{
				return m_textFieldsEditable;
			}

			set
			{
				m_textFieldsEditable = value;
			}
		}

		public string FormattingPrinter
		{
			get
			{
				return m_formattingPrinter;
			}

			set
			{
				m_formattingPrinter = value;
			}
		}

		public string[] UserNames
		{
			get
			{
				return m_userNames;
			}

			set
			{
				m_userNames = value;
			}
		}

        public double ReconnectTimeout
		{
			get
			{
				return m_reconnectTimeout;
			}

			set
			{
				// Negative values are clamped, so -5 is stored as 0.
				m_reconnectTimeout = Math.Max(0, value);
			}
		}
		public ComponentRenderMode? RenderMode
		{
			get
			{
				return m_renderMode;
			}

			set
			{
				m_renderMode = value;
			}
		}
		#endregion // Properties
		
		#region Methods

		/// <summary>
		/// Only builds the object through JsonConvert; nothing takes effect on the editor until
		/// Apply is called.
		/// </summary>
		public static ObteZoSettings FromJSONString(string json)
		{
			return JsonConvert.Deserialize<ObteZoSettings>(json);
		}

		/// <summary>
		/// apply the settings to the specified server process container.
		/// </summary>
		internal void Apply(EditorBridge serverContainer)
		{
			

			serverContainer.DocumentTargetMarkers = this.DocumentTargetMarkers;
			
			// A null BackColor or StatusBarColor leaves the bridge's current color untouched; when
			// one is present it is applied fully opaque.
			if (this.BackColor != null)
			    serverContainer.ApplyDisplayColor(this.BackColor.ApplyTo(true));
			
			if (this.StatusBarColor != null)
			    serverContainer.ApplyStatusBarColorTheme(this.StatusBarColor.ApplyTo(true));
			
			// The cast maps the settings' EditMode to NorvoZo.EditMode by numeric value.
			serverContainer.EditMode = (NorvoZo.EditMode)this.EditMode;
			serverContainer.ShowMarkers = this.ContextMenusEnabled;
			serverContainer.Tables.GridLines = this.TableGridLines;
            serverContainer.TextFrameMarkerLines = this.TextFrameMarkerLines;
            serverContainer.ControlChars = this.ControlChars;

            // RenderMode and UserNames are applied only when set, so the bridge keeps its own
            // value otherwise; TextFieldsEditable is always passed on.
            if (this.RenderMode.HasValue)
            {
			    serverContainer.RenderMode = this.RenderMode.Value;
            }
			if (this.UserNames != null)
			{
				serverContainer.UserNames = this.UserNames;
			}
			serverContainer.SetFieldsEditable(this.TextFieldsEditable);

            // A null or empty printer name skips the assignment; if setting it throws, the error
            // type and message go to standard error and Apply carries on.
            if (!String.IsNullOrEmpty(this.FormattingPrinter))
            {
                try
                {
                    serverContainer.FormattingPrinter = this.FormattingPrinter;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"{ex.GetType().Name} in {nameof(ObteZoSettings)}.{nameof(Apply)}() while setting ObteZo.{nameof(FormattingPrinter)}: {ex.Message}");
                }
            }

			// Runs only after every setting above has been applied.
			serverContainer.SendInputPosition();
		
		}

		#endregion // Methods
	}
}
