using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoZo;
using Xunit;

namespace NorvoZo.Tests.Wpf
{
    /// <summary>
    /// The parts of the WPF control's joins that run without WPF: the engine stand-in's
    /// notifications to the control's window procedure, and its spelling suggestions.
    /// </summary>
    public class WpfEngineStandInTests
    {
        [Fact]
        public void InputAndRightClickReachTheWindowProcedureAsNotifications()
        {
            ObteZoCore core = new ObteZoCore();
            List<EventMessage> messages = new List<EventMessage>();
            core.Create(p => { messages.Add((EventMessage)Marshal.PtrToStructure(p, typeof(EventMessage))); return true; });

            core.WndProc(Native.NativeMethods.WM_CHAR, 'a', 0);
            Assert.Equal("a", core.Text);
            Assert.Contains(messages, m => m.Message.Msg == (int)EventCode.TX_CHANGE);

            messages.Clear();
            core.WndProc(Native.NativeMethods.WM_RBUTTONUP, 0, 0);
            List<int> codes = messages.ConvertAll(m => m.Message.Msg);
            int menu = codes.IndexOf((int)EventCode.TX_TEXTCONTEXTMENUOPENING);
            int toolbar = codes.IndexOf((int)EventCode.TX_MINITOOLBAROPENING);
            Assert.True(menu >= 0 && toolbar > menu);
            Assert.Equal((int)ContextMenuLocation.Text, messages[toolbar].WParam);
        }

        [Fact]
        public void MisspelledWordsAreMarkedAndGetSuggestions()
        {
            ObteZoCore core = new ObteZoCore();
            core.Text = "the wrold";
            NorvoZo.Proofing.TXSpellChecker checker = new NorvoZo.Proofing.TXSpellChecker();
            core.SpellChecker = checker;

            MisspelledWord word = new MisspelledWordCollection(core).GetItem(5, MisspelledWordKind.Misspelled);
            Assert.NotNull(word);
            Assert.Null(new MisspelledWordCollection(core).GetItem(1, MisspelledWordKind.Misspelled));

            checker.CreateSuggestions("wrold", 3);
            Assert.Contains("world", checker.Suggestions);
        }
    }
}
