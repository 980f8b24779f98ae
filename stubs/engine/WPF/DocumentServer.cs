// Engine stand-in: the licence types of the document server the WPF reporting tab asks for. The
// mail merge, its data sources and its field adapters are in stubs/engine/DocumentServer.
namespace NorvoZo.DocumentServer
{
    public enum LicenseType { Trial = 0, Read = 1, Standard = 2, Professional = 3, Enterprise = 4 }
}
