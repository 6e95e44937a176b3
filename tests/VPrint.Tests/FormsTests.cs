/*
 * Checks the dialogs' rules without showing them. Each test builds a form, sets its private
 * controls through reflection and calls its private click handlers directly. The Save As tests
 * work in a fresh folder under /My Documents that InWorkFolder removes afterwards. SaveAnswering
 * answers the message boxes that Save opens, using a WinForms timer.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ObreZa.Tests
{
    /// <summary>
    /// The rules of the dialogs that carry values into the conversion.
    /// </summary>
    public class FormsTests
    {
        private static T Control<T>(Form form, string name)
        {
            // A wrong field name makes GetField return null, and the call then throws
            // NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Click(Form form, string handler)
        {
            // Calls the handler with a null sender, the same way whatever the form's state, so no
            // form has to be shown or clicked.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void MainFormGivesTheFullPathOfAnExistingFile()
        {
            string file = Path.Combine(Program.NewFolder(), "Pick.html");
            File.WriteAllText(file, "<p>x</p>");
            using (MainForm form = new MainForm())
            {
                Control<TextBox>(form, "pathTextBox").Text = file;
                Click(form, "OK_Click");
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(file, form.getFileName());
            }
        }

        [Fact]
        public void SaveAsNamesTheFileInTheChosenFolderKeepingItsCase()
        {
            InWorkFolder(folder =>
            {
                using (SaveAsForm form = new SaveAsForm())
                {
                    Control<ComboBox>(form, "folderComboBox").SelectedItem = folder;
                    Control<TextBox>(form, "nameTextBox").Text = "Report.PDF";
                    Click(form, "Save_Click");
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    // The name is kept exactly as typed, with its upper-case .PDF and no second
                    // extension.
                    Assert.Equal("/My Documents/" + folder + "/Report.PDF", form.getFileName());
                }
            });
        }

        [Fact]
        public void AnsweringNoToOverwriteKeepsTheFileAndGivesNoResult()
        {
            InWorkFolder(folder =>
            {
                string existing = "/My Documents/" + folder + "/Old.pdf";
                File.WriteAllText(existing, "old");
                // None means Save returned without closing the dialog, and the unchanged content
                // shows nothing was written.
                Assert.Equal(DialogResult.None, SaveAnswering(folder, "Old", DialogResult.No));
                Assert.Equal("old", File.ReadAllText(existing));
            });
        }

        [Fact]
        public void AFileThatCannotBeDeletedIsReportedAndKept()
        {
            InWorkFolder(folder =>
            {
                string existing = "/My Documents/" + folder + "/Kept.pdf";
                File.WriteAllText(existing, "old");
                // The immutable attribute stops even root from deleting the file.
                Assert.NotNull(Program.Tool("chattr", "+i \"" + existing + "\""));
                try
                {
                    // Yes to the overwrite question, then OK to the error message.
                    Assert.Equal(DialogResult.Cancel, SaveAnswering(folder, "Kept", DialogResult.Yes));
                    Assert.Equal("old", File.ReadAllText(existing));
                }
                finally
                {
                    // The attribute must be removed before InWorkFolder deletes the folder, or
                    // that delete would fail on this file too.
                    Program.Tool("chattr", "-i \"" + existing + "\"");
                }
            });
        }

        // Presses Save As's Save for a name in a folder, answering each message box it opens with
        // reply from inside the box's own loop, and gives the dialog's result.
        private static DialogResult SaveAnswering(string folder, string name, DialogResult reply)
        {
            using (SaveAsForm form = new SaveAsForm())
            using (Timer answer = new Timer())
            {
                answer.Interval = 200;
                // Ticks run on the UI thread inside the message box's modal loop. Each tick
                // answers at most one other open form, so a second box is answered on a later
                // tick.
                answer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open != form)
                        {
                            open.DialogResult = reply;
                            break;
                        }
                    }
                };
                answer.Start();
                Control<ComboBox>(form, "folderComboBox").SelectedItem = folder;
                Control<TextBox>(form, "nameTextBox").Text = name;
                Click(form, "Save_Click");
                // Stopping before returning keeps the timer from firing in later message loops.
                answer.Stop();
                return form.DialogResult;
            }
        }

        // Runs a job with a new folder under /My Documents, removed afterwards.
        private static void InWorkFolder(Action<string> job)
        {
            // /My Documents itself is deleted only if this call created it, so an existing root
            // keeps its other contents.
            bool madeRoot = !Directory.Exists("/My Documents");
            // Eight hex digits from a new GUID keep the folders of separate runs apart.
            string folder = "Work " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory("/My Documents/" + folder);
            try
            {
                job(folder);
            }
            finally
            {
                Directory.Delete(madeRoot ? "/My Documents" : "/My Documents/" + folder, true);
            }
        }

        [Fact]
        public void ChangingUnitsConvertsTheNumbersShown()
        {
            using (PageSettingsForm form = new PageSettingsForm())
            {
                // Index 1 shows millimetres: 612 points / 72 × 25.4 = 215.9, rounded to 216, and
                // the 36-point left margin is 12.7, rounded to 13.
                Control<ComboBox>(form, "unitsComboBox").SelectedIndex = 1;
                Assert.Equal("216", Control<TextBox>(form, "widthTextBox").Text);
                Assert.Equal("279", Control<TextBox>(form, "heightTextBox").Text);
                Assert.Equal("13", Control<TextBox>(form, "leftTextBox").Text);

                // 20 entered in millimetres becomes 20 / 25.4 × 72 = 56.7, shown as 57 points.
                Control<TextBox>(form, "topTextBox").Text = "20";
                Control<ComboBox>(form, "unitsComboBox").SelectedIndex = 0;
                Assert.Equal("612", Control<TextBox>(form, "widthTextBox").Text);
                Assert.Equal("57", Control<TextBox>(form, "topTextBox").Text);
            }
        }

        [Fact]
        public void ProgressIsClampedToTheBar()
        {
            using (ProgressForm form = new ProgressForm())
            {
                ProgressBar bar = Control<ProgressBar>(form, "progressBar1");
                // Values outside the bar's range are clamped, even int.MinValue at the bottom of
                // the int range. A value inside the range is shown as given.
                form.UpdateProgress(new ConvProgressEventArgs(150));
                Assert.Equal(100, bar.Value);
                form.UpdateProgress(new ConvProgressEventArgs(int.MinValue));
                Assert.Equal(0, bar.Value);
                form.UpdateProgress(new ConvProgressEventArgs(40));
                Assert.Equal(40, bar.Value);
            }
        }
    }
}
