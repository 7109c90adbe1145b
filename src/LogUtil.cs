/*
 * Appends one timestamped line per call to a file given by a relative path, so the log lands in
 * the current working directory; File.AppendAllText creates the file when it is missing.
 */
using System;
using System.IO;

namespace Evisnap
{
    /// <summary>
    /// ログ出力クラス
    /// </summary>
    public class LogUtil
    {
        /// <summary>
        /// ログファイル名（作業フォルダに置く）
        /// </summary>
        protected static string M_strLogFile="Evisnap.log";

        /// <summary>
        /// ログを1行追記する
        /// </summary>
        /// <param name="i_strMessage">メッセージ</param>
        public static void WriteLog(string i_strMessage)
        {
            File.AppendAllText(M_strLogFile,
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " " + i_strMessage + Environment.NewLine);
        }
    }
}
