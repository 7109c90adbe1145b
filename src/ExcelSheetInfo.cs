using System;

namespace Evisnap
{
    /// <summary>
    /// Sheet情報構造体
    /// </summary>
    public struct ExcelSheetInfo
    {
        /// <summary>
        /// 次に出力する行
        /// </summary>
        public int inRow;

        /// <summary>
        /// 次に出力する列
        /// </summary>
        public int inColumn;

        /// <summary>
        /// 画像数
        /// </summary>
        public int inPictureCount;

        /// <summary>
        /// シート名
        /// </summary>
        public string strName;
    }
}
