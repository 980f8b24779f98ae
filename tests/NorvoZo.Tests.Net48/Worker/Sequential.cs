using Xunit;

// The worker sessions of these tests run in this one process and draw with GDI+ (libgdiplus under
// Mono), which is not safe to use from two sessions at once: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
