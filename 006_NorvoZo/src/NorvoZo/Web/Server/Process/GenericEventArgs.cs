/*
 * Cancelable event arguments that carry one read-only value of any type, fixed at construction and
 * exposed through Value.
 */
using System.ComponentModel;
using System.Reflection;

namespace NorvoZo.Web.Server.Process
{
    [System.Reflection.Obfuscation(Exclude = true)]
    class GenericEventArgs<TValue> : CancelEventArgs
    {
        [Obfuscation(Exclude = true)]
        readonly TValue m_value;

        public GenericEventArgs(TValue value)
        {
            this.m_value = value;
        }

        [Obfuscation(Exclude = true)]
        public TValue Value
        {
            get { return this.m_value; }
        }
    }
}
