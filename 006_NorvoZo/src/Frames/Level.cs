/*
 * A two-step level where Low is 0 and High is 1.
 */
namespace Frames
{
    internal enum Level
    { 
        Low,
        High
    }
}
