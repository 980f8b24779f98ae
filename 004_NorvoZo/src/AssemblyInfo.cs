using System.Runtime.CompilerServices;

// The tests reach the control behind its licence check (the internal constructor).
[assembly: InternalsVisibleTo("NorvoZo.Tests.Net48")]
