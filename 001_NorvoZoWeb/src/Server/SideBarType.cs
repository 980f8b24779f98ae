/*
 * Bit flags with one per side bar; All is 7, the three combined.
 */
using System;
using System.Reflection;

namespace NorvoZo.Web.Server;

[Obfuscation(Exclude = true)]
[Flags]
enum SideBarType
{
    None = 0,
    TrackChanges = 1,
    FieldNavigator = 2,
    Comments = 4,
    All = 7
}
