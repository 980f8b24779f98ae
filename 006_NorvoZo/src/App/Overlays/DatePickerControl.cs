/*
 * Holds a date-picker overlay's value as a string. Assigning the public Value property stores the
 * new string and sends it as a Value state through the base control, serialization writes it out
 * as "value", and SetValueInternal stores a new string and raises OnChange without sending any
 * state.
 */
using System.Windows.Forms;

namespace App.Overlays
{
    internal class DatePickerControl : NorvoZo.Web.Server.Process.OverlayControl
    {
        private string currentValue;
        public const string DatePickerId = "txDatePicker";
        public DatePickerControl(string name, System.Drawing.Point location, string fontName, double fontSize,
            string initialValue, NorvoZo.Web.Server.Process.CommandSender sender)
            : base(name, location, null, fontName, fontSize, false,
                false, sender)
        {
            this.currentValue = initialValue;
        }

        public override NorvoZo.Web.Server.Process.OverlayControlType ControlType
        {
            get
            {
                return NorvoZo.Web.Server.Process.OverlayControlType.DatePicker;
            }
        }

        public string Value
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                // Only an actual change is sent, so assigning the same string again sends no
                // command.
                if (this.currentValue != value)
                {
                    this.currentValue = value;
                    this.SendControlState(
                        NorvoZo.Web.Server.Process.OverlayControlStateType.Value,
                        this.currentValue);
                }
            }
        }

        public static readonly System.Drawing.Size DefaultSize = new
            System.Drawing.Size(4, 3);

        protected override void PrepareForSerializationInternal(object expando)
        {
            ((dynamic)expando).value = this.currentValue;
        }

        /// <summary>
        /// Unlike the Value setter, this skips SendControlState, so only OnChange listeners hear of
        /// the new value and nothing is sent back out through the sender.
        /// </summary>
        internal void SetValueInternal(string newValue)
        {
            this.currentValue = newValue;
            this.OnChange(newValue);
        }
    }
}
