namespace NorvoZo.Web
{
  /// <summary>
  /// Document edit mode.
  /// </summary>
  public enum EditMode
  {
    /// <summary>
    /// Default text input mode.
    /// </summary>
    Edit = 0x00000001,
    /// <summary>
    /// ReadOnly is 3, the same bits as Edit | ReadAndSelect. Only UsePassword is a separate bit.
    /// </summary>
    ReadAndSelect = 0x00000002,
    ReadOnly = 0x00000003,

    /// <summary>
    /// Forces the user to enter a password if editing is not allowed.
    /// </summary>
    /// <remarks>
    /// This value is a mask and can be combined with other edit modes.
    /// </remarks>
    UsePassword = 0x00000800
  }
}
