using System.Collections.Generic;
using System.Linq;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;

    /// <summary>
    /// Application field adapter
    /// </summary>
    [Obfuscation(Exclude = true)]
    class ApplicationFieldAdapter : FieldAdapter<ObteZoClasses.ApplicationField>
    {
        /// <summary>
        /// Creates a new instance of the ApplicationFieldAdapter class.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="index"></param>
        public ApplicationFieldAdapter(ObteZoClasses.ApplicationField field, int index = -1) : base(field, index) { }

        /// <summary>
        /// Gets or sets the format of the application field.
        /// </summary>
        public int Format
        {
            // A wrapped field that is not yet initialised throws on read; the catch lets
            // serialisation still succeed, with 12 returned as the fallback format value.
            get
            {
                try
                {
                    return (int)m_wrapped.Format;
                }
                catch
                {
                    //Return default if not initialised
                    return 12;
                }
            }
            // The integer from the script side is cast straight to the enum; an undefined value is
            // not rejected here.
            set { m_wrapped.Format = (ObteZoClasses.ApplicationFieldFormat)value; }
        }

        /// <summary>
        /// Gets or sets the arguments of the application field.
        /// </summary>
        public object[] Parameters
        {
            // Returns null instead of throwing when the wrapped field is not initialised, so
            // Serialize can run on a fresh field.
            get
            {
                try
                {
                    return m_wrapped.Parameters;
                }
                catch
                {
                    //Return default if not initialised
                    return null;
                }
            }
            // Every element must be a string; a non-string element makes Cast throw
            // InvalidCastException, and a null array throws before anything is assigned.
            set { m_wrapped.Parameters = value.Cast<string>().ToArray(); }
        }

        /// <summary>
        /// Gets or sets the type of the application.
        /// </summary>
        public string TypeName
        {
            // Returns null when the wrapped field is not initialised, matching the other getters
            // of this class.
            get
            {
                try
                {
                    return m_wrapped.TypeName;
                }
                catch
                {
                    //Return default if not initialised
                    return null;
                }
            }
            set { m_wrapped.TypeName = value; }
        }
        /// <summary>
        /// Serializes this object to JSON-ready object.
        /// </summary>
        /// <returns>Dictionary containing serialized data from this object</returns>
        public override Dictionary<string, object> Serialize()
        {
            // The base dictionary comes first, so the keys added below overwrite any base entries
            // with the same name.
            var ret = base.Serialize();

            ret["format"] = Format;
            ret["parameters"] = Parameters;
            ret["typeName"] = TypeName;

            return ret;
        }
    }
}
