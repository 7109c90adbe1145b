using System;
using System.Drawing;

namespace Evisnap
{
    /// <summary>
    /// スナップショットクラス
    /// </summary>
    public class SnapShot
    {
        /// <summary>
        /// 画像
        /// </summary>
        public Image image;

        /// <summary>
        /// 撮影日時
        /// </summary>
        public DateTime dateTime;

        /// <summary>
        /// 新規シートフラグ
        /// </summary>
        public bool blNewSheet;
    }
}
