/*
 * Wraps ribbon buttons built from the buttons entry of the definition dictionary. The constructor
 * creates one button per entry, sharing this control's command sender and container, and adds them
 * to the children; Buttons filters the children back to buttons, and serialization writes only
 * that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    internal class StackedButtonWrapper2 : RibbonControl
    {
        #region constructors / finalizer

        public StackedButtonWrapper2(Dictionary<string, Object> dict, CommandSender commandSender, RibbonTab container) : base(dict, commandSender, container)
        {
            ParseDictionary(dict);
        }

        #endregion

        #region properties

        public RibbonButton[] Buttons
        {
            get
            {
                return this.Children.OfType<RibbonButton>().ToArray();
            }
        }

        #endregion

        #region ControlType

        /// <summary>
        /// gets <see cref="RibbonControlType.StackedButtonWrapper" />
        /// </summary>
        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.StackedButtonWrapper; }
        }

        #endregion

        protected override void PrepareForSerializationInternal(dynamic expando, SerializationDepth fetchType = SerializationDepth.Deep)
        {
            expando.buttons = Buttons.Select(b => b.PrepareForSerialization(fetchType)).ToArray();
        }

        private void ParseDictionary(Dictionary<string, Object> dict)
        {
            // The entry must be an object array of string-keyed dictionaries; Cast checks elements
            // lazily, so a wrong element throws InvalidCastException while the buttons are added.
            var buttonDefinitions = ((Object[])dict["buttons"]).Cast<Dictionary<string, Object>>();

            Children.AddRange(buttonDefinitions.Select(def => new RibbonButton(def, m_commandSender, m_container)));
        }
    }
}
