namespace NorvoZo.Web.Server.Process.Ribbon
{
    /// <summary>
    /// Handles the change of the named property of a ribbon object.
    /// </summary>
    delegate void PropertyChangedAction(object sender, string propertyName);
}
