/*
 * Keeps the reader's recent-file list. The constructor loads Book entries, each with its
 * bookmarks, from RecentItem.xml in the user's roaming application-data folder. Add and
 * AddBookMark change the in-memory list and save page images into a subfolder named after each
 * file, and Serialize writes the list back. Every lookup goes through FindItem, so a book is keyed
 * by the exact path string it was first added with. The XML changes only when Serialize runs, but
 * image files are written as soon as Add or AddBookMark save them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Windows.Controls;
using System.Windows;

namespace WpfPdfReader
{
    public class FileItemViewModelCollection
    {
        private const string TitlePage = "TitlePage.png";
        private const string LastPage = "LastPage.png";
        /// <summary>
        /// Upper bound on how many books Serialize writes; entries past it stay in memory but are
        /// left out of the file.
        /// </summary>
        private static readonly int Capacity = 20;

        /// <summary>
        /// Base folder holding RecentItem.xml and one image subfolder per opened file name.
        /// </summary>
        string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\WpfPdfReader";

        string FileName = "RecentItem.xml";

        ObservableCollection<FileItemViewModel> itemCollection = new ObservableCollection<FileItemViewModel>();

        public ObservableCollection<FileItemViewModel> ItemCollection
        {
            get { return itemCollection; }
            set { itemCollection = value; }
        }

        public FileItemViewModelCollection()
        {
            string filefolder = AppDataFolder;

            if (!Directory.Exists(filefolder))
            {
                Directory.CreateDirectory(filefolder);
            }

            FileName = filefolder + "\\" + FileName;

            if (File.Exists(FileName))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, DTDs or external entities referenced by the file are not
                // fetched while loading.
                xmlDoc.XmlResolver = null;

                xmlDoc.Load(FileName);

                XmlNodeList nodeList = xmlDoc.SelectNodes("Books/Book");

                foreach (XmlNode node in nodeList)
                {
                    // Each Book needs all six child elements; a missing one makes the indexer
                    // return null and the constructor throw, and Time and Page are parsed with the
                    // current culture.
                    var itemModel = new FileItemModel()
                    {
                        Name = node["Name"].InnerText,
                        FullName = node["FullName"].InnerText,
                        Time = Convert.ToDateTime(node["Time"].InnerText),
                        Page = Convert.ToInt32(node["Page"].InnerText),
                        LastPageBmpPath = node["LastPageBmpPath"].InnerText,
                        TitlePageBmpPath = node["TitlePageBmpPath"].InnerText
                    };

                    // A Book without a BookMarks element yields an empty node list, so it still
                    // gets an empty bookmark list.
                    var bookNodeList = node.SelectNodes("BookMarks/BookMark");

                    var bookMarks = new List<BookMark>();
                    foreach (XmlNode bookNode in bookNodeList)
                    {
                        var mark = new BookMark()
                        {
                            Name = bookNode["Name"].InnerText,
                            Page = Convert.ToInt32(bookNode["Page"].InnerText),
                            PageBmpPath = bookNode["PageBmpPath"].InnerText,
                            Note = bookNode["Note"].InnerText
                        };

                        bookMarks.Add(mark);
                    }

                    itemModel.BookMarks = bookMarks;

                    itemCollection.Add(new FileItemViewModel(itemModel));
                }
            }
        }

        public void Serialize()
        {
            StringBuilder outerxml = new StringBuilder();

            outerxml.AppendFormat("<?xml version=\"1.0\" ?>\n");
            outerxml.AppendFormat("<Books>\n");  //头部信息

            int count = 0;
            // Items are ordered descending by Time with a FileItemModel instance as the comparer,
            // then cut off at Capacity. Each item's ToString text is written as-is, so it must be
            // a Book element of the shape the constructor reads back.
            foreach (var item in ItemCollection.OrderByDescending(p => p.Time, new FileItemModel()))
            {
                outerxml.AppendFormat("{0}\n", item.ToString());

                count++;
                if (count == FileItemViewModelCollection.Capacity)
                {
                    break;
                }
            }

            outerxml.AppendFormat("</Books>");//底部信息

            // FileMode.Create replaces any existing file, so the written list becomes the whole
            // saved state.
            using (var fs = new FileStream(FileName, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    //开始写入
                    sw.Write(outerxml.ToString());
                    //清空缓冲区
                    sw.Close();
                    //关闭文件
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// For an unknown path it creates the image folder, saves a half-size title thumbnail and
        /// appends a new entry; page and lastPageBmp are not used on that first call. For a known
        /// path it refreshes the last-page image, the page and the time.
        /// </summary>
        public void Add(string fileName, int page, System.Drawing.Bitmap titlePageBmp, System.Drawing.Bitmap lastPageBmp)
        {
            var fileItem = FindItem(fileName);

            if (fileItem == null) //查找失败,添加新的记录
            {
                var name = System.IO.Path.GetFileName(fileName);
                var folder = System.IO.Path.Combine(AppDataFolder, name);
                CreateFolder(folder);

                var titlePath = System.IO.Path.Combine(folder, TitlePage);
                if (titlePageBmp != null)
                {
                    // The thumbnail keeps the aspect ratio: an 800x1000 page requests 400x500, and
                    // since width is not larger than height the result is 400 wide and
                    // 400*1000/800 = 500 high.
                    using (var bmp = ImageHelper.GetThumbnailImage(titlePageBmp, new System.Drawing.Size((int)(titlePageBmp.Width * 0.5), (int)(titlePageBmp.Height * 0.5))))
                        bmp.Save(titlePath);
                }

                //添加到列表中
                ItemCollection.Add(new FileItemViewModel()
                {
                    Name = name,
                    FullName = fileName,
                    Time = DateTime.Now,
                    TitlePageBmpPath = titlePath,
                });
            }
            else //查找成功
            {
                if (lastPageBmp != null)
                {
                    var name = System.IO.Path.GetFileName(fileName);
                    var folder = System.IO.Path.Combine(AppDataFolder, name);

                    var lastPath = System.IO.Path.Combine(folder, LastPage);
                    // The image is rewritten only when it is missing or the page changed; a failed
                    // save is ignored, yet the path and page below are still recorded.
                    if (!File.Exists(lastPath) || page != fileItem.Page)
                    {
                        try
                        {
                            lastPageBmp.Save(lastPath);
                        }
                        catch
                        {
                        }
                    }
                    fileItem.LastPageBmpPath = lastPath;
                    fileItem.Page = page;
                }

                // Time is refreshed on every call for a known file, and it is the key Serialize
                // sorts by when choosing which entries to keep.
                fileItem.Time = DateTime.Now;
            }
        }

        /// <summary>
        /// Does nothing when the path is not in the list. Bookmark images are named by page number,
        /// so two bookmarks on one page share one file; an existing file is not overwritten, and a
        /// failed save is ignored while the bookmark is still added.
        /// </summary>
        public void AddBookMark(string fileName, string bookMarkName, int page, System.Drawing.Bitmap pageBmp, string note)
        {
            var fileItem = FindItem(fileName);

            if (fileItem != null)
            {
                var name = System.IO.Path.GetFileName(fileName);
                var folder = System.IO.Path.Combine(AppDataFolder, name);
                CreateFolder(folder);

                var picpath = System.IO.Path.Combine(folder, string.Format("{0}.png", page));
                if (!File.Exists(picpath))
                {
                    try
                    {
                        pageBmp.Save(picpath);
                    }
                    catch
                    {
                    }
                }

                fileItem.BookMarks.Add(new BookMark()
                {
                    Name = bookMarkName,
                    Page = page,
                    PageBmpPath = picpath,
                    Note = note
                });
            }
        }

        /// <summary>
        /// Returns the item's own list, so changes to it change the stored bookmarks; null means
        /// the path is unknown.
        /// </summary>
        public List<BookMark> GetBookMarks(string fileName)
        {
            var fileItem = FindItem(fileName);

            if (fileItem != null)
                return fileItem.BookMarks;

            return null;
        }

        void CreateFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        /// <summary>
        /// FullName is compared with ordinal string equality, so paths differing only in case or
        /// separators count as different books; the first match wins.
        /// </summary>
        public FileItemViewModel FindItem(string fileName)
        {
            var fileList = from x in this.ItemCollection
                           where x.FullName == fileName
                           select x;

            var fileItem = fileList.FirstOrDefault<FileItemViewModel>();

            return fileItem;
        }
    }
}
