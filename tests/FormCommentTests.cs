/*
 * Drives the comment-settings form through its named controls and checks how it reads and writes
 * the static Config settings. Each test seeds Config through Open, changes controls, clicks
 * buttons with PerformClick, then checks Config and the form's visibility. Config is static and
 * shared, so every test sets the fields it relies on before opening the form.
 */
using System.Windows.Forms;
using Xunit;

namespace Evisnap.Tests
{
    public class FormCommentTests
    {
        /// <summary>
        /// Searches nested containers too; a missing name throws on the [0] index and a wrong
        /// control type throws on the cast.
        /// </summary>
        internal static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Config is written before the form is built because Show raises Load, and the tests
        /// expect the controls to reflect these values right after opening.
        /// </summary>
        static FormComment Open(string message1, bool datetimeFlag, string datetimeFormat)
        {
            Config.ExcelCommentMessage1 = message1;
            Config.ExcelCommentMessage2 = "";
            Config.ExcelCommentDatetimeFlag = datetimeFlag;
            Config.ExcelCommentDatetimeFormat = datetimeFormat;
            FormComment form = new FormComment();
            form.Show();
            return form;
        }

        [Fact]
        public void LoadShowsTheSettingsAndOkSavesThemAndCloses()
        {
            using (FormComment form = Open("A", true, "yyyyMMdd HHmmssfff"))
            {
                Assert.Equal("A", Find<TextBox>(form, "textBoxMessage1").Text);
                Assert.True(Find<CheckBox>(form, "checkBoxDateTime").Checked);
                // The test expects "yyyyMMdd HHmmssfff" to select the third format option.
                Assert.True(Find<RadioButton>(form, "radioButtonDateTime3").Checked);
                // Nothing has changed yet, so Apply starts disabled.
                Assert.False(Find<Button>(form, "buttonApply").Enabled);

                Find<TextBox>(form, "textBoxMessage1").Text = "B";
                // The first option is expected to save as "yyyy/MM/dd HH:mm:ss.fff".
                Find<RadioButton>(form, "radioButtonDateTime1").Checked = true;
                Find<Button>(form, "buttonOk").PerformClick();

                Assert.Equal("B", Config.ExcelCommentMessage1);
                Assert.Equal("yyyy/MM/dd HH:mm:ss.fff", Config.ExcelCommentDatetimeFormat);
                Assert.Equal(DialogResult.OK, form.DialogResult);
                // OK both saves and hides the form.
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void CancelSavesNothing()
        {
            using (FormComment form = Open("A", true, "yyyyMMdd HHmmssfff"))
            {
                Find<TextBox>(form, "textBoxMessage1").Text = "B";
                Find<Button>(form, "buttonCancel").PerformClick();

                // The edited "B" must not reach Config after Cancel.
                Assert.Equal("A", Config.ExcelCommentMessage1);
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void ApplySavesAndDisablesItselfAndTheDateCheckBoxDisablesTheFormats()
        {
            using (FormComment form = Open("A", true, "yyyy/MM/dd HH:mm:ss.fff"))
            {
                // Unchecking the date box greys out the format group and counts as a change,
                // enabling Apply.
                Find<CheckBox>(form, "checkBoxDateTime").Checked = false;
                Assert.False(Find<GroupBox>(form, "groupBoxDateTime").Enabled);
                Button buttonApply = Find<Button>(form, "buttonApply");
                Assert.True(buttonApply.Enabled);

                buttonApply.PerformClick();

                Assert.False(Config.ExcelCommentDatetimeFlag);
                Assert.False(buttonApply.Enabled);
                // Unlike OK, Apply leaves the form open.
                Assert.True(form.Visible);
            }
        }
    }
}
