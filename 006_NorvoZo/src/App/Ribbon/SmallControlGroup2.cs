/*
 * A ribbon group that differs from its base only by reporting the SmallControlGroup control type;
 * reading the definition dictionary is left entirely to the base class.
 */
using System;
using System.Collections.Generic;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    internal class SmallControlGroup2 : RibbonGroup2
    {
        /// <summary>
        /// Passes empty strings for both of the base's string parameters instead of reading a
        /// dictionary.
        /// </summary>
        private SmallControlGroup2(CommandSender commandSender, RibbonTab container)
            : base(String.Empty, String.Empty, commandSender, container)
        {
        }

        #region constructors / finalizer

        public SmallControlGroup2(Dictionary<string, Object> dict, CommandSender commandSender, RibbonTab container) : base(dict, commandSender, container)
        {
        }

        #endregion

        /// <summary>
        /// gets <see cref="RibbonControlType.SmallControlGroup" />
        /// </summary>
        public override RibbonControlType ControlType
        {
            get { return RibbonControlType.SmallControlGroup; }
        }
    }
}
