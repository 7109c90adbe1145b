/*
 * Captures the primary screen into a bitmap and queues it, with the capture time and a new-sheet
 * flag, on a static synchronized queue. The queue is exposed as ExcelQueueSnap for the export side
 * to drain. IsSnapping is true only while a capture runs.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Evisnap
{
    /// <summary>
    /// スナップショット撮影クラス
    /// </summary>
    public class Snapshooter
    {
        /// <summary>
        /// 撮影中フラグ
        /// </summary>
        protected static bool M_blSnapping=false;

        /// <summary>
        /// Excel出力待ちのスナップショット
        /// </summary>
        protected static Queue M_queueExcelSnap=Queue.Synchronized(new Queue());

        /// <summary>
        /// 撮影中フラグ
        /// </summary>
        public static bool IsSnapping
        {
            get
            {
                return M_blSnapping;
            }
        }

        /// <summary>
        /// Excel出力待ちのスナップショット
        /// </summary>
        public static Queue ExcelQueueSnap
        {
            get
            {
                return M_queueExcelSnap;
            }
        }

        /// <summary>
        /// 画面のスナップショットを撮り、Excel出力待ちに加える
        /// </summary>
        /// <param name="i_blNewSheet">新規シートに出力するかどうか</param>
        public static void TakeSnapShot(bool i_blNewSheet)
        {
            // The flag is cleared in finally, so IsSnapping returns to false even when the capture
            // throws.
            M_blSnapping=true;
            try
            {
                // Only the primary screen's bounds are copied; other monitors are left out.
                Rectangle rect=Screen.PrimaryScreen.Bounds;
                // The bitmap is not disposed here, because it passes with the snapshot to whoever
                // dequeues it.
                Bitmap bitmap=new Bitmap(rect.Width,rect.Height);
                using(Graphics graphics=Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(rect.Location,Point.Empty,rect.Size);
                }

                SnapShot snapshot=new SnapShot();
                snapshot.image=bitmap;
                snapshot.dateTime=DateTime.Now;
                snapshot.blNewSheet=i_blNewSheet;
                // Queue.Synchronized locks each call, so the UI thread can enqueue while another
                // thread dequeues.
                M_queueExcelSnap.Enqueue(snapshot);
            }
            finally
            {
                M_blSnapping=false;
            }
        }
    }
}
