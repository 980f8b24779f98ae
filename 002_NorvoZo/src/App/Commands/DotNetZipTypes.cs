/*
 * Declares internal int-backed enums; only Permissions is marked as a bit-flag set, while the
 * others hold single named values.
 */
using System;

namespace App.Commands {

    [Flags]
    internal enum Permissions : int {
        /// <summary>
        /// Each value is a distinct power of two, so permissions can be OR-ed together and tested
        /// bit by bit.
        /// </summary>
        Read = 1,
        Write = 2,
        Execute = 4,
        Delete = 8,
        /// <summary>
        /// 15 is 1|2|4|8, so All equals every permission combined.
        /// </summary>
        All = 15
    }

    internal enum State : int {
        Idle = 0,
        Running = 1,
        Stopped = 2
    }

    internal enum Feature : int {
        Enabled = 1
    }

    internal enum Status : int {
        Created = 0,
        Queued = 1,
        Active = 2,
        Paused = 3,
        Finished = 4,
        Failed = 5
    }

    internal enum Severity : int {
        Low = 0,
        Medium = 1,
        High = 2,
        Critical = 3
    }

    internal enum Switch : int {
        Off = 0,
        On = 1
    }

    internal enum Step : int {
        First = 1,
        Second = 2
    }

    internal enum Choice : int {
        No = 0,
        Yes = 1
    }
}
