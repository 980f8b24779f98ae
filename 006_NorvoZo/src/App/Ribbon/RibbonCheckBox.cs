using System;
using System.Linq;
using System.Collections.Generic;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    /// <summary>
    /// Represents a checkbox control.
    /// </summary>
	internal class RibbonCheckBox : RibbonControl
	{		
		/// <summary>
		/// Defaults to false. The constructor never reads a checked state from the dictionary.
		/// </summary>
		private bool m_IsChecked;
        private string m_Label;
        		
		/// <summary>
		/// Occurs when the IsChecked property has changed.
		/// </summary>
		internal event EventHandler IsCheckedChanged;

		/// <summary>
		/// Raises the <see cref="IsCheckedChanged" /> event.
		/// </summary>
		protected virtual void OnIsCheckedChanged()
		{
			// Provide any handler with the event
			if (this.IsCheckedChanged != null)
			{
				this.IsCheckedChanged(this, EventArgs.Empty);
			}
		}		
		        
		/// <summary>
		/// Gets the type of the control.
		/// </summary>
        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.CheckBox; }
        }

        /// <summary>
        /// Gets or sets a value indicated whether the control is checked.
        /// </summary>
        public bool IsChecked
        {
            get 
            { 
                return m_IsChecked; 
            }
            set 
            {
                if(m_IsChecked != value)
                {
                    // The state is stored first, so handlers see the new value. They run before
                    // the client message is sent.
                    m_IsChecked = value;
                    this.OnIsCheckedChanged();
                    SendStateCommand(RibbonCheckBoxStateType.IsChecked, value);
                }                
            }
        }

        /// <summary>
        /// Gets or sets the text label of the check box.
        /// </summary>
        public string Label
        {
            get { return m_Label; }
            // Changing this value sends nothing to the client. The client receives it only on the
            // next serialization.
            set { m_Label = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonCheckBox"/> class.
        /// </summary>
        internal RibbonCheckBox(Dictionary<string, object> dict, CommandSender commandSender, RibbonTab container)
            : base(dict, commandSender, container)
		{
            this.PopulateByDict(dict);
		}

        /// <summary>
        /// Populates the object by an Dictionary.
        /// </summary>
        /// <param name="dict">The object represented as an Dictionary.</param>
        private void PopulateByDict(Dictionary<string, Object> dict)
        {
            if (dict.ContainsKey("label"))
                m_Label = ((string)dict["label"]).ToLocalizedString(this.StringResourceOrigin);
        }

        /// <summary>
        /// Sets the IsChecked property internally.
        /// </summary>
        /// <param name="isChecked">Value to set IsChecked property to.</param>
        internal void SetChecked(bool isChecked)
        {
            // Unlike the IsChecked setter, this raises the event without sending a message back to
            // the client. The state came from the client, so echoing it is avoided.
            if(m_IsChecked != isChecked)
            {
                this.m_IsChecked = isChecked;
                this.OnIsCheckedChanged();
            }
        }

        #region Preparing Control for Serialization

        /// <summary>
        /// Prepares the object for serialization internally.
        /// </summary>
        /// <param name="expando">The expando object that is used for serialization.</param>
        /// <param name="fetchType">a <see cref="SerializationDepth"/> value that determines what data to fetch from the control.</param>
        protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep)
        {
            expando.isChecked = this.IsChecked;
            expando.label = this.m_Label;
        }

        #endregion // Preparing Control for Serialization

        private void SendStateCommand(RibbonCheckBoxStateType type, object value)
        {
            CheckBoxStateMessage<string, string, RibbonCheckBoxStateType, object> state = new CheckBoxStateMessage<string, string, RibbonCheckBoxStateType, object>(
                this.Name,
                this.m_container.Name,
                type,
                value);

            this.m_commandSender.SendCommand(ServerCommand.RibbonCheckBoxState, state);
        }
    }
}
