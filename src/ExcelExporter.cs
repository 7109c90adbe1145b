/*
 * Writes captured snapshots into an Excel workbook through late-bound COM automation, one picture
 * per queued snapshot. StartThread launches a background thread that polls
 * Snapshooter.ExcelQueueSnap every 10 ms, rereads settings from Config through FetchParameter,
 * saves each snapshot's image to a temp file and passes it to Export. Export opens or creates the
 * workbook, optionally writes a comment line, inserts and scales the picture, and saves. All state
 * is static: a table of per-sheet row, column, picture count and name, plus the current sheet,
 * file name and status flags, shared by the thread and callers. ReflashSheetInfo rebuilds that
 * table from an existing workbook so exporting continues below the last picture.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;


namespace Evisnap
{
    /// <summary>
    /// Excelエクスポートクラス
    /// </summary>
    public class ExcelExporter
    {
        /// <summary>
        /// Sheet情報クラス
        /// </summary>
        protected static System.Collections.ArrayList M_arraySheet = new System.Collections.ArrayList();

        /// <summary>
        /// シート情報
        /// </summary>
        protected static ExcelSheetInfo M_sheetInfo;

        /// <summary>
        /// 現在のシート番号
        /// </summary>
        protected static int M_CurrentSheetIndex = 0;

        /// <summary>
        /// ポーズフラグ
        /// </summary>
        protected static bool M_blPauseFlag = false;

        /// <summary>
        /// ファイル日付
        /// </summary>
        protected static string M_strFileDatetime = "";

        /// <summary>
        /// 出力フラグ
        /// </summary>
        protected static bool M_blEnabled=false;

        /// <summary>
        /// Excel出力中フラグ
        /// </summary>
        protected static bool M_blExporting=false;

        /// <summary>
        /// スレッド終了フラグ
        /// </summary>
        protected static bool M_blEndThread=false;

        /// <summary>
        /// 実行中フラグ
        /// </summary>
        protected static bool M_blExecuting=false;

        /// <summary>
        /// スレッドクラス
        /// </summary>
        protected static System.Threading.Thread M_thread=null;

        /// <summary>
        /// 現在の読み込んでいるExcelファイル名とパス
        /// </summary>
        protected static string M_strCurrentExcelFile=".\\DefaultExcel.xls";

        /// <summary>
        /// 現在のシートのカラム
        /// </summary>
        protected static int M_inCurrentColumn=1;

        /// <summary>
        /// 現在のファイル名とパス
        /// </summary>
        protected static string M_strCurrentImageFile=".\\DefaultImage.bmp";

        /// <summary>
        /// 日付出力フラグ
        /// </summary>
        protected static bool M_blCurrentDatetimeFlag=false;

        /// <summary>
        /// クラス初期化
        /// </summary>
        static ExcelExporter()
        {
            // The static constructor runs before the class is first used, so the sheet table and
            // M_sheetInfo hold valid entries before any property is read.
            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected static void Init()
        {
            // Init resets the table to three entries named Sheet1 to Sheet3, each at row 1, column
            // 1, with no pictures. ExcelSheetInfo is a struct, so each Add stores a boxed copy of
            // si, and reusing si across the loop does not alias the entries.
            ExcelSheetInfo si;
            M_arraySheet.Clear();

            for(int n=0;n<3;n++)
            {
                si.inRow=1;
                si.inColumn=1;
                si.inPictureCount=0;
                si.strName=string.Format("Sheet{0}",n+1);
                M_arraySheet.Add(si);
            }
            // Selecting sheet 1 through the property also loads M_sheetInfo from the new table.
            // Without this, M_sheetInfo would still hold an entry from the cleared table.
            CurrentSheetIndex = 1;

        }


        #region プロパティ定義
        /// <summary>
        /// シート数
        /// </summary>
        public static int SheetCount
        {
            get
            {
                return M_arraySheet.Count;
            }
        }

        /// <summary>
        /// 現在のシート番号
        /// </summary>
        public static int CurrentSheetIndex
        {
            get
            {
                // The property is 1-based like Excel's Sheets collection, while
                // M_CurrentSheetIndex is a 0-based position in M_arraySheet: setting 2 stores 1.
                return M_CurrentSheetIndex + 1;
            }
            set
            {
                // Out-of-range values are ignored and the current sheet is kept. So Export's
                // CurrentSheetIndex++ moves only when the table already has an entry for the next
                // sheet.
                if(value > 0
                    && value <= M_arraySheet.Count)
                {
                    M_CurrentSheetIndex = value - 1;
                    // M_sheetInfo is a copy of the struct in the table. The row, column and name
                    // setters change this copy and then write it back to the same slot.
                    M_sheetInfo = (ExcelSheetInfo)M_arraySheet[M_CurrentSheetIndex];
                }
            }
        }

        /// <summary>
        /// 現在のシートの行
        /// </summary>
        public static int CurrentSheetRow
        {
            get
            {
                return M_sheetInfo.inRow;
            }
            set
            {
                // Rows 1 to 65536 are the range of the .xls format. A value outside it is dropped
                // without error, so once the last row is passed the row stays where it is.
                if(value > 0 && value <= 65536)
                {
                    M_sheetInfo.inRow=value;
                    // Writing the copy back keeps the table in step with M_sheetInfo, so switching
                    // to another sheet and returning restores this row.
                    M_arraySheet[M_CurrentSheetIndex] = M_sheetInfo;
                }
            }
        }

        /// <summary>
        /// 現在のシートの列
        /// </summary>
        public static int CurrentSheetColumn
        {
            get
            {
                return M_sheetInfo.inColumn;
            }
            set
            {
                // 256 is the .xls column limit, and other values are ignored.
                if(value > 0 && value <= 256)
                {
                    M_sheetInfo.inColumn=value;
                    M_arraySheet[M_CurrentSheetIndex] = M_sheetInfo;
                }
            }
        }

        /// <summary>
        /// 現在のシートの画像数
        /// </summary>
        public static int CurrentSheetPictureCount
        {
            get
            {
                // Only GetSheetInfo sets this count, from the workbook's pictures. Export does not
                // increase it.
                return M_sheetInfo.inPictureCount;
            }
        }

        /// <summary>
        /// 現在のシート名
        /// </summary>
        public static string CurrentSheetName
        {
            get
            {
                return M_sheetInfo.strName;
            }
            set
            {
                // The name is stored in the table only. Export never applies it to the Excel
                // sheet, and GetSheetInfo overwrites it with the sheet's real name.
                M_sheetInfo.strName=value;
                M_arraySheet[M_CurrentSheetIndex] = M_sheetInfo;
            }
        }


        /// <summary>
        /// 現在のファイル名とパス
        /// </summary>
        public static string CurrentFileName
        {
            get
            {
                // This is the full path built by FetchParameter. Until settings are first fetched
                // with ExcelChangeFlag set, it keeps the default ".\\DefaultExcel.xls".
                return M_strCurrentExcelFile;
            }
        }

        /// <summary>
        /// ポーズフラグ
        /// </summary>
        public static bool PauseFlag
        {
            get
            {
                return M_blPauseFlag;
            }
            // While the flag is true, the thread leaves snapshots in the queue instead of
            // exporting them. They are written once the flag is cleared.
            set
            {
                M_blPauseFlag = value;
            }
        }

        /// <summary>
        /// 実行フラグ
        /// </summary>
        public static bool IsExecuting
        {
            get
            {
                // This is true from the start of ThreadProcedure until the thread leaves its loop,
                // including when it leaves through an exception.
                return M_blExecuting;
            }
        }

        /// <summary>
        /// Excel出力中フラグ
        /// </summary>
        public static bool IsExporting
        {
            get
            {
                // This is true from the dequeue of a snapshot until its export ends, and it is
                // reset whether or not Export succeeded.
                return M_blExporting;
            }
        }
        #endregion

        /// <summary>
        /// スレッド開始
        /// </summary>
        /// <returns></returns>
        public static int StartThread()
        {
            // Settings are read once before the thread starts, so CurrentFileName and the sheet
            // table reflect the configuration from the first snapshot on.
            FetchParameter();

            // The flag is cleared before starting, so a previous EndThread does not stop the new
            // thread at its first check.
            M_blEndThread = false;
            M_thread = new Thread(new ThreadStart(ThreadProcedure));
            M_thread.Start();
            return 0;
        }

        /// <summary>
        /// データを読む
        /// </summary>
        /// <returns></returns>
        public static void FetchParameter()
        {
            // The method returns at once unless Config.ExcelChangeFlag is set, which makes calling
            // it before every snapshot cheap. Clearing the flag first means each change is applied
            // once.
            if(Config.ExcelChangeFlag == false)
                return;
            Config.ExcelChangeFlag = false;
            // When this is false, ThreadProcedure still dequeues later snapshots but discards
            // them.
            M_blEnabled=Config.ExcelOutputFlag;

            string strFileName="";

            if(Config.ExcelFileNameDatetimeFlag==true)
            {
                // The candidate name uses the stamp already in M_strFileDatetime, which is "" at
                // first. For example, ".\\" plus "EVI" gives ".\\EVI.xls", which differs from the
                // default and starts a stamped file. While the folder and name stay the same, the
                // rebuilt name equals the current one, and the same stamped workbook is kept.
                strFileName=Config.ExcelFolder+Config.ExcelFileName+M_strFileDatetime+".xls";

                if(M_strCurrentExcelFile!=strFileName)
                {
                    // The stamp is 14 digits in yyyyMMddHHmmss order, so the workbook becomes
                    // ".\\EVI" followed by those digits and ".xls".
                    M_strFileDatetime=DateTime.Now.ToString("yyyyMMddHHmmss");
                    M_strCurrentExcelFile=Config.ExcelFolder+Config.ExcelFileName+M_strFileDatetime+".xls";
                    // The new workbook starts with a fresh table of three sheets, the first
                    // selected.
                    Init();


                    // The first snapshot of a fresh workbook is written at row 2 of sheet 1, after
                    // Init has placed every sheet at row 1.
                    CurrentSheetRow=2;
                    CurrentSheetColumn=1;
                }

            }
            else
            {
                // Without a stamp the name is fixed, so the table is reset only when the folder or
                // the file name changes.
                strFileName=Config.ExcelFolder+Config.ExcelFileName+".xls";
                if(M_strCurrentExcelFile!=strFileName)
                {

                    M_strCurrentExcelFile=Config.ExcelFolder+Config.ExcelFileName+".xls";
                    Init();

                    CurrentSheetRow=2;
                    CurrentSheetColumn=1;

                }
            }

            M_blCurrentDatetimeFlag=Config.ExcelCommentDatetimeFlag;
        }

        /// <summary>
        /// スレッド終了
        /// </summary>
        /// <returns></returns>
        public static int EndThread()
        {
            // This only sets the flag and returns without waiting. The thread sees it within about
            // one 10 ms sleep and exits, and IsExecuting turns false once it has.
            M_blEndThread=true;
            return 0;
        }

        /// <summary>
        /// スレッド手続き
        /// </summary>
        /// <returns></returns>
        public static void ThreadProcedure()
        {
            try
            {
                M_blExecuting=true;
                while(true)
                {
                    // The sleep keeps the polling loop from spinning. The end flag is checked
                    // before any queue work, so snapshots still queued when EndThread is called
                    // stay in the queue.
                    Thread.Sleep(10);

                    if(M_blEndThread==true)
                        break;

                    // The pass is skipped while Snapshooter.IsSnapping is true, and also on an
                    // empty queue or while paused. Each pass handles at most one snapshot.
                    if(Snapshooter.IsSnapping==true)
                        continue;

                    if(Snapshooter.ExcelQueueSnap.Count<=0)
                        continue;

                    if(M_blPauseFlag==true)
                        continue;

                    // Settings are rechecked before each snapshot, so a file change made through
                    // Config applies from the next picture on.
                    FetchParameter();
                    M_blExporting=true;
                    SnapShot snapshot=(SnapShot)Snapshooter.ExcelQueueSnap.Dequeue();

                    // With Excel output off, the snapshot has already left the queue and is
                    // dropped.
                    if(M_blEnabled==false)
                    {
                        M_blExporting=false;
                        continue;
                    }

                    try
                    {
                        // The image is saved to a temp file because Pictures.Insert takes a file
                        // path. The file is deleted whether or not Export succeeds.
                        M_strCurrentImageFile=Path.GetTempFileName();
                        snapshot.image.Save(M_strCurrentImageFile);

                        // Export reads the picture from M_strCurrentImageFile, so the image must
                        // be saved there first.
                        Export(snapshot);
                    }
                    catch(Exception e)
                    {
                        // Errors, including Excel automation failures inside Export, are logged
                        // and the loop moves on to the next snapshot. The failed snapshot is not
                        // put back in the queue.
                        LogUtil.WriteLog("Excel出力でエラーが発生しました。" + e.Message
                            + e.StackTrace);
                    }
                    finally
                    {
                        File.Delete(M_strCurrentImageFile);
                    }
                    M_blExporting=false;
                    // A forced collection after each snapshot releases unreachable objects such as
                    // the snapshot's image before the next pass.
                    GC.Collect();
                }
            }
            finally
            {
                // This resets IsExecuting even when an exception outside the inner catch ends the
                // loop.
                M_blExecuting=false;
            }

        }


        /// <summary>
        /// Excelファイル情報を更新する
        /// </summary>
        public static int ReflashSheetInfo()
        {
            object objExcelApp=null;
            object objExcelWorkbooks=null;
            object objExcelWorkbook=null;
            object objExcelSheets=null;

            // FetchParameter runs first, so the file checked is the one the current settings name.
            FetchParameter();
            
            if(File.Exists(M_strCurrentExcelFile) == false)
            {
                // Without a file, the table goes back to three default sheets at row 1, and the
                // return of 1 tells the caller that nothing was read.
                Init();
                return 1;
            }

            objExcelApp = ExcelExporter.CreateObject("Excel.Application", null);
            try
            {
                SetProperty(objExcelApp, "Visible", false);

                objExcelWorkbooks = GetProperty(objExcelApp, "Workbooks");

                // Open receives the path followed by fourteen Missing values, which leaves Excel's
                // other Open options at their defaults.
                CallMethod(objExcelWorkbooks,
                    "Open",
                    M_strCurrentExcelFile,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,
                    System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,
                    System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing);

                // The workbook just opened is item 1 of this newly created Excel instance.
                objExcelWorkbook=GetProperty(objExcelWorkbooks,"Item",1);
                objExcelSheets=GetProperty(objExcelWorkbook, "Sheets");

                // GetSheetInfo replaces the whole table with one entry per sheet in the file.
                GetSheetInfo(objExcelSheets);
            }
            finally
            {
                // Quit runs before the releases, even when an exception above is thrown, so no
                // Excel process is left running.
                CallMethod(objExcelApp,"Quit");
                ReleaseComObjectSafe(objExcelSheets);
                ReleaseComObjectSafe(objExcelWorkbook);
                ReleaseComObjectSafe(objExcelWorkbooks);
                ReleaseComObjectSafe(objExcelApp);
            }

            // The first sheet is reselected so that M_sheetInfo holds the rebuilt entry rather
            // than one from the cleared table.
            CurrentSheetIndex = 1;

            return 0;
        }

        /// <summary>
        /// シート情報を読み込む
        /// </summary>
        /// <param name="i_objExcelSheets">Excelシートオブジェクト</param>
        /// <returns></returns>
        protected static int GetSheetInfo(object i_objExcelSheets)
        {
            int inSheetCount;
            int inRowBelowPicture;
            object objExcelSheet=null;
            object objPictures=null;
            object objPicture=null;
            object objCell=null;

            // The table is cleared before reading, so an exception partway through leaves only the
            // sheets read so far.
            M_arraySheet.Clear();

            // COM returns the count as a boxed value. Going through ToString and int.Parse
            // converts it whatever numeric type it arrives as.
            inSheetCount=int.Parse(GetProperty(i_objExcelSheets,"Count").ToString());

            for(int n=1; n<=inSheetCount; n++)
            {
                inRowBelowPicture=0;
                ExcelSheetInfo si;
                si.strName="";
                si.inRow=1;
                si.inColumn=1;
                // Excel collections are 1-based, so n runs from 1 to Count.
                objExcelSheet=GetProperty(i_objExcelSheets,"Item",n);

                si.strName=(string)(GetProperty(objExcelSheet,"Name"));

                objPictures=GetProperty(objExcelSheet,"Pictures",System.Type.Missing);
                si.inPictureCount=int.Parse(GetProperty(objPictures,"Count").ToString());

                for(int m=1; m<=si.inPictureCount;m++)
                {
                    objPicture=GetProperty(objPictures,"Item",m);
                    objCell=GetProperty(objPicture,"BottomRightCell");
                    // The next free row is the one after a picture's bottom-right cell, and the
                    // loop keeps the largest. Pictures ending at rows 10 and 25 give row 26, and a
                    // sheet without pictures stays at row 1.
                    inRowBelowPicture = int.Parse(GetProperty(objCell,"Row").ToString())+1;

                    if(si.inRow<inRowBelowPicture)
                        si.inRow=inRowBelowPicture;

                    // Each picture and cell wrapper is released as soon as it has been read, so
                    // the wrappers do not pile up on sheets with many pictures.
                    ReleaseComObjectSafe(objCell);
                    ReleaseComObjectSafe(objPicture);
                    objCell=null;
                    objPicture=null;
                }
                // The column is reset to 1 and the name is taken from Excel, which replaces any
                // name set through CurrentSheetName before the reload.
                M_arraySheet.Add(si);

                ReleaseComObjectSafe(objPictures);
                ReleaseComObjectSafe(objExcelSheet);
                objPictures=null;
                objExcelSheet=null;
            }

            return 0;
        }

        /// <summary>
        /// エクスポート
        /// </summary>
        /// <returns>0…正常終了 1…以上</returns>
        public static int Export(SnapShot i_snapShot)
        {

            // Each call starts and quits its own hidden Excel instance, so the workbook is opened,
            // changed and saved once per snapshot.
            object objExcelApp = ExcelExporter.CreateObject("Excel.Application", null);
            object objExcelWorkbooks=null;
            object objExcelWorkbook=null;
            object objExcelSheets=null;
            object objPrevSheet=null;
            object objExcelSheet  =null;
            object objCell=null;
            object objCells=null;
            object objPictures=null;
            object objPicture=null;

            try
            {
                SetProperty(objExcelApp, "Visible", false);
                objExcelWorkbooks = GetProperty(objExcelApp, "Workbooks");
                bool blNewFlag=false;

                // An existing file is opened and added to. Otherwise a new workbook is created,
                // and blNewFlag makes the end of the method use SaveAs with the target path
                // instead of Save.
                if(File.Exists(M_strCurrentExcelFile) == true)
                {
                    CallMethod (
                        objExcelWorkbooks, 
                        "Open",
                        M_strCurrentExcelFile,
                        System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,
                        System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing,System.Type.Missing);
                }
                else
                {
                    CallMethod(
                        objExcelWorkbooks,
                        "Add",
                        System.Type.Missing);
                    blNewFlag = true;
                }

                objExcelWorkbook=GetProperty(objExcelWorkbooks,"Item",1);

                // シート存在確認
                objExcelSheets=GetProperty(objExcelWorkbook,"Sheets");

                // A snapshot flagged for a new sheet moves to the next sheet. When the workbook
                // has no sheet after the current one, a sheet is also added to both the workbook
                // and the table. Example: on sheet 3 of 3, sheet 4 is added at the end and
                // selected; on sheet 1 of 3, sheet 2 is simply selected.
                if(i_snapShot.blNewSheet)
                {
                    int n = int.Parse(GetProperty(objExcelSheets, "Count").ToString());
                    if(CurrentSheetIndex + 1 > n)
                    {
                        ExcelSheetInfo si;

                        si.inRow=1;
                        si.inColumn=1;
                        si.inPictureCount=0;
                        si.strName="";
                        M_arraySheet.Add(si);

                        objPrevSheet=GetProperty(objExcelSheets,"Item",n);

                        // The last sheet is passed as Add's After argument with Count 1, so the
                        // new sheet lands at the end and matches the index of the table entry just
                        // appended.
                        CallMethod(
                            objExcelSheets,
                            "Add",
                            System.Type.Missing,
                            objPrevSheet,
                            1,
                            System.Type.Missing);

                    }
                    // The increment reads and writes through the property, so 3 becomes 4 and the
                    // setter loads that sheet's entry into M_sheetInfo. Row 2 is then set on that
                    // entry.
                    CurrentSheetIndex++;
                    CurrentSheetRow=2;

                }

                // The sheet is fetched by the same 1-based index as the table, so table entries
                // and workbook sheets must line up in order.
                objExcelSheet=GetProperty(objExcelSheets,"Item",CurrentSheetIndex);

                objCells = GetProperty(objExcelSheet,"Cells");

                if(Config.ExcelCommentFlag==true)
                {
                    // The comment is Message1, then the snapshot's time in the configured format
                    // when that is enabled, then Message2. It is written as one string into the
                    // cell at the current row and column.
                    string strComment=Config.ExcelCommentMessage1;
                    if(Config.ExcelCommentDatetimeFlag==true)
                    {
                        string strDateFormat=Config.ExcelCommentDatetimeFormat;
                        strComment += i_snapShot.dateTime.ToString(strDateFormat);
                    }
                    strComment += Config.ExcelCommentMessage2;

                    objCell = GetProperty(objCells,"Item",CurrentSheetRow,CurrentSheetColumn);

                    SetProperty(objCell,"Value2",strComment);

                    // The picture is anchored on the row below the comment.
                    CurrentSheetRow++;
                }

                // The cell supplies only the position. Pictures.Insert puts the image on the
                // sheet, and the picture is then moved and resized.
                objCell = GetProperty(objCells,"Item",CurrentSheetRow,CurrentSheetColumn);
                objPictures = GetProperty(objExcelSheet,"Pictures",System.Type.Missing);

                objPicture = GetProperty(objPictures, "Insert",M_strCurrentImageFile,System.Type.Missing);

                double dblPictureWidth=(double)GetProperty(objPicture,"Width");
                double dblPictureHeight=(double)GetProperty(objPicture,"Height");
                double dblCellLeft=(double)GetProperty(objCell,"Left");
                double dblCellTop=(double)GetProperty(objCell,"Top");

                // The ratio is applied as a percentage in double arithmetic: 640 by 480 points at
                // 75 gives 480 by 360.
                double dblNewPictureWidth=dblPictureWidth*Config.ExcelImageRatio/100;
                double dblNewPictureHeight=dblPictureHeight*Config.ExcelImageRatio/100;
                // The margin is added only to the left edge, and the top is aligned with the
                // cell's top.
                double dblNewPictureLeft=dblCellLeft+Config.ExcelImageLeftMargin;

                SetProperty(objPicture, "Width", dblNewPictureWidth);
                SetProperty(objPicture, "Height", dblNewPictureHeight);
                SetProperty(objPicture, "Left", dblNewPictureLeft);
                SetProperty(objPicture, "Top", dblCellTop);

                // Row現在位置を変更
                double dblCellHeight=(double)GetProperty(objCell,"Height");
                // The row advances by the picture height in anchor-cell heights plus two,
                // truncated. A 360-point picture over a 15-point cell adds 24 + 2 = 26 rows. A
                // zero cell height skips the advance.
                if(dblCellHeight!=0)
                    CurrentSheetRow+=(int)(dblNewPictureHeight/dblCellHeight+2);

                // A new workbook is written to M_strCurrentExcelFile with SaveAs, while an
                // existing one is saved in place.
                if(blNewFlag==true)
                    CallMethod(
                        objExcelSheet,
                        "SaveAs",
                        M_strCurrentExcelFile,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                else
                    CallMethod(objExcelWorkbook, "Save");
            }
            finally
            {
                // Quit and the releases run even when a call above throws, so no hidden Excel
                // is left running with the workbook open. The caller then logs the error.
                CallMethod(objExcelApp,"Quit");

                // Wrappers are released from the innermost objects out to the application, and
                // null entries are skipped by ReleaseComObjectSafe.
                ReleaseComObjectSafe(objPrevSheet);
                ReleaseComObjectSafe(objPicture);
                ReleaseComObjectSafe(objPictures);
                ReleaseComObjectSafe(objCells);
                ReleaseComObjectSafe(objCell);
                ReleaseComObjectSafe(objExcelSheet);
                ReleaseComObjectSafe(objExcelSheets);
                ReleaseComObjectSafe(objExcelWorkbook);
                ReleaseComObjectSafe(objExcelWorkbooks);
                ReleaseComObjectSafe(objExcelApp);
            }

            // The method returns 0 on success. Failures reach the caller as exceptions, never as a
            // return of 1.
            return 0;
        }

        /// <summary>
        /// Excelのアクセスが正常に行えるかどうか確認する
        /// </summary>
        /// <returns>true/false</returns>
        public static bool IsExcelOk()
        {
            // This checks only that the Excel ProgID resolves and that an instance can start, and
            // it quits that instance right away.
            object objExcelApp = ExcelExporter.CreateObject("Excel.Application", null);
            if (objExcelApp == null)
            {
                // A null from CreateObject means the ProgID is not registered, so false is
                // returned. Errors while starting Excel are not caught here and reach the caller.
                return false;
            }
            CallMethod(objExcelApp,"Quit");

            ReleaseComObjectSafe(objExcelApp);

            return true;
        }

        /// <summary>
        /// COMオブジェクト解放
        /// </summary>
        /// <param name="i_objCom">COMオブジェクト</param>
        /// <returns>0…正常終了 1…異常</returns>
        public static int ReleaseComObjectSafe(object i_objCom)
        {
            // Null is treated as success, so the finally blocks can pass references that were
            // never assigned.
            if(i_objCom == null)
                return 0;
            // A non-COM object returns 1 without any release.
            if(!Marshal.IsComObject(i_objCom))
            {
                return 1;
            }
            try
            {
                while(Marshal.ReleaseComObject(i_objCom)>0);
            }
            catch
            {
                return 1;
            }

            return 0;
        }

        //COMオブジェクトのプロパティを取得する
        private static object GetProperty(object i_obj,string i_strProperty,params object[]i_aObj)
        {
            // This is a late-bound property read. Extra arguments are passed as indexes, so
            // GetProperty(cells, "Item", row, col) reads one cell and GetProperty(sheets, "Item",
            // n) reads one sheet.
            return i_obj.GetType().InvokeMember(i_strProperty,
                                BindingFlags.GetProperty,
                                null,
                                i_obj,
                                i_aObj);

        }

        //COMオブジェクトにプロパティを設定する
        private static object SetProperty(object i_obj,string i_strProperty,params object[] i_aObj)
        {
            // For a property set, the last element of the params array is the value assigned, and
            // any index arguments come before it.
            return i_obj.GetType().InvokeMember(i_strProperty,
                                BindingFlags.SetProperty,
                                null,
                                i_obj,
                                i_aObj);
        }

        //COMオブジェクトのメソッドを実行する
        private static object CallMethod(object i_obj,string i_strProperty,params object[] i_aObj)
        {
            // This invokes a method by name on the object's runtime type. A System.Type.Missing
            // argument leaves that optional COM parameter at its default.
            return i_obj.GetType().InvokeMember(i_strProperty,
                                BindingFlags.InvokeMethod,
                                null,
                                i_obj,
                                i_aObj);
        }

        /// <summary>
        /// Comオブジェクト生成
        /// </summary>
        /// <param name="i_strProgramId"></param>
        /// <param name="i_strServerName"></param>
        /// <returns></returns>
        public static object CreateObject(string i_strProgramId, string i_strServerName)
        {
            Type typeFromProgID;
            try
            {
                // A null or empty server name looks up the ProgID on this machine, and that lookup
                // returns null for an unknown ProgID.
                if (i_strServerName == null || i_strServerName.Length == 0)
                {
                    typeFromProgID = Type.GetTypeFromProgID(i_strProgramId);
                }
                else
                {
                    // With a server name, the true argument makes an unknown ProgID throw instead
                    // of returning null.
                    typeFromProgID = Type.GetTypeFromProgID(i_strProgramId, i_strServerName, true);
                }
            }
            catch (NotImplementedException)
            {
                // No COM activation (as under Mono): the class in the program's folder whose
                // ProgId matches is created instead.
                return Microsoft.VisualBasic.Interaction.CreateObject(i_strProgramId, "");
            }
            if (typeFromProgID == null)
            {
                // A null type means the ProgID is not registered, and callers such as IsExcelOk
                // test for this result.
                return null;
            }
            // Activator.CreateInstance starts the COM server, which for Excel.Application is a new
            // Excel instance.
            return Activator.CreateInstance(typeFromProgID);
        }


    }
}
