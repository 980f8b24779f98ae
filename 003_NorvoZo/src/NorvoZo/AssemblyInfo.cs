using System.Runtime.CompilerServices;

// The controls, the worker and the tests use the core's internal members.
[assembly: InternalsVisibleTo("NorvoZo.Windows.Forms")]
[assembly: InternalsVisibleTo("NorvoZo.WPF")]
[assembly: InternalsVisibleTo("NorvoZo.Web.Server.Process")]
[assembly: InternalsVisibleTo("NorvoZo.Tests.Net48")]
