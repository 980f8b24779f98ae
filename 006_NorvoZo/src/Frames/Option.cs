/*
 * An option enum whose only member, Single, has the value 1.
 */
using System;

namespace Frames
{
    internal enum Option
    {
        Single = 1
    }
}
