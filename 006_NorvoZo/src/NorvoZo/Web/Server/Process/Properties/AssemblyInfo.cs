using System.Runtime.CompilerServices;

// The net48 tests drive the worker's command host in-process.
[assembly: InternalsVisibleTo("NorvoZo.Tests.Net48")]
