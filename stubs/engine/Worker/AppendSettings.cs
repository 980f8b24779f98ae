// Engine stand-in: how a document appended to the contents is formatted.
using System;

namespace NorvoZo
{
    [Flags]
    public enum AppendSettings
    {
        None = 0,
        StartWithNewSection = 1,
        KeepSectionProperties = 2,
        ApplyTextFormatting = 4
    }
}
