/*
 * Bit flags for modifier keys that can be combined, so Shift with Ctrl is 5.
 */
using System;

namespace NorvoZo.Web.Server;

[Flags]
enum KeyModifierFlag
{
    Shift = 1,
    Alt = 2,
    Ctrl = 4
}
