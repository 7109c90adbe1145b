/*
 * Checks that the main form's two snap buttons each queue one snapshot in click order, and that
 * the pause check box copies its state into ExcelExporter.PauseFlag.
 */
using System.Windows.Forms;
using Xunit;

namespace Evisnap.Tests
{
    public class FormMainTests
    {
        [Fact]
        public void TheButtonsQueueSnapshotsAndTheCheckBoxPausesTheExport()
        {
            // The queue is static, so it is emptied first to count only this test's snapshots.
            Snapshooter.ExcelQueueSnap.Clear();
            using (FormMain form = new FormMain())
            {
                form.Show();

                FormCommentTests.Find<Button>(form, "buttonSnap").PerformClick();
                FormCommentTests.Find<Button>(form, "buttonSnapNewSheet").PerformClick();

                Assert.Equal(2, Snapshooter.ExcelQueueSnap.Count);
                // The queue is first in, first out: the plain snap comes out first, then the
                // new-sheet one.
                Assert.False(((SnapShot)Snapshooter.ExcelQueueSnap.Dequeue()).blNewSheet);
                Assert.True(((SnapShot)Snapshooter.ExcelQueueSnap.Dequeue()).blNewSheet);

                CheckBox checkBoxPause = FormCommentTests.Find<CheckBox>(form, "checkBoxPause");
                checkBoxPause.Checked = true;
                Assert.True(ExcelExporter.PauseFlag);
                checkBoxPause.Checked = false;
                Assert.False(ExcelExporter.PauseFlag);
            }
        }
    }
}
