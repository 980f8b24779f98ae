using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Linq.Expressions;

using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
	/// <summary>
	/// Provides properites and events for Ribbon Bar Buttons.
	/// </summary>
    internal class RibbonButton : RibbonControl
    {
		/// <summary>
		/// Set straight from the dictionary during construction, so building a button from
		/// configuration sends no toggle state to the client.
		/// </summary>
		private bool			m_bIsToggled;
		private Color?			m_overlayColor;
		private string			m_dataUrl;
		private string			m_imageName;
		private string			m_strText;
		private bool			m_bIsToggleButton;
		private RibbonMenu		m_menu;

		private RibbonButtonSize m_buttonSize;

		/// <summary>
		/// Returns or sets the text of the <see cref="RibbonButton" />.
		/// </summary>
		public string Text { get; set; }

        private Border m_border;
        private string m_clear;

		/// <summary>
		/// Initializes a new instance of the <see cref="RibbonButton"/> class.
		/// </summary>
		/// <param name="name">Name of the ribbon button.</param>
		/// <param name="text">Text of the ribbon button.</param>
		/// <param name="commandSender">Reference to <see cref="T:NorvoZo.Web.Server.Process.CommandSender" />.</param>
		/// <param name="container">Reference to <see cref="RibbonTab" />.</param>
		public RibbonButton(
			string name,
			string text,
			CommandSender commandSender,
			RibbonTab container)
			: base(name, commandSender, container)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Ribbon buttons must have names.");

			this.Text = text;
            this.ButtonSize = RibbonButtonSize.Large;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RibbonButton"/> class from
		/// a <see cref="Dictionary{TKey, TValue}"/> that contains
		/// all relevant properites.
		/// </summary>
		/// <param name="serialExpando">Serializable expando object.</param>
		/// <param name="commandSender">Reference to <see cref="T:NorvoZo.Web.Server.Process.CommandSender" />.</param>
		/// <param name="container">Reference to <see cref="RibbonTab" />.</param>
		public RibbonButton(Dictionary<string, object> serialExpando,
            CommandSender commandSender, RibbonTab container)
			: base(serialExpando, commandSender, container)
		{
			this.initializeFromDictionary(serialExpando);
		}

		/// <summary>
		/// Returns or sets if button functions as a toggle button.
		/// </summary>
		public bool IsToggleButton
		{
			get { return m_bIsToggleButton; }
			set { m_bIsToggleButton = value; }
		}

		/// <summary>
		/// Returns or sets if button is toggled.
		/// </summary>
		public bool IsToggled
		{
			get { return m_bIsToggled; }
			set 
			{
				// The client is told only on a real change, so setting the same value twice sends
				// nothing.
				if (m_bIsToggled != value)
				{
					m_bIsToggled = value;
					// tell the client
					sendStateToClient(RibbonButtonStateType.Toggled, value);
				}
			}
		}

		/// <summary>
		/// Sets if a toggle button is toggled (checked).
		/// </summary>
		public bool IsChecked { set { IsToggled = value; } }
		public bool Checked { set { IsToggled = value; } }

		/// <summary>
		/// Returns or sets the overlay color.
		/// </summary>
		public Color? OverlayColor
		{
			get { return m_overlayColor; }
			set
			{
				// When only an image name is known, it is rendered into a data URL first so the
				// color rectangle has an image to draw on.
				if (string.IsNullOrEmpty(m_dataUrl) && !string.IsNullOrEmpty(m_imageName))
				{
					m_dataUrl = m_imageName.ToRibbonButtonImageDataURL(ButtonSize, Culture);
				}
				// set the internal field only if updating the image data URL was successful
				try
				{
					// The data URL is assigned before the color field, so if UpdateColorRectangle
					// throws, the old color is kept. Assigning ImageDataUrl also sends the new URL
					// to the client.
					ImageDataUrl = UpdateColorRectangle(ImageDataUrl, value);
					m_overlayColor = value;
				}
				catch (Exception e)
				{
					System.Console.WriteLine(
						"Cannot set property RibbonButton.OverlayColor of button \"{0}\": {1}",
						this.Name,
						e.Message
					);
				}				
			}
		}

		/// <summary>
		/// Returns or sets the (sub) menu.
		/// </summary>
		public RibbonMenu Menu
		{
			get { return m_menu; }
			set
			{
				m_menu = value;
			}
		}

        public RibbonButtonSize ButtonSize
        {
            get { return m_buttonSize; }
            set 
            {
                m_buttonSize = value; 
            }
        }

        public Border Border { get { return m_border; } set { m_border = value; } }

        public string Clear { get { return m_clear; } private set { m_clear = value; } }

        /// <summary>
        /// Returns the <see cref="NorvoZo.Web.Server.Process.ImageRequest"/> object for use as the
        /// ImageInfo property of the <see cref="RibbonButton"/>.
        /// </summary>
        public ImageRequest ImageInfo
        {
            get
            {
                // Throws when no image name is set. The ImageName setter reads this after storing
                // the name, so assigning null or empty stores it and then throws.
                if (string.IsNullOrEmpty(m_imageName))
                    throw new Exception("Unnamed image.");

                return new ImageRequest
                {
                    ImageName = m_imageName,
                    ImageKind = (int)this.ButtonSize.ToImageKind(),
                    Culture = Culture
                };
            }
        }

        public string Culture { get; set; }

        /// <summary>
        /// Returns or sets the image name of the <see cref="RibbonButton" />.
        /// </summary>
        public string ImageName
        {
            get { return m_imageName; }
            // The field must be stored before sending, because ImageInfo reads m_imageName.
            set { m_imageName = value; sendStateToClient(RibbonButtonStateType.ImageInfo, ImageInfo); }
        }

        /// <summary>Returns or sets the image data URL of the button image.</summary>
        public string ImageDataUrl
        {
            get { return m_dataUrl; }
            set { m_dataUrl = value; sendStateToClient(RibbonButtonStateType.ImageDataURL, value); }
        }

        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.Button; }
        }

        public bool LocalizeImage { get; set; }

        /// <summary>Returns or sets the button text.</summary>
        public string ButtonText
        {
            get { return m_strText; }
            set
            {
                // Null is stored as empty, so null and "" count as equal and a repeat assignment
                // sends nothing.
                if (value == null) value = "";
                if (m_strText == value) return;

                m_strText = value;

                sendStateToClient(RibbonButtonStateType.ButtonText, value);
            }
        }

        /// <summary>
        /// Occurs when the button is clicked.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// This method raises the <see cref="RibbonButton.Clicked"/> event.
        /// </summary>
        public void RaiseClick()
        {
            OnClicked();
        }

        protected override void PrepareForSerializationInternal(dynamic expando,
            SerializationDepth fetchType = SerializationDepth.Deep)
        {
            expando.isToggleButton = IsToggleButton;
            expando.isToggled = IsToggled;
            expando.buttonSize = ButtonSize;
            expando.text = Text;
            // A data URL wins over an image name, so only one of imageDataURL and imageInfo is
            // written. The check is for null only, so an empty data URL is still written.
            if (m_dataUrl != null)
            {
                expando.imageDataURL = ImageDataUrl;
            }
            else if (!string.IsNullOrEmpty(m_imageName))
            {
                expando.imageInfo = ImageInfo;
            }
            expando.menu = Menu?.PrepareForSerialization(fetchType);
            expando.border = Border;
            // The clear key is left out when null, while menu and border are always written,
            // possibly as null.
            if (Clear != null)
                expando.clear = Clear;
            expando.buttonText = ButtonText;
        }

        /// <summary>
        /// This method initializes the new <see cref="RibbonButton"/> with
		/// the properties from the dictionary.
        /// </summary>
        /// <param name="dictRibbonButton">Dictionary object.</param>
        private void initializeFromDictionary(Dictionary<string, object> dictRibbonButton)
        {
            // The name and buttonSize keys are required. A missing buttonSize throws before any
            // other key is read.
            if (!dictRibbonButton.ContainsKey("name"))
                throw new ArgumentException("A ribbon button must have a name.", "dict");

            if (!dictRibbonButton.ContainsKey("buttonSize"))
                throw new ArgumentException("A ribbon button must have a button size." + dictRibbonButton["name"]?.ToString(), "dict");

            // ButtonSize must be set before the image and text are read, because the image data
            // URL and the line splitting of Text depend on it.
            this.ButtonSize = ((string)dictRibbonButton["buttonSize"]).ToEnumValue<RibbonButtonSize>(false);

            this.LocalizeImage = dictRibbonButton.GetValue<bool>("localizeImage");

            if (dictRibbonButton.ContainsKey("image"))
            {
                if (dictRibbonButton.ContainsKey("buttonText"))
                    throw new ArgumentException("A ribbon button must not contain both an image and button text.");

                // A culture is used only when localizeImage is true. Otherwise Culture stays unset
                // and null is passed to the image conversion.
                var culture = this.LocalizeImage ? Thread.CurrentThread.CurrentUICulture : null;
                if (culture != null) Culture = culture.Name;

                var imageString = (string)dictRibbonButton["image"];
                // A value with a file extension is converted to a data URL now. A value without
                // one is kept as a name, which the client receives through ImageInfo.
                if (!string.IsNullOrEmpty(Path.GetExtension(imageString)))
                {
                    m_dataUrl = imageString.ToRibbonButtonImageDataURL(this.ButtonSize, culture);
                }
                else m_imageName = imageString;
            }

            // The text is localized first and then split into two lines for large buttons. A
            // missing key gives a null Text.
            this.Text = dictRibbonButton.ContainsKey("text") ? modifyTextIfLarge(((string)dictRibbonButton["text"]).ToLocalizedString(this.StringResourceOrigin)) : null;

            this.IsToggleButton = dictRibbonButton.GetValue<bool>("isToggleButton");
            // Fields are written directly here so construction does not send state commands to the
            // client.
            this.m_bIsToggled = dictRibbonButton.GetValue<bool>("isToggled");

            // A missing isEnabled key defaults to enabled.
            this.m_bEnabled = dictRibbonButton.ContainsKey("isEnabled") ? (bool)dictRibbonButton["isEnabled"] : true;

            if (dictRibbonButton.ContainsKey("menu"))
            {
                Menu = new RibbonMenu(
                    (Dictionary<string, object>)dictRibbonButton["menu"],
                    m_commandSender,
                    m_container,
                    null);
            }
			if (dictRibbonButton.ContainsKey("border"))
			{
                this.Border = new Border((Dictionary<string, object>)dictRibbonButton["border"]);
			}
			if (dictRibbonButton.ContainsKey("clear"))
			{
                this.Clear = (string)dictRibbonButton["clear"];
            }
            if (dictRibbonButton.ContainsKey("buttonText"))
            {
                if (dictRibbonButton.ContainsKey("image"))
                    throw new ArgumentException("A ribbon button must not contain both an image and button text.");
                // Stored in the field directly, so no ButtonText command is sent during
                // construction.
                this.m_strText = (string)dictRibbonButton["buttonText"];
            }
            return;
        }

        /// <summary>
        /// This method raises the <see cref="RibbonButton.Clicked"/> event.
        /// </summary>
        protected virtual void OnClicked()
        {
            // Does nothing when no handler is attached.
            if (this.Clicked != null)
            {
                this.Clicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Application-code interface for sending control properties to client.
        /// </summary>
        /// <param name="stateType">ControlStateType</param>
        /// <param name="toggled">input parameters</param>
        private void sendStateToClient(RibbonButtonStateType stateType, object toggled)
        {
            // The value being reported, whatever the state type, travels in Parameters.
            var state = new
            {
                ButtonName = this.Name,
                TabName = m_container.Name,
                StateType = stateType,
                Parameters = toggled
            };
            m_commandSender.SendCommand(ServerCommand.RibbonButtonState, state);
        }

		/// <summary>
		/// This function splits a multi-word string into two lines
		/// whenever the button size is large.
		/// </summary>
		/// <param name="strToScale">The string which potentially gets scaled.</param>
		/// <returns></returns>
		private string modifyTextIfLarge(string strToScale)
		{
			if (ButtonSize == RibbonButtonSize.Large)
			{
				return abbreviate(strToScale);
			}
			return strToScale;
		}

		/// <summary>
		/// Examples: "Paragraph" (9 characters) stays as it is. "Insert Table" becomes
		/// "Insert\nTable". Three words put two words on the first line, since ceil(1.5) = 2. Four
		/// words split two and two. Splitting is on single spaces, so double spaces create empty
		/// words that count toward the split.
		/// </summary>
		static string abbreviate(string input)
		{
			// no abbreviation desired
			if (input.Length <= 10) return input;

			// assume it's already abbreviated
			if (input.Contains('\n')) return input;

			var splitWords = input.Split(' ');
			switch (splitWords.Length)
			{
				// A single long word is never broken.
				case 1:
					return input;
				case 2:
					// first one on first line
					// second one on second line
					return string.Join("\n", splitWords);
				default:
					// split in the middle
					// first part on first line
					// rest on second line
					var firstPartCount = (int)Math.Ceiling(splitWords.Length / 2.0);
					return string.Join(" ", splitWords.Take(firstPartCount)) + "\n" + string.Join(" ", splitWords.Skip(firstPartCount));
			}
		}
    }
}
