/*
 * Three priorities numbered from 1: Minimal 1, Normal 2, Maximum 3.
 */
namespace Frames
{
    enum Priority
    {
        Minimal = 1,
        Normal,
        Maximum
    }
}
