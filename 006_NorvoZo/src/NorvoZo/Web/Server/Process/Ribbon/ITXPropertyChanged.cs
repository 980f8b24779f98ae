/*
 * Contract for types that raise PropertyChanged through a PropertyChangedAction delegate.
 */
namespace NorvoZo.Web.Server.Process.Ribbon
{
    interface ITXPropertyChanged
    {
        event PropertyChangedAction PropertyChanged;
    }
}
