/*
 * Provides the typed enumeration base for collection proxies. Both IEnumerable interfaces route to
 * one protected GetEnumerator. The enumerator base forwards MoveNext, Reset and Dispose to the
 * wrapped untyped enumerator, and subclasses supply a converted Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorvoZo.Web.Server.Process.ProxyClasses
{
    abstract class CollectionProxy<T> : ProxyClass, System.Collections.Generic.IEnumerable<T>
    {
        public CollectionProxy(object instance) : base(instance) { }

        IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();
        IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() => this.GetEnumerator();
        protected abstract IEnumerator<T> GetEnumerator();
    }

    abstract class CollectionProxyEnumerator<T> : System.Collections.Generic.IEnumerator<T>
    {
        protected readonly IEnumerator m_enumerator;

        public CollectionProxyEnumerator(IEnumerator enumerator)
        {
            m_enumerator = enumerator;
        }

        T System.Collections.Generic.IEnumerator<T>.Current => this.Current;

        public abstract T Current { get; }

        public void Dispose()
        {
            // A non-generic IEnumerator need not be disposable, so Dispose reaches the inner
            // enumerator only when it implements IDisposable.
            if (m_enumerator is IDisposable) ((IDisposable)m_enumerator).Dispose();
        }

        object IEnumerator.Current => this.Current;

        public bool MoveNext() => m_enumerator.MoveNext();

        public void Reset() => m_enumerator.Reset();
    }
}
