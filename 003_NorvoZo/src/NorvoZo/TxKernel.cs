/*
 * Declares an internal class whose only member is an empty constructor, so instances hold no
 * state.
 */
namespace NorvoZo
{
	internal class TxKernel
	{
		public TxKernel()
		{
		}
	}
}
