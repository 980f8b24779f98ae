// Engine stand-in: the value store behind the format and style objects. A value set is kept
// under the property's name and read back; an unset value reads as the type's default.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NorvoZo
{
    internal sealed class EngineValues
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Raised after a value is set, with the property's name.
        /// </summary>
        internal event Action<string> Changed;

        internal T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        internal T GetOr<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : defaultValue;
        }

        internal void Set<T>(T value, [CallerMemberName] string name = null)
        {
            values[name] = value;
            if (Changed != null)
                Changed(name);
        }

        internal bool IsSet(string name)
        {
            return values.ContainsKey(name);
        }

        internal void Reset(string name)
        {
            values.Remove(name);
        }

        internal void CopyTo(EngineValues target)
        {
            foreach (KeyValuePair<string, object> pair in values)
                target.Set(pair.Value is Array ? ((Array)pair.Value).Clone() : pair.Value, pair.Key);
        }
    }
}
