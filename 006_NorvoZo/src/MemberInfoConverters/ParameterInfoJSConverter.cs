using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using System.Reflection;

namespace MemberInfoConverters
{
    /// <summary>
    /// Helper class, allowing the JavaScript serializer to convert a dictionary
    /// with key "value" to a method parameter object instance.
    /// </summary>
    class ParameterValue : IEquatable<ParameterInfo>
    {
        public ParameterValue(object value)
        {
            Value = value;
            Name = "";
        }

        public object Value { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            var name = string.IsNullOrEmpty(Name) ? "UNNAMED PARAMETER" : Name;

            return string.Format("{0}: {1}", name, Value);
        }



        /// <summary>
        /// Matching rule for overload selection: a null value fits only reference or Nullable
        /// parameters, an object parameter takes anything, otherwise the runtime type must equal
        /// the parameter type exactly.
        /// </summary>
        public bool Equals(System.Reflection.ParameterInfo other)
        {
            bool isNullableType = !other.ParameterType.IsValueType ||
                Nullable.GetUnderlyingType(other.ParameterType) != null;

            // Null values can be converted to any apparent type,
            // and any value can be null.
            if (Value == null)
            {
                return isNullableType;
            }

            // Any value can be assigned to a parameter of type object.
            if (other.ParameterType == typeof(Object))
            {
                return true;
            }

            // Assuming the parameter is not of type object,
            // compare the underlying type information.
            return (Value.GetType() == other.ParameterType);
        }
    }

    class ParameterValueConverter : JavaScriptConverter
    {
        /// <summary>
        /// Turns a dictionary such as { "value": 5 } into a ParameterValue holding 5 with an empty
        /// name.
        /// </summary>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (!dictionary.ContainsKey("value"))
            {
                throw new ArgumentException("ParameterInfoJSConverter.Deserialize(): Missing 'value' property.");
            }

            object value = dictionary["value"];

            return new ParameterValue(value);
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            // This converter only reads incoming parameters; serializing a ParameterValue throws.
            throw new NotSupportedException();
        }

        public override IEnumerable<Type> SupportedTypes
        {
            get { return new Type[] { typeof(ParameterValue) }; }
        }
    }
}
