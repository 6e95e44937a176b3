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
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Click(Form form, string handler)
        {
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
            bool madeRoot = !Directory.Exists("/My Documents");
            string folder = "Work " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory("/My Documents/" + folder);
            try
            {
                using (SaveAsForm form = new SaveAsForm())
                {
                    Control<ComboBox>(form, "folderComboBox").SelectedItem = folder;
                    Control<TextBox>(form, "nameTextBox").Text = "Report.PDF";
                    Click(form, "Save_Click");
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.Equal("/My Documents/" + folder + "/Report.PDF", form.getFileName());
                }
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
                Control<ComboBox>(form, "unitsComboBox").SelectedIndex = 1;
                Assert.Equal("216", Control<TextBox>(form, "widthTextBox").Text);
                Assert.Equal("279", Control<TextBox>(form, "heightTextBox").Text);
                Assert.Equal("13", Control<TextBox>(form, "leftTextBox").Text);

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
