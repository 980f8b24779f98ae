/*
 * Numbers list format properties; codes 2 and 3 are unused, so FirstNumber is 4 and Type is 14.
 */
using System;

namespace NorvoZo.Web.Server;

enum ListFormatProperty
{
    BulletCharacter,
    BulletSize,
    FirstNumber = 4,
    FontName,
    FormatCharacter,
    HangingIndent,
    LeftIndent,
    Level,
    NumberFormat,
    RestartNumbering,
    TextAfterNumber,
    TextBeforeNumber,
    Type
}
