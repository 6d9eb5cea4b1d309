using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static Adjstuf.Tests.ScreenTests;

namespace Adjstuf.Tests
{
    /// <summary>
    /// The log's paths are relative to the current folder, so each test works in a folder of its own.
    /// </summary>
    public class LogFileTests
    {
        private static string LogFile(params string[] lines)
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllLines("keys.log", lines);
            return "keys.log";
        }

        [Fact]
        public void RecordingAppendsTheTypedKeysButTheLast()
        {
            string log = LogFile("header");
            using (MainForm form = Start("open_logfile:" + log, "ready_for_next_keystroke", "ready_for_next_keystroke",
                "ready_for_next_keystroke", "close_logfile"))
            {
                Type(form, 'a');
                Press(form, Keys.Right);
                Press(form, Keys.Enter);
                Assert.False(form.LogFileRecording);
            }
            Assert.Equal(new[] { "header", "", "a", "<333>" }, File.ReadAllLines(log));
        }

        [Fact]
        public void ReplaySendsEscapeThenAnswersFromTheLogUntilItRunsOut()
        {
            using (MainForm form = Start("execute_logfile:" + LogFile("header"), "ready_for_next_keystroke"))
            {
                Assert.StartsWith("key 27 ", Row(form, 24));
                Assert.False(form.LogFileRunning);
            }

            using (MainForm form = Start("execute_logfile:" + LogFile("header", "", "a<333>"), "ready_for_next_keystroke",
                "ready_for_next_keystroke", "ready_for_next_keystroke", "printstring:0,0,after"))
            {
                Assert.StartsWith("key 333 ", Row(form, 24));
                Assert.False(form.LogFileRunning);
                Assert.StartsWith(" ", Row(form, 0));
            }
        }

        [Fact]
        public void DialogsAreAnsweredFromTheLogDuringReplay()
        {
            using (MainForm form = Start("execute_logfile:" + LogFile("header", "N"), "dialog_menu:2|~Yes|~No|Sure?|"))
                Assert.StartsWith("key 78 ", Row(form, 24));

            using (MainForm form = Start("execute_logfile:" + LogFile("header", "<13>"), "display_error:2|~Yes|~No|Sure?|"))
                Assert.StartsWith("key 89 ", Row(form, 24));
        }

        [Fact]
        public void DialogWithoutMessageAnswersDashUnshown()
        {
            using (MainForm form = Start("dialog_menu:2|~Yes|~No|"))
                Assert.StartsWith("key 45 ", Row(form, 24));
        }
    }
}
