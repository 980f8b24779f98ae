/*
 * Models a named member, a property or a method, that a client refers to in JSON, and turns those
 * JSON dictionaries into typed objects. MemberInfoJsConverter reads the "type" entry to choose the
 * subclass. That subclass's dictionary constructor reads "name" through MemberInfo and, for
 * methods, also reads the "parameters" array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;

namespace NorvoZo.Web.Server.Process.Adapters
{
    internal abstract class MemberInfo
    {
        /// <summary>
        /// The parameterless form gives MemberType.Unknown and an empty name.
        /// </summary>
        public MemberInfo()
            : this(MemberType.Unknown, "")
        {
        }

        public MemberInfo(MemberType type, String name)
        {
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Throws ArgumentException when "name" is absent. A present but non-string value fails the
        /// cast with InvalidCastException, while a JSON null gives a null Name.
        /// </summary>
        public MemberInfo(MemberType type, IDictionary<String, Object> dictionary)
        {
            if (!dictionary.ContainsKey("name"))
                throw new ArgumentException("MemberInfo constructor: Missing 'name' property.");

            Name = (String)dictionary["name"];
            Type = type;
        }

        public MemberType Type { get; set; }
        public String Name { get; set; }
    }
}

namespace MemberInfoConverters
{
    using NorvoZo.Web.Server.Process.Adapters;

    internal class MemberInfoJsConverter : JavaScriptConverter
    {
        public override Object Deserialize(IDictionary<String, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (!dictionary.ContainsKey("type"))
                throw new ArgumentException("MemberInfoJSConverter.Deserialize(): Missing 'type' property.");

            // The unboxing cast needs a boxed value of MemberType's underlying integer type; a
            // string such as "Method" throws InvalidCastException. MemberType.Unknown falls to the
            // default branch and throws.
            switch ((MemberType)dictionary["type"])
            {
                case MemberType.Property:
                    return new PropertyMemberInfo(dictionary);
                case MemberType.Method:
                    return new MethodMemberInfo(dictionary);
                default:
                    throw new ArgumentException("MemberInfoJSConverter.Deserialize(): Unknown member type.");
            }
        }

        /// <summary>
        /// Only deserialization is supported; serializing a MemberInfo through this converter
        /// throws.
        /// </summary>
        public override IDictionary<String, object> Serialize(Object obj, JavaScriptSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The serializer consults this converter only when the target type is MemberInfo.
        /// </summary>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return new[] { typeof(MemberInfo) }; }
        }
    }

    internal class MethodMemberInfo : MemberInfo, IEquatable<MethodInfo>
    {
        public MethodMemberInfo(String name) : base(MemberType.Method, name)
        {
            Parameters = new List<ParameterValue>();
        }
        /// <summary>
        /// Without "parameters", Parameters is an empty list, as with the name-only constructor.
        /// </summary>
        public MethodMemberInfo(IDictionary<String, Object> dictionary) : base(MemberType.Method, dictionary)
        {
            Parameters = new List<ParameterValue>();
            if (dictionary.ContainsKey("parameters"))
            {
                var serializer = new JavaScriptSerializer();
                serializer.RegisterConverters(new[] { new ParameterValueConverter() });

                // Each element goes through a fresh serializer that has ParameterValueConverter
                // registered, and the order is kept. The entry must be an object[] or the cast
                // throws InvalidCastException.
                Parameters = ((object[])dictionary["parameters"]).Select(p => serializer.ConvertToType<ParameterValue>(p)).ToList();
            }
        }

        internal List<ParameterValue> Parameters { get; set; }

        /// <summary>
        /// Matches when the names are equal and other's parameters, taken in order, sequence-equal
        /// Parameters.
        /// </summary>
        public Boolean Equals(MethodInfo other)
        {
            if (Name != other.Name)
                return false;

            return other.GetParameters().SequenceEqual(Parameters);
        }
    }
}
