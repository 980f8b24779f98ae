/*
 * Lets a JavaScript client reach objects by wrapping each one in an adapter whose public members
 * are found by reflection. A request is a list of member descriptions plus a direction. Call takes
 * the first entry; while entries remain, it reads that property or invokes that method, expects
 * another adapter back and passes the rest of the list to it. The last entry is read, written or
 * invoked on the adapter where the walk ends. PrepareForJsApi gives the client a hashcode and
 * index pair for each adapter, and Equals compares adapters by the same hash code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MemberInfoConverters;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    abstract class ObteZoClassAdapter
    {
        /// <summary>
        /// Gives the wrapped object without the generic type; TextFieldCollectionAdapter.Remove
        /// uses it to unwrap an adapter it has looked up.
        /// </summary>
        public abstract object Wrapped { get; }

        public abstract object Call(List<MemberInfo> callSequence, CallDirection dir);

        public abstract object PrepareForJsApi();

        /// <summary>
        /// The default throws NotSupportedException. Adapters with data to send, such as
        /// TableAdapter and the form field adapters, override it with a dictionary of their own
        /// fields.
        /// </summary>
        public virtual Dictionary<string, object> Serialize() =>
            throw new NotSupportedException(
                $"ObteZo adapter calss \"{GetType().Name}\" doesn't support serialization."
            );
    }

    [Obfuscation(Exclude = true)]
    abstract class ObteZoClassAdapter<T> : ObteZoClassAdapter
        where T : class
    {
        protected T m_wrapped;
        /// <summary>
        /// Position within a collection, or -1 when the adapter was built outside one; it is sent
        /// to the client next to the hashcode.
        /// </summary>
        protected int m_index;

        public ObteZoClassAdapter(T obj, int index = -1) {
            m_wrapped = obj;
            m_index = index;
        }

        public override object Wrapped => m_wrapped;

        /// <summary>
        /// Consumes the list in place: the first entry is removed before dispatch, so each step
        /// shortens the caller's list. An empty list makes First throw. The direction only affects
        /// the last entry, since every earlier entry is read or invoked. Example: a TableAdapter
        /// given [Rows, GetItem(2), IsHeader] with Set reads Rows, calls GetItem(2) on the row
        /// collection adapter, then sets IsHeader on the returned TableRowAdapter.
        /// </summary>
        public override object Call(List<MemberInfo> callSequence, CallDirection dir = CallDirection.Get) {
            var member = callSequence.First();
            callSequence.RemoveAt(0);

            if (callSequence.Count > 0)
                return Recurse(callSequence, dir, member);
            return AccessMember(dir, member);
        }

        /// <summary>
        /// Returns null for an adapter around null. Otherwise it returns the hashcode and index
        /// that the client passes back later, as in TextFieldCollectionAdapter.Remove.
        /// </summary>
        public override object PrepareForJsApi() =>
            m_wrapped == null ? null : new Dictionary<string, object> { 
                ["hashcode"] = GetHashCode(),
                ["index"] = m_index
            };

        /// <summary>
        /// Equal only when the other object is an ObteZoClassAdapter&lt;T&gt; of the same T with
        /// the same hash code, so each subclass's GetHashCode override defines identity.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as ObteZoClassAdapter<T>;
            if (other == null)
                return false;
            return GetHashCode() == other.GetHashCode();
        }

        /// <summary>
        /// Default identity is the wrapped object's own hash code; with a null wrapped object this
        /// throws NullReferenceException.
        /// </summary>
        public override int GetHashCode() => m_wrapped.GetHashCode();


        #region Unpacking class members and accessing them via reflection

        /// <summary>
        /// Looks the property up on the adapter's runtime type, not on the wrapped object, so a
        /// call sequence can reach only public members of the adapter class and its bases. A
        /// missing or write-only property raises an exception naming the class.
        /// </summary>
        object GetProperty(PropertyMemberInfo property) {
            var type = GetType();
            var prop = type.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
            if (prop == null)
                throw new Exception(
                    $"ObteZoClassAdapter<>.GetProperty(): " +
                    $"Public property '{property.Name}' not found in class '{type.Name}'."
                );

            var getter = prop.GetGetMethod();
            if (getter == null)
                throw new Exception(
                    $"ObteZoClassAdapter<>.GetProperty(): " +
                    $"Property {type.Name}.{property.Name} is write only."
                );

            return getter.Invoke(this, null);
        }


        /// <summary>
        /// Same lookup as GetProperty, but it invokes the public setter with the value carried in
        /// the property description, and fails when there is no setter.
        /// </summary>
        void SetProperty(PropertyMemberInfo property) {
            var type = GetType();
            var prop = type.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
            if (prop == null)
                throw new Exception(
                    $"ObteZoClassAdapter<>.SetProperty(): " +
                    $"Public property '{property.Name}' not found in class '{type.Name}'."
                );


            var setter = prop.GetSetMethod();
            if (setter == null)
                throw new Exception(
                    $"ObteZoClassAdapter<>.SetProperty(): " +
                    $"Property {type.Name}.{property.Name} is read only."
                );

            setter.Invoke(this, new object[] { property.Value });
        }


        /// <summary>
        /// Overloads such as Select() and Select(int, int, int, int) both come back from
        /// GetMethods, so the description's Equals must leave exactly one candidate; none or
        /// several raise an exception. Arguments are passed in the order of the description's
        /// parameters.
        /// </summary>
        object CallMethod(MethodMemberInfo method) {
            var type = GetType();
            var targets = (from mi in type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                           where method.Equals(mi)
                           select mi).ToArray();

            if (targets.Length == 0)
                throw new Exception(
                    $"ObteZoClassAdapter<>.CallMethod(): No version of public method '{method.Name}' "
                    + $"with the specified parameters found in class '{type.Name}'.");
            if (targets.Length > 1)
                throw new Exception(
                    $"ObteZoClassAdapter<>.CallMethod(): " +
                    $"Ambiguous method call {type.Name}.{method.Name}()");


            return targets[0].Invoke(this, (
                from p in method.Parameters
                select p.Value
            ).ToArray());
        }


        /// <summary>
        /// Final step of a call: a property is read or written according to the direction, and a
        /// method is invoked with its result returned. A set returns null.
        /// </summary>
        object AccessMember(CallDirection dir, MemberInfo member) {
            switch (member.Type) {
                case MemberType.Property:
                    var prop = (PropertyMemberInfo)member;
                    switch (dir) {
                        case CallDirection.Get:
                            return GetProperty(prop);

                        case CallDirection.Set:
                            SetProperty(prop);
                            return null;

                        default:
                            throw new Exception(
                                $"ObteZoClassAdapter<>.AccessMember(): " +
                                $"Unknown property direction '{dir}' (Property name: '{member.Name}')"
                            );
                    }

                case MemberType.Method:
                    return CallMethod((MethodMemberInfo)member);

                default:
                    throw new Exception(
                        $"ObteZoClassAdapter<>.AccessMember(): " +
                        $"Invalid member type '{member.Type}' (Member name: '{member.Name}')."
                    );
            }
        }


        /// <summary>
        /// Intermediate step: the member is read or invoked whatever the direction, and its result
        /// must itself be an adapter, or the walk stops with an exception naming what came back (or
        /// null). The rest of the list then goes to that adapter's Call, which is how members such
        /// as Cells or Rows chain into further steps.
        /// </summary>
        object Recurse(List<MemberInfo> callSequence, CallDirection dir, MemberInfo member) {
            object obj;
            switch (member.Type) {
                case MemberType.Property:
                    obj = GetProperty((PropertyMemberInfo)member);
                    break;

                case MemberType.Method:
                    obj = CallMethod((MethodMemberInfo)member);
                    break;

                default:
                    throw new Exception(
                        $"ObteZoClassAdapter<>.Recurse(): " +
                        $"Invalid member type '{member.Type}' (Member name: '{member.Name}')."
                    );
            }

            var other = obj as ObteZoClassAdapter;
            if (!(obj is ObteZoClassAdapter)) {
                var got = obj == null ? "null" : obj.GetType().Name;
                throw new Exception(
                    $"ObteZoClassAdapter<>.Recurse(): "
                    + $"Something is wrong with an intermediate step "
                    + $"in the call sequence. "
                    + $"Was expecting a ObteZoClassAdapter, got {got} instead.\n"
                    + $"({member.Type} name in call sequence: '{member.Name}')");
            }


            return other.Call(callSequence, dir);
        }

        #endregion
    }
}
