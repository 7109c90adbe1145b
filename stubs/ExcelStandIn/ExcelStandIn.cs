// Stands in for Excel on machines without it (and without COM): the part of Excel's object model
// that Evisnap's ExcelExporter drives by late binding, doing the real work on .xls files through NPOI.
// ExcelExporter.CreateObject reaches Application by its ProgId "Excel.Application".
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ExcelStandIn
{
    /// <summary>Excel.Application: holds the open workbooks.</summary>
    [ProgId("Excel.Application")]
    public class Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        /// <summary>
        /// In this stub Visible is only stored; in Excel, setting it shows or hides the application
        /// window.
        /// </summary>
        public bool Visible { get; set; }

        public Workbooks Workbooks { get { return workbooks; } }

        /// <summary>Closes every workbook without saving it.</summary>
        public void Quit()
        {
            workbooks.list.Clear();
        }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> list = new List<Workbook>();

        public Workbook this[int index] { get { return list[index - 1]; } }

        /// <summary>
        /// In this stub every argument but Filename is ignored and the file is always read as an
        /// .xls workbook, whereas Excel honours ReadOnly, Password and the rest.
        /// </summary>
        public Workbook Open(object Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            using (FileStream stream = File.OpenRead((string)Filename))
            {
                return Added(new Workbook(new HSSFWorkbook(stream), (string)Filename));
            }
        }

        /// <summary>A new workbook has three sheets, Sheet1 to Sheet3, and no file yet.</summary>
        public Workbook Add(object Template = null)
        {
            // Template is ignored here, whereas Excel bases the new workbook on it.
            HSSFWorkbook book = new HSSFWorkbook();
            for (int n = 1; n <= 3; n++)
                book.CreateSheet("Sheet" + n);
            return Added(new Workbook(book, null));
        }

        private Workbook Added(Workbook workbook)
        {
            list.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        internal readonly HSSFWorkbook book;
        private string path;

        internal Workbook(HSSFWorkbook book, string path)
        {
            this.book = book;
            this.path = path;
        }

        public Sheets Sheets { get { return new Sheets(this); } }

        public void Save()
        {
            Write(path);
        }

        /// <summary>Writes the workbook to the file, which becomes its file.</summary>
        internal void Write(string file)
        {
            using (FileStream stream = File.Create(file))
            {
                book.Write(stream);
            }
            path = file;
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public int Count { get { return workbook.book.NumberOfSheets; } }

        public Worksheet this[int index] { get { return new Worksheet(workbook, workbook.book.GetSheetAt(index - 1)); } }

        /// <summary>Adds Count sheets (one when missing) after After, or before Before, or first.</summary>
        public void Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            HSSFWorkbook book = workbook.book;
            // When neither Before nor After is given, this stub puts the new sheets first, whereas
            // Excel inserts them before the active sheet; Type is ignored.
            int position = After is Worksheet ? book.GetSheetIndex(((Worksheet)After).sheet) + 1
                : Before is Worksheet ? book.GetSheetIndex(((Worksheet)Before).sheet) : 0;
            int count = Count == null ? 1 : Convert.ToInt32(Count);
            for (int n = 0; n < count; n++)
            {
                int number = book.NumberOfSheets + 1;
                while (book.GetSheet("Sheet" + number) != null)
                    number++;
                book.CreateSheet("Sheet" + number);
                book.SetSheetOrder("Sheet" + number, position + n);
            }
        }
    }

    public class Worksheet
    {
        private readonly Workbook workbook;
        internal readonly ISheet sheet;

        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            this.workbook = workbook;
            this.sheet = sheet;
        }

        public string Name { get { return sheet.SheetName; } }

        public Cells Cells { get { return new Cells(this); } }

        /// <summary>
        /// Index is ignored and the whole collection is returned, whereas in Excel Pictures(Index)
        /// returns the single picture at that index.
        /// </summary>
        [IndexerName("Pictures")]
        public Pictures this[object Index = null] { get { return new Pictures(this); } }

        /// <summary>
        /// Every argument but Filename is ignored and the .xls format is always written, whereas
        /// Excel applies FileFormat, Password and the others.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, object AddToMru = null,
            object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            workbook.Write((string)Filename);
        }

        // Positions in points: a pixel is 3/4 point, an anchor offset is 1/1024 of its column's
        // width and 1/256 of its row's height.
        internal double ColumnWidth(int column)
        {
            return sheet.GetColumnWidthInPixels(column) * 0.75;
        }

        internal double RowHeight(int row)
        {
            IRow cells = sheet.GetRow(row);
            return cells != null ? cells.HeightInPoints : sheet.DefaultRowHeightInPoints;
        }

        internal double Left(int column, int dx)
        {
            return Position(ColumnWidth, 1024, column, dx);
        }

        internal double Top(int row, int dy)
        {
            return Position(RowHeight, 256, row, dy);
        }

        private static double Position(Func<int, double> size, int unit, int index, int offset)
        {
            double points = size(index) * offset / unit;
            for (int n = 0; n < index; n++)
                points += size(n);
            return points;
        }

        /// <summary>The column or row (0-based) that holds a position, and the offset in it.</summary>
        internal static void Locate(Func<int, double> size, int unit, double points, out int index, out int offset)
        {
            points = Math.Max(points, 0);
            index = 0;
            while (points >= size(index))
                points -= size(index++);
            offset = (int)(points * unit / size(index));
        }
    }

    public class Cells
    {
        private readonly Worksheet worksheet;

        internal Cells(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Range this[int row, int column] { get { return new Range(worksheet, row - 1, column - 1); } }
    }

    public class Range
    {
        private readonly Worksheet worksheet;
        private readonly int row;
        private readonly int column;

        internal Range(Worksheet worksheet, int row, int column)
        {
            this.worksheet = worksheet;
            this.row = row;
            this.column = column;
        }

        /// <summary>
        /// This stub has no getter and stores every value as text, whereas in Excel Value2 can be
        /// read and numbers and booleans keep their type.
        /// </summary>
        public object Value2
        {
            set
            {
                IRow cells = worksheet.sheet.GetRow(row) ?? worksheet.sheet.CreateRow(row);
                (cells.GetCell(column) ?? cells.CreateCell(column)).SetCellValue(Convert.ToString(value));
            }
        }

        public int Row { get { return row + 1; } }

        public double Left { get { return worksheet.Left(column, 0); } }

        public double Top { get { return worksheet.Top(row, 0); } }

        public double Height { get { return worksheet.RowHeight(row); } }
    }

    /// <summary>A sheet's pictures, by Item. One type holds one indexer name: Insert stands in Pictures.</summary>
    public class PictureCollection
    {
        internal readonly Worksheet worksheet;
        internal readonly HSSFPatriarch patriarch;

        internal PictureCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
            // CreateDrawingPatriarch would remove the pictures that the sheet already has.
            patriarch = (HSSFPatriarch)(worksheet.sheet.DrawingPatriarch ?? worksheet.sheet.CreateDrawingPatriarch());
        }

        private List<HSSFPicture> List { get { return patriarch.Children.OfType<HSSFPicture>().ToList(); } }

        public int Count { get { return List.Count; } }

        public Picture this[int index] { get { return new Picture(worksheet, List[index - 1]); } }
    }

    public class Pictures : PictureCollection
    {
        internal Pictures(Worksheet worksheet) : base(worksheet)
        {
        }

        /// <summary>Adds the image file at the sheet's top left, at its own size in points.</summary>
        [IndexerName("Insert")]
        public Picture this[object Filename, object Converter = null]
        {
            // Converter is ignored, and the picture always goes to the sheet's top left, whereas
            // Excel inserts it at the active cell.
            get
            {
                byte[] png;
                double width;
                double height;
                using (Image image = Image.FromFile((string)Filename))
                using (MemoryStream stream = new MemoryStream())
                {
                    image.Save(stream, ImageFormat.Png);
                    png = stream.ToArray();
                    width = image.Width * 72.0 / image.HorizontalResolution;
                    height = image.Height * 72.0 / image.VerticalResolution;
                }
                int pictureIndex = worksheet.sheet.Workbook.AddPicture(png, PictureType.PNG);
                Picture picture = new Picture(worksheet, (HSSFPicture)patriarch.CreatePicture(new HSSFClientAnchor(), pictureIndex));
                picture.Place(0, 0, width, height);
                return picture;
            }
        }
    }

    /// <summary>A picture, whose position and size live in its anchor.</summary>
    public class Picture
    {
        private readonly Worksheet worksheet;
        private readonly HSSFPicture picture;

        internal Picture(Worksheet worksheet, HSSFPicture picture)
        {
            this.worksheet = worksheet;
            this.picture = picture;
        }

        private HSSFClientAnchor Anchor { get { return (HSSFClientAnchor)picture.Anchor; } }

        private double LeftEdge { get { return worksheet.Left(Anchor.Col1, Anchor.Dx1); } }

        private double TopEdge { get { return worksheet.Top(Anchor.Row1, Anchor.Dy1); } }

        public double Width
        {
            get { return worksheet.Left(Anchor.Col2, Anchor.Dx2) - LeftEdge; }
            set { Place(LeftEdge, TopEdge, value, Height); }
        }

        public double Height
        {
            get { return worksheet.Top(Anchor.Row2, Anchor.Dy2) - TopEdge; }
            set { Place(LeftEdge, TopEdge, Width, value); }
        }

        public double Left { set { Place(value, TopEdge, Width, Height); } }

        public double Top { set { Place(LeftEdge, value, Width, Height); } }

        public Range BottomRightCell { get { return new Range(worksheet, Anchor.Row2, Anchor.Col2); } }

        internal void Place(double left, double top, double width, double height)
        {
            int column1, dx1, row1, dy1, column2, dx2, row2, dy2;
            Worksheet.Locate(worksheet.ColumnWidth, 1024, left, out column1, out dx1);
            Worksheet.Locate(worksheet.RowHeight, 256, top, out row1, out dy1);
            Worksheet.Locate(worksheet.ColumnWidth, 1024, left + width, out column2, out dx2);
            Worksheet.Locate(worksheet.RowHeight, 256, top + height, out row2, out dy2);
            picture.Anchor = new HSSFClientAnchor(dx1, dy1, dx2, dy2, column1, row1, column2, row2);
        }
    }
}
