using System.Windows.Forms;

namespace NorvoZo
{
  /// <summary>
  /// Specifies the alignment of a ruler bar.
  /// </summary>
  public enum RulerBarAlignment
  {
    /// <summary>
    /// The ruler bar is placed at the top.
    /// </summary>
    Top = 65536,
    /// <summary>
    /// The ruler bar is placed at the left.
    /// </summary>
    Left = 131072
  }
}
