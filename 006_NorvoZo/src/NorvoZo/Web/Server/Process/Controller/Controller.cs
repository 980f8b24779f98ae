/*
 * Abstract base that wraps one T, set at construction and replaceable through Source.
 */
namespace NorvoZo.Web.Server.Process.Controller
{
	internal abstract class Controller<T>
	{
		public T Source { get { return m_WrappedObject; } set { m_WrappedObject = value; } }
		private T m_WrappedObject;

		protected Controller(T t)
		{
			m_WrappedObject = t;
		}
	}
}
