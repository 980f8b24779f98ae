extern alias worker;

using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using ServerCommand = worker::NorvoZo.Web.Server.ServerCommand;

namespace NorvoZo.Tests.Worker
{
    /// <summary>
    /// The spell check dialog of the worker on the stand-in of the spell checker assembly
    /// (stubs/txspell), found as the worker finds it: through the registry key that names its
    /// folder. The key goes into a Mono registry store of the test's own (MONO_REGISTRY_PATH), and
    /// the worker runs in an application domain of its own, as it looks the assembly up once per
    /// domain: the other tests run without it.
    /// </summary>
    [Collection(WorkerSession.Collection)]
    public class SpellCheckDialogTests
    {
        private const int PlainText = 16, HTMLDialog = 1, SpellCheckDialog = 20, Change = 4, SuggestionSelected = 6;

        /// <summary>Runs a session in the domain with the key; answers the dialog states and the text.</summary>
        public sealed class Session : MarshalByRefObject
        {
            public string[] FindSuggestChange(string standInFolder, string text, string correction)
            {
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(
                    @"SOFTWARE\Microsoft\.NETFramework\v4.0.30319\AssemblyFoldersEx\TX Spell 10.0 .NET for Windows Forms").SetValue(null, standInFolder);
                using (var session = new WorkerSession())
                {
                    session.Start();
                    session.Send(ServerCommand.LoadText, PlainText, 0, 0, text);
                    session.ReceiveUntil(p => p.Command == ServerCommand.LoadText);
                    session.Send(ServerCommand.EnableSpellChecking, 1);
                    session.Send(ServerCommand.ShowDialog, HTMLDialog, SpellCheckDialog);
                    string shown = session.ReceiveUntil(p => p.Command == ServerCommand.ShowDialog).Last().Text;
                    session.Send(ServerCommand.SpellCheckDialogCommand, SuggestionSelected, 0, 0, correction);
                    session.Send(ServerCommand.SpellCheckDialogCommand, Change);
                    string changed = session.ReceiveUntil(p => p.Command == ServerCommand.HTMLDialogState).Last().Text;
                    return new[] { shown, changed, session.SavePlainText() };
                }
            }
        }

        [Fact]
        public void SpellCheckDialog_FindsTheFirstMisspelledWord_SuggestsNearestWords_ChangeCorrectsItAndGoesOn()
        {
            string testFolder = AppDomain.CurrentDomain.BaseDirectory;
            string configuration = new DirectoryInfo(testFolder).Parent.Name;
            string standIn = Path.GetFullPath(Path.Combine(testFolder, "..", "..", "..", "..", "..", "stubs", "txspell", "bin", configuration, "net48"));
            string store = Path.Combine(Path.GetTempPath(), "norvozo-registry-" + Guid.NewGuid().ToString("N"));
            string before = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
            AppDomain domain = AppDomain.CreateDomain("worker with TXSpell", null, new AppDomainSetup
            {
                ApplicationBase = testFolder,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            });
            string[] answers;
            try
            {
                var session = (Session)domain.CreateInstanceAndUnwrap(typeof(Session).Assembly.FullName, typeof(Session).FullName);
                answers = session.FindSuggestChange(standIn, "Helo wrold.", "Hello");
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", before);
                AppDomain.Unload(domain);
                Directory.Delete(store, true);
            }

            JObject shown = JObject.Parse(answers[0]), changed = JObject.Parse(answers[1]);
            Assert.Equal(new[] { 0, 4 }, new[] { (int)shown["TextArea"]["EmphasizedAreaStart"], (int)shown["TextArea"]["EmphasizedAreaEnd"] });
            Assert.Equal("English (United States)", (string)shown["Outcome"]["LblLangText"]);
            string[] suggestions = shown["Suggestions"]["Suggestions"].Select(s => (string)s).ToArray();
            Assert.Contains("Hello", suggestions);
            Assert.Equal(new[] { "Halo", "Hel", "Held", "Hell", "Hello" }, suggestions.Take(5));

            Assert.Equal("Hello wrold.", answers[2]);
            Assert.Equal("Hello wrold.", (string)changed["TextArea"]["Text"]);
            Assert.Equal(new[] { 6, 11 }, new[] { (int)changed["TextArea"]["EmphasizedAreaStart"], (int)changed["TextArea"]["EmphasizedAreaEnd"] });
            Assert.Equal(new[] { "wold", "world" }, changed["Suggestions"]["Suggestions"].Select(s => (string)s));
        }
    }
}
