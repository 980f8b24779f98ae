using System.Runtime.CompilerServices;

// The tests start behind the WebSocket accept, at the handler's internal entry.
[assembly: InternalsVisibleTo("NorvoZo.Tests.Net48")]
