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
