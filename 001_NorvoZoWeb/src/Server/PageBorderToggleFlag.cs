/*
 * One bit per side that can be combined; All is 15, which is all four sides together.
 */
using System;

namespace NorvoZo.Web.Server;

[Flags]
enum PageBorderToggleFlag
{
    Left = 1,
    Top = 2,
    Right = 4,
    Bottom = 8,
    All = 15
}
