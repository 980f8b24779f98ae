/*
 * Holds a property member's name together with a value. It is built either from a bare name with a
 * null value, or from a deserialized dictionary that must carry a "value" entry.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using NorvoZo.Web.Server.Process.Adapters;

namespace MemberInfoConverters
{
    /// <summary>
    /// Serializable/deserializable property member info carrying a property value.
    /// </summary>
    class PropertyMemberInfo : MemberInfo
    {
        public PropertyMemberInfo(string name)
            : base(MemberType.Property, name)
        {
            this.Value = null;
        }

        public PropertyMemberInfo(IDictionary<string, object> input)
            : base(MemberType.Property, input)
        {
            if (!input.ContainsKey("value"))
                throw new ArgumentException("PropertyInfo constructor: missing 'value' property.");

            // A missing key throws, but a present null value is accepted. A decimal value is then
            // turned into a double, so 2.5m is stored as 2.5.
            this.Value = input["value"];

            // Decimal values are converted to double.
            if (this.Value is Decimal)
                this.Value = Convert.ToDouble(this.Value);
        }

        public object Value { get; set; }
    }
}
