using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace NorvoZo.Web.Server.Properties
{
  [CompilerGenerated]
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
  internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
  {
    private static Settings defaultInstance = (Settings) System.Configuration.ApplicationSettingsBase.Synchronized((System.Configuration.ApplicationSettingsBase) new Settings());

    public static Settings Default
    {
      [DebuggerNonUserCode] get
      {
        return Settings.defaultInstance;
      }
    }
  }
}
