/*
 * Adapter for hypertext links that adds the link target to the field adapter's properties and
 * serialized output.
 */
using System.Collections.Generic;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class HypertextLinkAdapter : FieldAdapter<HypertextLink>
    {
        public HypertextLinkAdapter(HypertextLink hypertextlink, int index = -1) :
            base(hypertextlink, index)
        {
        }

        public string Target
        {
            get { return m_wrapped.Target; }
            set { m_wrapped.Target = value; }
        }

        public override Dictionary<string, object> Serialize()
        {
            var result = base.Serialize();
            // Adds the target on top of every key the base field dictionary already holds.
            result["target"] = this.Target;

            return result;
        }
    }
}
