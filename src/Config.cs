/*
 * Holds the program's image and Excel output settings in static fields behind static properties,
 * so every caller reads and writes one shared copy. LoadConfigFile fills the fields from the
 * application's appSettings, reading each key in its own try block with its own fallback.
 * SaveConfigFile writes the current fields back into that config file through
 * SetXmlDocumentFromKeyValue. The folder setters normalize the trailing backslash, and the format
 * setter ignores values outside the enum. LoadConfigFile never touches the two change flags, and
 * ExcelExporter.FetchParameter rereads the Excel settings only after ExcelChangeFlag is set to
 * true.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;



namespace Evisnap
{
    /// <summary>
    /// コンフィグクラス（static）
    /// </summary>

    public class Config
    {
        #region プロパティ宣言

        /// <summary>
        /// Image Change Flag
        /// </summary>
        public static bool ImageChangeFlag
        {
            // This is a plain flag with no logic attached. SaveConfigFile does not persist it and
            // LoadConfigFile does not set it, so its value lasts only for the current run.
            get
            {
                return M_blImageChangeFlag;
            }
            set
            {
                M_blImageChangeFlag = value;
            }
        }

        /// <summary>
        /// Image Output Flag
        /// </summary>
        public static bool ImageOutputFlag
        {
            // It is persisted as IMAGE_OUTPUT_FLAG. SaveConfigFile writes "1" or "0", and
            // LoadConfigFile turns any nonzero integer back into true.
            get
            {
                return M_blImageOutputFlag;
            }
            set
            {
                M_blImageOutputFlag = value;
            }
        }

        /// <summary>
        /// Image Folder
        /// </summary>
        public static string ImageFolder
        {
            get
            {
                return M_strImageFolder;
            }
            set
            {
                // Null and empty are rejected before the last-character test, because
                // Substring(value.Length-1,1) throws on an empty string, where the start index
                // would be -1.
                if (value == null)
                    return;
                if (value.Equals(""))
                    return;

                // Only the last character is compared: "D:\img" is stored as "D:\img\", and
                // "D:\img\" is stored unchanged, so a file name can be appended directly. A value
                // ending in a forward slash still gets a backslash added.
                if (value.Substring(value.Length-1,1).Equals("\\"))
                    M_strImageFolder = value; 
                else
                    M_strImageFolder = value + "\\"; 
            }
        }

        /// <summary>
        /// Image File Name
        /// </summary>
        public static string ImageFileName
        {
            get
            {
                return M_strImageFileName;
            }
            set
            {
                // Null is ignored, but an empty string is accepted, unlike in the folder setters.
                if(value == null)
                    return;

                M_strImageFileName = value;
            }
        }

        /// <summary>
        /// Image Format Type
        /// </summary>
        public static ImageFormatTypes ImageFormatType
        {
            get
            {
                return M_inImageFormatType;
            }
            set
            {
                // Only the four declared members are stored. A cast such as (ImageFormatTypes)7 is
                // dropped with no exception, and the previous format stays.
                switch (value)
                {
                    case ImageFormatTypes.Jpeg:
                    case ImageFormatTypes.Bmp:
                    case ImageFormatTypes.Gif:
                    case ImageFormatTypes.Tiff:
                        M_inImageFormatType = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Excel Change Flag
        /// </summary>
        public static bool ExcelChangeFlag
        {
            // ExcelExporter.FetchParameter tests this flag and resets it to false, so setting it
            // to true after changing the Excel settings makes the exporter reread them once. It is
            // not written to the config file.
            get
            {
                return M_blExcelChangeFlag;
            }
            set
            {
                M_blExcelChangeFlag = value;
            }
        }

        /// <summary>
        /// Excel Output Flag
        /// </summary>
        public static bool ExcelOutputFlag
        {
            // ExcelExporter.FetchParameter copies this into the exporter's enabled flag. When it
            // is false, the export thread still dequeues snapshots but writes none of them.
            get
            {
                return M_blExcelOutputFlag;
            }
            set
            {
                M_blExcelOutputFlag = value;
            }
        }

        /// <summary>
        /// Excel Folder
        /// </summary>
        public static string ExcelFolder
        {
            get
            {
                return M_strExcelFolder;
            }
            set
            {
                // This uses the same normalization as ImageFolder: null and empty keep the
                // previous folder, and a missing trailing backslash is added.
                if (value == null)
                    return;
                if (value.Equals(""))
                    return;

                if (value.Substring(value.Length-1,1).Equals("\\"))
                    M_strExcelFolder = value; 
                else
                    M_strExcelFolder = value + "\\"; 
            }
        }

        /// <summary>
        /// Excel File Name
        /// </summary>
        public static string ExcelFileName
        {
            get
            {
                return M_strExcelFileName;
            }
            set
            {
                // Null is ignored. FetchParameter appends ".xls" (after the optional timestamp),
                // so a name of "EVI.xls" produces the workbook "EVI.xls.xls".
                if(value == null)
                    return;

                M_strExcelFileName = value;
            }
        }

        /// <summary>
        /// Excel File Name with Datetime Flag
        /// </summary>
        public static bool ExcelFileNameDatetimeFlag
        {
            // When true, FetchParameter puts a 14-digit yyyyMMddHHmmss stamp between the file name
            // and ".xls". The stamp is taken whenever the resulting name changes, so each new
            // folder and name combination starts its own workbook.
            get
            {
                return M_blExcelFileNameDatetimeFlag;
            }
            set
            {
                M_blExcelFileNameDatetimeFlag = value;
            }
        }

        /// <summary>
        /// Excel Image Ratio
        /// </summary>
        public static int ExcelImageRatio
        {
            get
            {
                return M_inExcelImageRatio;
            }
            // No range is enforced. Export applies the value as a percentage of the inserted
            // picture's size, so 75 turns an 800 by 600 picture into 600 by 450.
            set
            {
                M_inExcelImageRatio = value;
            }
        }

        /// <summary>
        /// Excel Image Left Margin
        /// </summary>
        public static int ExcelImageLeftMargin
        {
            get
            {
                return M_inExcelImageLeftMargin;
            }
            // Export adds this to the anchor cell's Left, shifting the picture right of the cell
            // edge. Nothing checks it, so a negative value shifts the picture left.
            set
            {
                M_inExcelImageLeftMargin = value;
            }
        }

        /// <summary>
        /// Excel Comment Flag
        /// </summary>
        public static bool ExcelCommentFlag
        {
            get
            {
                return M_blExcelCommentFlag;
            }
            // When true, Export writes a text line in the current cell and moves down one row
            // before inserting the picture.
            set
            {
                M_blExcelCommentFlag = value;
            }
        }

        /// <summary>
        /// Excel Comment Message1
        /// </summary>
        public static string ExcelCommentMessage1
        {
            get
            {
                return M_strExcelCommentMessage1;
            }
            // Export puts this text before the optional timestamp. A missing
            // EXCEL_COMMENT_MESSAGE1 key leaves null here, which the string concatenation in
            // Export treats as empty.
            set
            {
                M_strExcelCommentMessage1 = value;
            }
        }

        /// <summary>
        /// Excel Comment Message2
        /// </summary>
        public static string ExcelCommentMessage2
        {
            get
            {
                return M_strExcelCommentMessage2;
            }
            // Export appends this after the optional timestamp, so the cell reads Message1, then
            // the time text, then Message2, with no separator added between them.
            set
            {
                M_strExcelCommentMessage2 = value;
            }
        }

        /// <summary>
        /// Excel Comment Datetime Flag
        /// </summary>
        public static bool ExcelCommentDatetimeFlag
        {
            get
            {
                return M_blExcelCommentDatetimeFlag;
            }
            // When true, Export formats the snapshot's own dateTime with
            // ExcelCommentDatetimeFormat and places the result between the two messages.
            set
            {
                M_blExcelCommentDatetimeFlag = value;
            }
        }

        /// <summary>
        /// Excel Comment Datetime Format
        /// </summary>
        public static string ExcelCommentDatetimeFormat
        {
            get
            {
                return M_strExcelCommentDatetimeFormat;
            }
            // The value is passed unchanged to DateTime.ToString in Export. The empty string that
            // LoadConfigFile falls back to makes .NET use its general date and time pattern.
            set
            {
                M_strExcelCommentDatetimeFormat = value;
            }
        }

        #endregion

        #region クラス変数宣言
        /// <summary>
        /// Image Change Flag
        /// </summary>
        protected static bool M_blImageChangeFlag=false;

        /// <summary>
        /// Image Output Flag
        /// </summary>
        protected static bool M_blImageOutputFlag=false;

        /// <summary>
        /// Image Folder
        /// </summary>
        protected static string M_strImageFolder=".\\";

        /// <summary>
        /// Image File Name
        /// </summary>
        protected static string M_strImageFileName="";

        /// <summary>
        /// Image Format Type
        /// </summary>
        protected static ImageFormatTypes M_inImageFormatType = ImageFormatTypes.Jpeg;

        /// <summary>
        /// Excel Change Flag
        /// </summary>
        protected static bool M_blExcelChangeFlag=false;

        /// <summary>
        /// Excel Output Flag
        /// </summary>
        protected static bool M_blExcelOutputFlag=false;

        /// <summary>
        /// Excel Folder
        /// </summary>
        protected static string M_strExcelFolder=".\\";

        /// <summary>
        /// Excel File Name
        /// </summary>
        protected static string M_strExcelFileName="";

        /// <summary>
        /// Excel File Name with Datetime Flag
        /// </summary>
        protected static bool M_blExcelFileNameDatetimeFlag=false;

        /// <summary>
        /// Excel Image Ratio
        /// </summary>
        protected static int M_inExcelImageRatio = 100;

        /// <summary>
        /// Excel Image Left Margin
        /// </summary>
        protected static int M_inExcelImageLeftMargin = 0;

        /// <summary>
        /// Excel Comment Flag
        /// </summary>
        protected static bool M_blExcelCommentFlag=false;

        /// <summary>
        /// Excel Comment Message 1
        /// </summary>
        protected static string M_strExcelCommentMessage1="";

        /// <summary>
        /// Excel Comment Message 2
        /// </summary>
        protected static string M_strExcelCommentMessage2="";

        /// <summary>
        /// Excel Comment Datetime Flag
        /// </summary>
        protected static bool M_blExcelCommentDatetimeFlag=false;

        /// <summary>
        /// Excel Comment Datetime Format
        /// </summary>
        protected static string M_strExcelCommentDatetimeFormat="yyyy/MM/dd HH:mm:ss";

        #endregion


        #region 保存形式Enum定義

        /// <summary>
        /// 保存形式定義
        /// </summary>
        public enum ImageFormatTypes
        {
            /// <summary>JPEG形式</summary>
            Jpeg=0,
            /// <summary>BMP形式</summary>
            Bmp=1,
            /// <summary>GIF形式</summary>
            Gif=2,
            /// <summary>TIFF形式</summary>
            Tiff=3
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Config()
        {
        }

        /// <summary>
        /// コンフィグファイルからコンフィグ情報をSetする
        /// </summary>
        /// <returns></returns>
        public static int LoadConfigFile()
        {
            // Each key is read in its own try block, so a missing or malformed key falls back for
            // that setting alone. int.Parse throws both on a missing key (null) and on text such
            // as "yes", and the catch then supplies the default. Any nonzero number, such as "1"
            // or "2", counts as true.
            int n;
            try
            {
                n = int.Parse(ConfigurationSettings.AppSettings["IMAGE_OUTPUT_FLAG"]);
                if(n == 0)
                    M_blImageOutputFlag = false;
                else
                    M_blImageOutputFlag = true;

            }
            catch
            {
                // The fallback here is false, while the Excel flags below fall back to true.
                M_blImageOutputFlag = false;
            }

            try
            {
                // The ImageFolder setter adds the trailing backslash. It ignores a missing key or
                // an empty value, which keep the current folder, ".\\" at start.
                ImageFolder = ConfigurationSettings.AppSettings["IMAGE_FOLDER"];
            }
            catch
            {
                M_strImageFolder = ".\\";
            }

            try
            {
                // A missing key yields null rather than an exception, and falls back to "EVI" too.
                M_strImageFileName = ConfigurationSettings.AppSettings["IMAGE_FILE_NAME"] ?? "EVI";
            }
            catch
            {
                M_strImageFileName = "EVI";
            }

            int n1;
            ImageFormatTypes ift;
            try
            {
                // A number outside 0 to 3 casts without error to an undefined member. The default
                // branch therefore throws, so the value reaches the same Jpeg fallback as a parse
                // failure: "7" gives Jpeg.
                n1 = int.Parse(ConfigurationSettings.AppSettings["IMAGE_FORMAT_TYPE"]);
                ift=(ImageFormatTypes)n1;
                switch(ift)
                {
                    case ImageFormatTypes.Jpeg:
                    case ImageFormatTypes.Bmp:
                    case ImageFormatTypes.Gif:
                    case ImageFormatTypes.Tiff:
                        M_inImageFormatType = ift;
                        break;

                    default:
                        throw new Exception();
                }
            }
            catch
            {
                M_inImageFormatType = ImageFormatTypes.Jpeg;
            }

            int n2;
            try
            {
                n2 = int.Parse(ConfigurationSettings.AppSettings["EXCEL_OUTPUT_FLAG"]);
                if(n2 == 0)
                    M_blExcelOutputFlag = false;
                else
                    M_blExcelOutputFlag = true;

            }
            catch
            {
                // A missing or unparsable EXCEL_OUTPUT_FLAG turns Excel output on, the opposite of
                // the field initializer.
                M_blExcelOutputFlag = true;
            }

            try
            {
                // FetchParameter concatenates this value directly with the file name, so the
                // ExcelFolder setter adds the trailing backslash: "C:\out" produces
                // "C:\out\EVI.xls". A missing key or an empty value keeps the current folder.
                ExcelFolder = ConfigurationSettings.AppSettings["EXCEL_FOLDER"];
            }
            catch
            {
                M_strExcelFolder = ".\\";
            }

            try
            {
                M_strExcelFileName = ConfigurationSettings.AppSettings["EXCEL_FILE_NAME"] ?? "EVI";
            }
            catch
            {
                M_strExcelFileName = "EVI";
            }

            int n3;
            try
            {
                n3 = int.Parse(ConfigurationSettings.AppSettings["EXCEL_FILE_NAME_DATETIME_FLAG"]);
                if(n3 == 0)
                    M_blExcelFileNameDatetimeFlag = false;
                else
                    M_blExcelFileNameDatetimeFlag = true;

            }
            catch
            {
                // When the key is absent, this fallback makes workbook names timestamped.
                M_blExcelFileNameDatetimeFlag = true;
            }

            try
            {
                // Any integer is accepted, including 0 and negative values. Only a parse failure
                // gives 75, which differs from the field initializer of 100.
                M_inExcelImageRatio = int.Parse(ConfigurationSettings.AppSettings["EXCEL_IMAGE_RATIO"]);
            }
            catch
            {
                M_inExcelImageRatio = 75;
            }

            try
            {
                M_inExcelImageLeftMargin = int.Parse(ConfigurationSettings.AppSettings["EXCEL_IMAGE_LEFT_MARGIN"]);
            }
            catch
            {
                // The parse-failure fallback of 8 differs from the field initializer of 0.
                M_inExcelImageLeftMargin = 8;
            }

            int n4;
            try
            {
                n4 = int.Parse(ConfigurationSettings.AppSettings["EXCEL_COMMENT_FLAG"]);
                if(n4 == 0)
                    M_blExcelCommentFlag = false;
                else
                    M_blExcelCommentFlag = true;
            }
            catch
            {
                // When the key is missing or unparsable, comment lines are turned on.
                M_blExcelCommentFlag = true;
            }

            try
            {
                // Unlike the file names, no ?? fallback is applied here, so a missing key stores
                // null rather than "". The catch covers only a failure to read the settings
                // themselves.
                M_strExcelCommentMessage1 = ConfigurationSettings.AppSettings["EXCEL_COMMENT_MESSAGE1"];
            }
            catch
            {
                M_strExcelCommentMessage1 = "";
            }

            try
            {
                M_strExcelCommentMessage2 = ConfigurationSettings.AppSettings["EXCEL_COMMENT_MESSAGE2"];
            }
            catch
            {
                M_strExcelCommentMessage2 = "";
            }

            int n5;
            try
            {
                n5 = int.Parse(ConfigurationSettings.AppSettings["EXCEL_COMMENT_DATETIME_FLAG"]);
                if(n5 == 0)
                    M_blExcelCommentDatetimeFlag = false;
                else
                    M_blExcelCommentDatetimeFlag = true;

            }
            catch
            {
                // When the key is missing or unparsable, timestamps in comments are turned on.
                M_blExcelCommentDatetimeFlag = true;
            }

            try
            {
                // The fallback, for a missing key too, is an empty string, while the field
                // initializer is "yyyy/MM/dd HH:mm:ss".
                M_strExcelCommentDatetimeFormat = ConfigurationSettings.AppSettings["EXCEL_COMMENT_DATETIME_FORMAT"] ?? "";
            }
            catch
            {
                M_strExcelCommentDatetimeFormat = "";
            }

            // The method always returns 0, because every failure above is absorbed by a fallback.
            // Callers therefore cannot tell read values from defaults.
            return 0;
        }


        /// <summary>
        /// XmlDocumentにキーと値で値をセットする
        /// </summary>
        /// <returns></returns>
        public static int SetXmlDocumentFromKeyValue(XmlDocument i_xmlDocument, string i_strKey, string i_strValue)
        {
            // Only the direct children of appSettings are walked. Non-element children such as
            // comments fail the Name test and are skipped.
            foreach(XmlNode xmlNode in i_xmlDocument.SelectSingleNode("/configuration/appSettings"))
            {
                // The key is compared case-sensitively with String.Equals.
                if(xmlNode.Name.Equals("add")==true
                    && xmlNode.Attributes.GetNamedItem("key").Value.Equals(i_strKey)==true)
                {
                    // Only the first matching entry is changed, and the method returns 0 at once.
                    xmlNode.Attributes.GetNamedItem("value").Value = i_strValue;
                    return 0;
                }
            }
            // A return of 1 means the key was not found, and no entry is added, so a setting
            // absent from the file stays absent after saving. SaveConfigFile ignores this result.
            return 1;


        }

        /// <summary>
        /// コンフィグファイルを生成する
        /// </summary>
        /// <returns></returns>
        public static int SaveConfigFile()
        {
            // The settings file is located by the entry assembly's name, for example "Evisnap"
            // gives "Evisnap.exe.config", in the executable's folder, where LoadConfigFile read it.
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            string assemblyName = entryAssembly.GetName().Name;
            string configFile = Path.Combine(Path.GetDirectoryName(entryAssembly.Location), assemblyName + ".exe.config");

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With a null XmlResolver, Load does not fetch external DTDs or entities named in
                // the file.
                xmlDocument.XmlResolver = null;
                // The whole file is loaded and its values are edited in place, so every other
                // element and attribute of the config file is written back as it was.
                xmlDocument.Load(configFile);

                // Booleans are written as "1" or "0", and the image format as its enum number
                // (Jpeg 0 through Tiff 3). These are the forms LoadConfigFile parses back.
                SetXmlDocumentFromKeyValue(xmlDocument,"IMAGE_OUTPUT_FLAG",M_blImageOutputFlag ? "1" : "0");
                SetXmlDocumentFromKeyValue(xmlDocument,"IMAGE_FOLDER",M_strImageFolder);
                SetXmlDocumentFromKeyValue(xmlDocument,"IMAGE_FILE_NAME",M_strImageFileName);
                SetXmlDocumentFromKeyValue(xmlDocument,"IMAGE_FORMAT_TYPE",((int)M_inImageFormatType).ToString());

                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_OUTPUT_FLAG",M_blExcelOutputFlag ? "1" : "0");
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_FOLDER",M_strExcelFolder);
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_FILE_NAME",M_strExcelFileName);
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_FILE_NAME_DATETIME_FLAG",M_blExcelFileNameDatetimeFlag ? "1" : "0");
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_IMAGE_RATIO",M_inExcelImageRatio.ToString());
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_IMAGE_LEFT_MARGIN",M_inExcelImageLeftMargin.ToString());
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_COMMENT_FLAG",M_blExcelCommentFlag ? "1" : "0");
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_COMMENT_MESSAGE1",M_strExcelCommentMessage1);
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_COMMENT_MESSAGE2",M_strExcelCommentMessage2);
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_COMMENT_DATETIME_FLAG",M_blExcelCommentDatetimeFlag ? "1" : "0");
                SetXmlDocumentFromKeyValue(xmlDocument,"EXCEL_COMMENT_DATETIME_FORMAT",M_strExcelCommentDatetimeFormat);

                // The file is written only after all fifteen keys are set. Any exception while
                // loading, editing or saving goes to the catch, and the method returns 1.
                xmlDocument.Save(configFile);
            }
            catch
            {
                // The exception itself is discarded, and only the return code reports the failure.
                return 1;
            }
            return 0;
        }

    }
}
