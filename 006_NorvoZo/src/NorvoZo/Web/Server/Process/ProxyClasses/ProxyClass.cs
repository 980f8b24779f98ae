/*
 * Base for reflection wrappers, holding the wrapped object, which subclasses may replace later.
 */
namespace NorvoZo.Web.Server.Process.ProxyClasses
{
    abstract class ProxyClass
    {
        public ProxyClass(object instance = null)
        {
            Instance = instance;
        }

        public object Instance { get; protected set; }
    }
}
