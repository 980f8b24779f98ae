extern alias web;

using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Rendering;
using web::NorvoZo.Web.MVC;
using Xunit;

namespace NorvoZo.Tests.Web
{
    public class EditorPageTests
    {
        [Fact]
        public void TheRazorHelperRendersTheEditorPageWithItsSettingsScriptAndPackageInfo()
        {
            string html = ((IHtmlHelper)null).NorvoZo().ObteZo(settings =>
            {
                settings.Dock = web::NorvoZo.Web.DockStyle.Window;
                settings.APIRoute = "editor";
            }).Render().Value;

            Assert.StartsWith("<div style=\"display: inline-block;position: absolute;", html);
            Assert.Contains("<div id=\"__txWebControlTempContainer\"", html);
            Assert.DoesNotContain("__SETTINGS__", html);
            Assert.DoesNotContain("__INFO_OBJECT__", html);

            var json = html.Split("var NorvoZoSettings = ")[1].Split(";</script>")[0];
            var settings = JsonDocument.Parse(json).RootElement;
            Assert.Equal("__txWebControlTempContainer", settings.GetProperty("TargetElementID").GetString());
            Assert.Equal("editor/", settings.GetProperty("APIRoute").GetString());
            Assert.Equal(21, settings.GetProperty("ConnectionID").GetString().Length);

            Assert.Contains("var NorvoZoPackageInfo = {\"Name\":\"NorvoZo.Web\"", html);
            Assert.Contains("new WebSocket(url, \"NorvoZo.Web\")", html);
            Assert.EndsWith("})(NorvoZoSettings);\n</script>\n</div>\n", html.ReplaceLineEndings("\n"));
        }
    }
}
