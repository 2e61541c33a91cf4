namespace WpfPdfReader
{
    /// <summary>
    /// 书签
    /// </summary>
    public class BookMark
    {
        public string Name { get; set; }

        /// <summary>
        /// Zero-based page index.
        /// </summary>
        public int Page { get; set; }

        public string PageBmpPath { get; set; }

        public string Note { get; set; }
    }
}
