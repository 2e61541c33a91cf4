/*
 * Wraps one FileItemModel and passes every property straight through to it, so each change made
 * here lands in the model the wrapper was built with. The parameterless constructor gives a fresh
 * model with an empty bookmark list. ToString writes the item and its bookmarks as one Book XML
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WpfPdfReader
{
    /// <summary>
    /// 最近打开的文件的视图模型
    /// </summary>
    public class FileItemViewModel
    {
        /// <summary>
        /// Shared with the caller that passed it in, and never replaced for the life of this
        /// wrapper.
        /// </summary>
        private readonly FileItemModel model;

        public FileItemViewModel()
            : this(new FileItemModel())
        {
        }

        public FileItemViewModel(FileItemModel model)
        {
            this.model = model;
        }

        public string Name
        {
            get { return model.Name; }
            set { model.Name = value; }
        }

        public string FullName
        {
            get { return model.FullName; }
            set { model.FullName = value; }
        }

        public DateTime Time
        {
            get { return model.Time; }
            set { model.Time = value; }
        }

        public int Page
        {
            get { return model.Page; }
            set { model.Page = value; }
        }

        public string LastPageBmpPath
        {
            get { return model.LastPageBmpPath; }
            set { model.LastPageBmpPath = value; }
        }

        public string TitlePageBmpPath
        {
            get { return model.TitlePageBmpPath; }
            set { model.TitlePageBmpPath = value; }
        }

        public List<BookMark> BookMarks
        {
            get { return model.BookMarks; }
            // Replaces the model's list object rather than copying items into it.
            set { model.BookMarks = value; }
        }

        /// <summary>
        /// One Book element as FileItemViewModelCollection reads it back; Time is in the sortable
        /// format, which Convert.ToDateTime parses in any culture.
        /// </summary>
        public override string ToString()
        {
            // XElement escapes text, so a name such as "a & b.pdf" or a note with angle brackets
            // is read back unchanged, and a null value gives an empty element. The "s" format
            // keeps whole seconds only, so a time of 10:15:30.75 is written as 10:15:30. A null
            // BookMarks list would make Select throw.
            return new XElement("Book",
                new XElement("Name", Name),
                new XElement("FullName", FullName),
                new XElement("Time", Time.ToString("s")),
                new XElement("Page", Page),
                new XElement("LastPageBmpPath", LastPageBmpPath),
                new XElement("TitlePageBmpPath", TitlePageBmpPath),
                new XElement("BookMarks", BookMarks.Select(mark => new XElement("BookMark",
                    new XElement("Name", mark.Name),
                    new XElement("Page", mark.Page),
                    new XElement("PageBmpPath", mark.PageBmpPath),
                    new XElement("Note", mark.Note))))).ToString();
        }
    }
}
