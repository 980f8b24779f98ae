using System;
using System.Collections.Generic;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    /// <summary>
    /// This UI element can be used to edit text and numbers or to display information. It also provides events to tie custom code to other UI events.
    /// </summary>
    /// <seealso cref="NorvoZo.Web.Server.Process.Ribbon.RibbonControl" />
    internal class RibbonTextBox : NorvoZo.Web.Server.Process.Ribbon.RibbonControl
    {
        private double m_value;
        private int? m_width;

        private string m_textBoxText = "";
        private bool m_isNumeric;
        private double? m_step;
        private double? m_min;
        private double? m_max;

        private bool m_keyDownCausesChangeEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonTextBox"/> class.
        /// </summary>
        /// <param name="tabDictionary">The tab dictionary.</param>
        /// <param name="commandSender">The command sender.</param>
        /// <param name="container">The container.</param>
        public RibbonTextBox(Dictionary<string, object> tabDictionary,
            CommandSender commandSender, RibbonTab container)
            : base(tabDictionary, commandSender, container)
        {
            // Configuration is applied after the base constructor, so Name, the container and the
            // command sender are already set when Number sends state.
            ParseDictionary(tabDictionary);
        }

        /// <summary>
        /// UI TextBox content (not numeric!)
        /// Display Name: 'text'
        /// </summary>
        /// <value>Text value</value>
        public string Text
        {
            get { return m_textBoxText; }
            set
            {
                // Null is stored as an empty string, so the getter never returns null and null and
                // empty count as the same text.
                if (value == null)
                    value = "";

                // Assigning the current text sends nothing to the browser, which avoids redundant
                // commands.
                if (m_textBoxText == value)
                    return;

                m_textBoxText = value;
                SendTextBoxState(RibbonTextBoxStateType.Text, value);
            }
        }

        /// <summary>
        /// UI TextBox width.
        /// Display Name: 'width'
        /// </summary>
        /// <value>Width, or null if not set</value>
        public int? Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        /// <summary>
        /// Non-numeric UI TextBox if <c>false</c> and numeric if <c>true</c>.
        /// Display Name: 'isNumeric'
        /// </summary>
        /// <value>Whether or not this element is numeric</value>
        public bool IsNumeric
        {
            get { return m_isNumeric; }
            private set { m_isNumeric = value; }
        }

        /// <summary>
        /// UI TextBox value (only if UI element is numeric): The value of UI element.
        /// Display Name: 'value'
        /// </summary>
        /// <value>Value of the UI element</value>
        internal double Number
        {
            get { return m_value; }
            set
            {
                // Exact floating-point comparison: only a bitwise-equal value skips the send, so
                // 0.1 + 0.2 assigned over 0.3 still sends an update.
                if (m_value == value)
                    return;

                m_value = value;
                SendTextBoxState(RibbonTextBoxStateType.Number, value);
            }
        }

        /// <summary>
        /// UI TextBox step value (only if UI element is numeric): The incremental or decremental value when the up and down arrows are clicked on the UI element.
        /// Display Name: 'step'
        /// </summary>
        /// <value>Currently set step width</value>
        public double? Step
        {
            get { return m_step; }
            set { m_step = value; }
        }

        /// <summary>
        /// UI TextBox min (only if UI element is numeric): The minimum value allowed by the UI element.
        /// Display Name: 'min'
        /// </summary>
        /// <value>Minimum value allowed in this UI element</value>
        public double? Min
        {
            get { return m_min; }
            set { m_min = value; }
        }

        /// <summary>
        /// UI TextBox max (only if UI element is numeric): The maximum value allowed by the UI element.
        /// Display Name: 'max'
        /// </summary>
        /// <value>Maximum value allowed in the UI element</value>
        public double? Max
        {
            get { return m_max; }
            set { m_max = value; }
        }

        /// <summary>
        /// Whether a key down in the UI element causes a change event.
        /// </summary>
        /// <value><c>true</c> if [key down causes change event]; otherwise, <c>false</c>.</value>
        public bool KeyDownCausesChangeEvent
        {
            get { return m_keyDownCausesChangeEvent; }
            set { m_keyDownCausesChangeEvent = value; }
        }

        /// <summary>
        /// Gets the type of the control.
        /// </summary>
        /// <value>The type of the control</value>
        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.TextBox; }
        }

        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Occurs when [entered].
        /// </summary>
        public event EventHandler Entered;

        /// <summary>
        /// Occurs when [left].
        /// </summary>
        public event EventHandler Left;

        /// <summary>
        /// Occurs when [key pressed].
        /// </summary>
        public event EventHandler<GenericEventArgs<string>> KeyPressed;

        /// <summary>
        /// Called when [serialization].
        /// </summary>
        protected override void PrepareForSerializationInternal(dynamic expando, RibbonControl.SerializationDepth fetchType = RibbonControl.SerializationDepth.Deep)
        {
            expando.width = this.Width;
            expando.text = m_textBoxText;
            // The number is always serialized, even for a text box, where it stays 0 unless
            // SetValue changed it.
            expando.number = m_value;

            expando.isNumeric = this.IsNumeric;

            // Step, min and max are written only for numeric boxes and only when set, so unset
            // limits are absent from the serialized state rather than null.
            if (expando.isNumeric)
            {
                if (this.Step.HasValue)
                    expando.step = this.Step;

                if (this.Min.HasValue)
                    expando.min = this.Min;

                if (this.Max.HasValue)
                    expando.max = this.Max;
            }

            expando.keyDownCausesChangeEvent = this.KeyDownCausesChangeEvent;
        }

        /// <summary>
        /// Parses dictionary containing all needed properties for updating serializable properties.
        /// </summary>
        /// <param name="tabDictionary">The tab dictionary.</param>
        private void ParseDictionary(Dictionary<string, object> tabDictionary)
        {
            // The numeric flag is read first because it decides below whether step, min, max and
            // value are parsed or only reported as unsupported.
            IsNumeric = tabDictionary.GetValue<bool>("isNumeric");

            // A missing or null text entry is stored as an empty string, so Text never returns
            // null.
            m_textBoxText = tabDictionary.GetValue<string>("text") ?? "";

            if (IsNumeric)
            {
                // Numeric settings arrive as strings and are parsed with the invariant culture, so
                // "0.5" reads the same on every server locale; a non-string entry fails the cast
                // and unparsable text throws, aborting construction.
                if (tabDictionary.ContainsKey("step"))
                    Step = double.Parse((string)tabDictionary["step"], System.Globalization.CultureInfo.InvariantCulture);
                if (tabDictionary.ContainsKey("min"))
                    Min = double.Parse((string)tabDictionary["min"], System.Globalization.CultureInfo.InvariantCulture);
                if (tabDictionary.ContainsKey("max"))
                    Max = double.Parse((string)tabDictionary["max"], System.Globalization.CultureInfo.InvariantCulture);
                // Value is set through Number, so a parsed value other than the current one, which
                // starts at 0, sends a state command to the browser during construction; a value
                // of 0 sends nothing.
                if (tabDictionary.ContainsKey("value"))
                    Number = double.Parse((string)tabDictionary["value"], System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // In a text-only box these keys are ignored with a console note rather than
                // rejected, so one configuration can be shared without failing.
                if (tabDictionary.ContainsKey("step"))
                    Console.WriteLine("RibbonTextBox.ParseDictionary: 'step'" +
                        "-Property is not available in non-numeric UI Elements.");
                if (tabDictionary.ContainsKey("min"))
                    Console.WriteLine("RibbonTextBox.ParseDictionary: 'min'" +
                        "-Property is not available in non-numeric UI Elements.");
                if (tabDictionary.ContainsKey("max"))
                    Console.WriteLine("RibbonTextBox.ParseDictionary: 'max'" +
                        "-Property is not available in non-numeric UI Elements.");
                if (tabDictionary.ContainsKey("value"))
                    Console.WriteLine("RibbonTextBox.ParseDictionary: 'value'" +
                        "-Property is not available in non-numeric UI Elements.");
            }

            this.Width = tabDictionary.GetValue<int?>("width");
            this.KeyDownCausesChangeEvent = tabDictionary.GetValue<bool>("keyDownCausesChangeEvent");
        }

        /// <summary>
        /// Sets the text and number values without notifying the client
        /// and raises the <see cref="E:Changed" /> event.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="number">The number.</param>
        public void SetValue(string text, double number)
        {
            // Text and number are written to the fields, not through the properties, so no state
            // is sent back to the browser; this suits values that came from the client, and only
            // the Changed event is raised.
            m_textBoxText = text ?? "";
            m_value = number;
            OnChanged();
        }

        /// <summary>
        /// Raises the <see cref="E:Entered" /> event.
        /// </summary>
        internal void NotifyEntered()
        {
            OnEntered();
        }

        /// <summary>
        /// Raises the <see cref="E:Left" /> event.
        /// </summary>
        internal void NotifyLeft()
        {
            OnLeft();
        }

        /// <summary>
        /// Raises the <see cref="E:KeyPressed" /> event.
        /// </summary>
        /// <param name="keyValue">The key value.</param>
        internal void NotifyKeyPressed(string keyValue)
        {
            OnKeyPressed(keyValue);
        }

        /// <summary>
        /// Sets the selection of the UI TextBox.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void SetSelection(int x, int y)
        {
            SendTextBoxState(RibbonTextBoxStateType.Selection, new { x = x, y = y });
        }

        /// <summary>
        /// Sets the text and the selection of the UI TextBox.
        /// </summary>
        /// <param name="tabName">Name of the tab.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        internal void SetTextSelection(string tabName, int x, int y)
        {
            // Uses the same Selection state type as SetSelection; the extra tabName field is the
            // only difference in the payload.
            SendTextBoxState(RibbonTextBoxStateType.Selection, new
            {
                tabName = tabName,
                x = x,
                y = y
            });
        }

        /// <summary>
        /// Sends the changed event.
        /// </summary>
        protected virtual void OnChanged()
        {
            // The handler is copied to a local so a subscriber removed on another thread between
            // the check and the call cannot cause a null invocation.
            var handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sends the entered event.
        /// </summary>
        protected virtual void OnEntered()
        {
            var handler = Entered;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sends the left event.
        /// </summary>
        protected virtual void OnLeft()
        {
            var handler = Left;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sends the key pressed event.
        /// </summary>
        /// <param name="key">The key.</param>
        protected virtual void OnKeyPressed(string key)
        {
            var handler = KeyPressed;
            if (handler != null)
                handler(this, new GenericEventArgs<string>(key));
        }

        /// <summary>
        /// Sends the state of the UI TextBox to the client.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        private void SendTextBoxState(RibbonTextBoxStateType type, object value)
        {
            // The browser finds the box by its own name together with its container's name, so
            // both must match the client-side element.
            var p = new
            {
                name = this.Name,
                container = m_container.Name,
                type = type,
                value = value
            };

            m_commandSender.SendCommand(NorvoZo.Web.Server.ServerCommand.RibbonTextBoxState, p);
        }
    }
}
