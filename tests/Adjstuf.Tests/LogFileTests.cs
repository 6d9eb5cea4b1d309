/*
 * These tests check that keystrokes are recorded to a log file, that a log is replayed as
 * keystrokes, and that dialogs answered by click or by log entry report the right key. Each case
 * builds a script with the ScreenTests helpers, starts the form with it, and feeds typed keys,
 * pressed keys or dialog clicks. It then reads row 24, where the assertions expect "key N" for the
 * last key handed back, or inspects the log file and the form's log flags.
 */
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
            // Each call makes a new random folder under the temp path and makes it the process's
            // current folder, so the relative name "keys.log" always lands in a fresh file.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllLines("keys.log", lines);
            return "keys.log";
        }

        [Fact]
        public void RecordingAppendsTheTypedKeysButTheLast()
        {
            string log = LogFile("header");
            // Three keystroke requests are answered with 'a', Right and Enter. Enter is the last
            // one before close_logfile and is expected to stay out of the log.
            using (MainForm form = Start("open_logfile:" + log, "ready_for_next_keystroke", "ready_for_next_keystroke",
                "ready_for_next_keystroke", "close_logfile"))
            {
                Type(form, 'a');
                Press(form, Keys.Right);
                Press(form, Keys.Enter);
                Assert.False(form.LogFileRecording);
            }
            // The header line is kept and a blank line follows it. Then 'a' is logged as itself
            // and Right as "<333>", the code that row 24 shows for it.
            Assert.Equal(new[] { "header", "", "a", "<333>" }, File.ReadAllLines(log));

            log = LogFile("header");
            // The dialog is answered by clicking No, which is logged as "N" and reported as 78,
            // the code of 'N'. The 'a' typed afterwards answers the last request and is not
            // logged.
            using (MainForm form = StartWithDialog(dialog => Click(dialog, "No"), "open_logfile:" + log,
                "dialog_menu:2|~Yes|~No|Sure?|", "ready_for_next_keystroke", "close_logfile"))
            {
                Assert.StartsWith("key 78 ", Row(form, 24));
                Type(form, 'a');
            }
            Assert.Equal(new[] { "header", "", "N" }, File.ReadAllLines(log));
        }

        [Fact]
        public void ReplaySendsEscapeThenAnswersFromTheLogUntilItRunsOut()
        {
            // A log holding only its header gives no key to hand back, so row 24 stays blank and
            // the form drops its log.
            using (MainForm form = Start("execute_logfile:" + LogFile("header"), "ready_for_next_keystroke"))
            {
                Assert.StartsWith("    ", Row(form, 24));
                Assert.Null(form.LogFile);
            }

            // A missing log behaves like an empty one, and the script then waits for a real key,
            // here 'a', before printing "after".
            using (MainForm form = Start("execute_logfile:missing.log", "ready_for_next_keystroke", "printstring:0,0,after"))
            {
                Assert.StartsWith("    ", Row(form, 24));
                Assert.Null(form.LogFile);
                Type(form, 'a');
                Assert.StartsWith("after", Row(form, 0));
            }

            // The log's "a<333>" line supplies two keys. Row 24 ends on 333, replay has stopped,
            // and row 0 is still blank, so "after" has not been printed.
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

            // "<13>" is Enter, and for this dialog it yields 89, the code of 'Y'.
            using (MainForm form = Start("execute_logfile:" + LogFile("header", "<13>"), "display_error:2|~Yes|~No|Sure?|"))
                Assert.StartsWith("key 89 ", Row(form, 24));
        }

        [Fact]
        public void DialogWithoutMessageAnswersDashUnshown()
        {
            // A dialog with no message text, or with zero buttons, reports 45, the code of '-'.
            using (MainForm form = Start("dialog_menu:2|~Yes|~No|"))
                Assert.StartsWith("key 45 ", Row(form, 24));

            using (MainForm form = Start("dialog_menu:0|Sure?|"))
                Assert.StartsWith("key 45 ", Row(form, 24));

            // During replay such a dialog leaves the log's "a" unused, so the next keystroke
            // request gets 97.
            using (MainForm form = Start("execute_logfile:" + LogFile("header", "a"), "dialog_menu:2|~Yes|~No|",
                "ready_for_next_keystroke"))
                Assert.StartsWith("key 97 ", Row(form, 24));
        }

        [Fact]
        public void DialogHotKeysAreTheKeysCharacters()
        {
            bool openAfterOtherKeys = false;
            using (MainForm form = StartWithDialog(dialog =>
            {
                // F10 and NumPad1 match no button, so the dialog is expected to stay open. NumPad2
                // matches the "~2" button and reports 50, the code of '2'.
                Press(dialog, Keys.F10);
                Press(dialog, Keys.NumPad1);
                openAfterOtherKeys = dialog.Visible;
                Press(dialog, Keys.NumPad2);
            }, "dialog_menu:3|~Yes|~All|~2|Pick one|"))
                Assert.StartsWith("key 50 ", Row(form, 24));
            Assert.True(openAfterOtherKeys);
        }
    }
}
