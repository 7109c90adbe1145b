/*
 * xUnit tests that run the whole export path and read the written .xls file back through NPOI.
 * Configure points Config at a fresh temporary folder and rescans the sheets. WithThread starts
 * ExcelExporter's thread and waits until it runs, lets the test queue snapshots, and waits for the
 * queue to drain. It then always ends the thread and waits for it to stop. Config, the queue and
 * the exporter are static, so each test first resets them through Configure. Checks cover comment
 * text, sheet names, picture anchors, the pause and off states, and logged failures.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Evisnap.Tests
{
    public class ExcelExporterTests
    {
        const string DateFormat = "yyyy/MM/dd HH:mm:ss.fff";

        // The settings in a new folder, applied as the program's start applies them.
        static string Configure()
        {
            // A GUID-named folder gives each test an empty folder with no earlier workbook.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Config.ExcelOutputFlag = true;
            Config.ExcelFolder = folder;
            Config.ExcelFileName = "EVI";
            Config.ExcelFileNameDatetimeFlag = true;
            Config.ExcelImageRatio = 75;
            Config.ExcelImageLeftMargin = 8;
            Config.ExcelCommentFlag = true;
            Config.ExcelCommentMessage1 = "<";
            Config.ExcelCommentMessage2 = ">";
            Config.ExcelCommentDatetimeFlag = true;
            Config.ExcelCommentDatetimeFormat = DateFormat;
            // Set after every value, as Main sets it after loading, so the exporter takes up all
            // the values above together.
            Config.ExcelChangeFlag = true;
            ExcelExporter.PauseFlag = false;
            // Drops any snapshots left by an earlier test.
            Snapshooter.ExcelQueueSnap.Clear();
            // In an empty folder the test expects ReflashSheetInfo to return 1 and to report three
            // sheets; the rescan after an export expects 0.
            Assert.Equal(1, ExcelExporter.ReflashSheetInfo());
            Assert.Equal(3, ExcelExporter.SheetCount);
            return folder;
        }

        static SnapShot Snap(DateTime dateTime, bool blNewSheet)
        {
            SnapShot snapshot = new SnapShot();
            snapshot.image = new Bitmap(160, 120);
            snapshot.dateTime = dateTime;
            snapshot.blNewSheet = blNewSheet;
            return snapshot;
        }

        static void WaitUntilExported()
        {
            // The 60-second limit keeps a stuck exporter from hanging the run, and the assertion
            // below then fails instead. IsExporting is also checked because the queue can be empty
            // while the last snapshot is still being written.
            DateTime limit = DateTime.Now.AddSeconds(60);
            while ((Snapshooter.ExcelQueueSnap.Count > 0 || ExcelExporter.IsExporting) && DateTime.Now < limit)
                Thread.Sleep(10);
            Assert.Equal(0, Snapshooter.ExcelQueueSnap.Count);
        }

        // Runs the export thread as the program does, while the action queues snapshots.
        static void WithThread(Action action)
        {
            ExcelExporter.StartThread();
            // Snapshots are queued only once the thread reports that it is running.
            while (!ExcelExporter.IsExecuting)
                Thread.Sleep(10);
            try
            {
                action();
                WaitUntilExported();
            }
            finally
            {
                ExcelExporter.EndThread();
                // Waiting for IsExecuting to clear keeps the next test's StartThread from
                // overlapping this thread.
                while (ExcelExporter.IsExecuting)
                    Thread.Sleep(10);
            }
        }

        static void Export(params SnapShot[] snapshots)
        {
            WithThread(() => { foreach (SnapShot snapshot in snapshots) Snapshooter.ExcelQueueSnap.Enqueue(snapshot); });
        }

        static HSSFWorkbook Workbook()
        {
            // HSSFWorkbook reads the whole stream, so the file is closed before any checks.
            using (FileStream stream = File.OpenRead(ExcelExporter.CurrentFileName))
            {
                return new HSSFWorkbook(stream);
            }
        }

        static HSSFPicture[] Pictures(ISheet sheet)
        {
            HSSFPatriarch patriarch = (HSSFPatriarch)sheet.DrawingPatriarch;
            // A sheet with no drawing patriarch has no pictures, so it gives an empty array.
            return patriarch == null ? new HSSFPicture[0] : patriarch.Children.OfType<HSSFPicture>().ToArray();
        }

        // Left, top, width and height in points, on a sheet of default rows and columns.
        static double[] Bounds(ISheet sheet, HSSFPicture picture)
        {
            HSSFClientAnchor anchor = (HSSFClientAnchor)picture.Anchor;
            // This assumes every column and row has the default size, so a position is the index
            // plus its fraction times one size. For example, with a 48-point column, Col1 0 and
            // Dx1 171 give (0 + 171/1024) * 48 ≈ 8.0 points.
            double columnWidth = sheet.GetColumnWidthInPixels(0) * 0.75;
            double rowHeight = sheet.DefaultRowHeightInPoints;
            double left = (anchor.Col1 + anchor.Dx1 / 1024.0) * columnWidth;
            double top = (anchor.Row1 + anchor.Dy1 / 256.0) * rowHeight;
            return new[] { left, top,
                (anchor.Col2 + anchor.Dx2 / 1024.0) * columnWidth - left, (anchor.Row2 + anchor.Dy2 / 256.0) * rowHeight - top };
        }

        static string Text(ISheet sheet, int row)
        {
            // The row is 1-based, as in Excel, and the text is read from column A.
            return sheet.GetRow(row - 1).GetCell(0).StringCellValue;
        }

        [Fact]
        public void ExportPutsEachCommentAndPictureBelowTheLastInANewWorkbook()
        {
            Configure();
            DateTime first = new DateTime(2026, 12, 13, 10, 20, 30, 456);

            Export(Snap(first, false), Snap(first.AddSeconds(1), false));

            // The file name is expected to be the folder, "EVI" and 14 digits of date and time,
            // because the datetime flag is on.
            Assert.Matches(@"^" + System.Text.RegularExpressions.Regex.Escape(Config.ExcelFolder) + @"EVI\d{14}\.xls$", ExcelExporter.CurrentFileName);
            ISheet sheet = Workbook().GetSheetAt(0);
            double rowHeight = sheet.DefaultRowHeightInPoints;
            // 160 by 120 pixels at 96 dpi are 120 by 90 points; at 75 % 90 by 67.5.
            int secondRow = 2 + (int)(67.5 / rowHeight + 2);
            Assert.Equal("<2026/12/13 10:20:30.456>", Text(sheet, 1));
            // The first comment is on row 1 and its picture starts one row down. The next comment
            // row is 2 + (int)(67.5 / rowHeight + 2); with 15-point rows that is 2 + (int)6.5 = 8.
            Assert.Equal("<2026/12/13 10:20:31.456>", Text(sheet, secondRow));
            HSSFPicture[] pictures = Pictures(sheet);
            Assert.Equal(2, pictures.Length);
            // Expected bounds are the 8-point left margin, a top one row down below the comment,
            // and the 75 % size of 90 by 67.5 points.
            double[] expected = { 8, rowHeight, 90, 67.5 };
            double[] actual = Bounds(sheet, pictures[0]);
            for (int n = 0; n < 4; n++)
                Assert.Equal(expected[n], actual[n], 1);
            // The second picture's top is expected at secondRow rows down, which is the row just
            // below its comment.
            Assert.Equal(secondRow * rowHeight, Bounds(sheet, pictures[1])[1], 1);
        }

        [Fact]
        public void NewSheetSnapshotsGoToRowTwoOfTheNextSheetAndAddOneAfterTheLast()
        {
            Configure();

            Export(Snap(DateTime.Now, true), Snap(DateTime.Now, true), Snap(DateTime.Now, true));

            HSSFWorkbook workbook = Workbook();
            // Each new-sheet snapshot moves to the next sheet, so the three go to Sheet2, Sheet3
            // and a newly added Sheet4, and Sheet1 stays without pictures.
            Assert.Equal(new[] { "Sheet1", "Sheet2", "Sheet3", "Sheet4" },
                Enumerable.Range(0, workbook.NumberOfSheets).Select(workbook.GetSheetName).ToArray());
            Assert.Empty(Pictures(workbook.GetSheetAt(0)));
            for (int n = 1; n < 4; n++)
            {
                Assert.StartsWith("<", Text(workbook.GetSheetAt(n), 2));
                Assert.Single(Pictures(workbook.GetSheetAt(n)));
            }

            // A rescan puts each sheet's next row one below its lowest picture.
            Assert.Equal(0, ExcelExporter.ReflashSheetInfo());
            Assert.Equal(4, ExcelExporter.SheetCount);
            for (int n = 1; n <= 4; n++)
            {
                // The index is 1-based, matching GetSheetAt(n - 1).
                ExcelExporter.CurrentSheetIndex = n;
                HSSFPicture[] pictures = Pictures(workbook.GetSheetAt(n - 1));
                // Expected next row is 1 on an empty sheet; otherwise it is the 0-based bottom
                // anchor row plus 2, the 1-based row just below the picture. For example, Row2 9
                // gives 11. Only pictures[0] is used because each sheet holds at most one.
                Assert.Equal(pictures.Length == 0 ? 1 : ((HSSFClientAnchor)pictures[0].Anchor).Row2 + 2, ExcelExporter.CurrentSheetRow);
                Assert.Equal(pictures.Length, ExcelExporter.CurrentSheetPictureCount);
            }
        }

        [Fact]
        public void TheThreadKeepsSnapshotsWhilePausedDropsThemWhenOffAndLogsFailures()
        {
            string folder = Configure();
            WithThread(() =>
            {
                ExcelExporter.PauseFlag = true;
                Snapshooter.ExcelQueueSnap.Enqueue(Snap(DateTime.Now, false));
                // The paused thread gets 300 ms, and the snapshot must still be queued after that.
                Thread.Sleep(300);
                Assert.Equal(1, Snapshooter.ExcelQueueSnap.Count);
                ExcelExporter.PauseFlag = false;
                WaitUntilExported();
                Assert.Single(Pictures(Workbook().GetSheetAt(0)));

                Config.ExcelOutputFlag = false;
                Config.ExcelFileName = "OFF";
                Config.ExcelChangeFlag = true;
                Snapshooter.ExcelQueueSnap.Enqueue(Snap(DateTime.Now, false));
                WaitUntilExported();
                // With output off the snapshot leaves the queue, yet no file is written under the
                // name built from "OFF".
                Assert.False(File.Exists(ExcelExporter.CurrentFileName));

                Config.ExcelOutputFlag = true;
                Config.ExcelFolder = Path.Combine(folder, "missing");
                Config.ExcelChangeFlag = true;
                // Only log text written after this length is searched, so an older entry can't
                // satisfy the check.
                int logLength = File.Exists("Evisnap.log") ? File.ReadAllText("Evisnap.log").Length : 0;
                Snapshooter.ExcelQueueSnap.Enqueue(Snap(DateTime.Now, false));
                WaitUntilExported();
                Assert.Contains("Excel出力でエラーが発生しました。", File.ReadAllText("Evisnap.log").Substring(logLength));

                Config.ExcelFolder = folder;
                Config.ExcelChangeFlag = true;
                Snapshooter.ExcelQueueSnap.Enqueue(Snap(DateTime.Now, false));
            });
            // The test expects two files: the workbook from the paused snapshot and the one
            // written under the "OFF" name once the folder is restored. The off and failed exports
            // add no file.
            Assert.Equal(2, Directory.GetFiles(folder, "*.xls").Length);
        }

        [Fact]
        public void IsExcelOkAnswersTrue()
        {
            Assert.True(ExcelExporter.IsExcelOk());
        }
    }
}
