/*
 * A plain record of one recently opened file, kept behind FileItemViewModel. BookMarks starts as
 * an empty list rather than null.
 */
using System;
using System.Collections.Generic;

namespace WpfPdfReader
{
    /// <summary>
    /// 最近打开的文件
    /// </summary>
    public class FileItemModel : IComparer<DateTime>
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        public DateTime Time { get; set; }

        /// <summary>
        /// Zero-based index of the page last read.
        /// </summary>
        public int Page { get; set; }

        public string LastPageBmpPath { get; set; }

        public string TitlePageBmpPath { get; set; }

        public List<BookMark> BookMarks { get; set; } = new List<BookMark>();

        /// <summary>
        /// Orders two DateTime values, earliest first; it compares times, not FileItemModel
        /// instances.
        /// </summary>
        public int Compare(DateTime x, DateTime y)
        {
            return x.CompareTo(y);
        }
    }
}
