/*
 * Carries a bookmark to the handler of the bookmark manager's go-to event, along with a page
 * number copied from that bookmark when the arguments are built.
 */
using System;

namespace WpfPdfReader
{
    /// <summary>
    /// 书签事件参数
    /// </summary>
    public class BookMarkEventArgs : EventArgs
    {
        private int page;
        public int Page
        {
            get { return page; }
            private set { page = value; }
        }
        private BookMark bookMark;
        /// <summary>
        /// 书签
        /// </summary>
        public BookMark BookMark
        {
            get { return bookMark; }
            set { bookMark = value; }
        }

        public BookMarkEventArgs(BookMark bookMark)
        {
            this.BookMark = bookMark;
            // Page is copied once here, so assigning BookMark later leaves Page unchanged; a null
            // bookmark throws at this read.
            this.Page = bookMark.Page;
        }
    }
}
