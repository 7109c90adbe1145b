/*
 * Calls Snapshooter and LogUtil directly, checking the queued snapshot's contents and the last
 * line of the log file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Evisnap.Tests
{
    public class SnapshooterTests
    {
        [Fact]
        public void TakeSnapShotQueuesTheScreenWithItsTimeAndFlag()
        {
            // Emptied so the single item checked below is this call's.
            Snapshooter.ExcelQueueSnap.Clear();
            DateTime before = DateTime.Now;

            Snapshooter.TakeSnapShot(true);

            Assert.Equal(1, Snapshooter.ExcelQueueSnap.Count);
            SnapShot snapshot = (SnapShot)Snapshooter.ExcelQueueSnap.Dequeue();
            Assert.Equal(Screen.PrimaryScreen.Bounds.Size, snapshot.image.Size);
            // Bounding by times taken before and after the call shows the timestamp is taken
            // during it.
            Assert.InRange(snapshot.dateTime, before, DateTime.Now);
            Assert.True(snapshot.blNewSheet);
            // The flag is already clear when TakeSnapShot returns.
            Assert.False(Snapshooter.IsSnapping);
        }

        [Fact]
        public void WriteLogAddsALine()
        {
            // A fresh Guid keeps an earlier run's line from matching.
            string message = "log " + Guid.NewGuid();

            LogUtil.WriteLog(message);

            // Relative path, so the file is read from the current working directory.
            string[] lines = File.ReadAllLines("Evisnap.log");
            Assert.EndsWith(" " + message, lines[lines.Length - 1]);
        }
    }
}
