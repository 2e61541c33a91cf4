/*
 * Checks FileItemViewModelCollection against the temporary data folder that AppDataTest sets up.
 * Most tests save with Serialize and then read the list back through a new collection built with
 * no arguments. The tests cover saving the page, time and bookmarks, trimming to the twenty newest
 * items, halving the title image, and dropping bookmarks for files not in the list.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace WpfPdfReader.Tests
{
    public class FileItemViewModelCollectionTests : AppDataTest
    {
        [Fact]
        public void SerializedListIsReadBackWithPageTimeAndBookmarks()
        {
            var list = new FileItemViewModelCollection();
            // The ampersand checks that names are escaped in the XML and come back unchanged.
            string first = Path.Combine(Root, "a & b.pdf");
            string second = Path.Combine(Root, "c.pdf");
            using (var page = new Bitmap(40, 60))
            {
                list.Add(first, 0, page, null);
                list.Add(second, 0, page, null);
                list.AddBookMark(first, "第一章", 3, page, "note <1>");
                // Adding a file that is already listed updates that entry: the test then expects
                // two items, page 5 and a last-page image.
                list.Add(first, 5, null, page);
            }
            list.Serialize();
            // Kept from the first collection, to be compared with what a fresh collection reads
            // back from disk.
            FileItemViewModel saved = list.FindItem(first);

            var read = new FileItemViewModelCollection();
            FileItemViewModel item = read.FindItem(first);
            Assert.Equal(2, read.ItemCollection.Count);
            Assert.Equal("c.pdf", read.FindItem(second).Name);
            Assert.Equal("a & b.pdf", item.Name);
            Assert.Equal(5, item.Page);
            Assert.Equal(saved.LastPageBmpPath, item.LastPageBmpPath);
            Assert.True(File.Exists(item.LastPageBmpPath));
            // Time is saved to whole seconds, so the expected value drops the ticks below one
            // second: 10:15:30.7500000 is compared as 10:15:30.
            Assert.Equal(saved.Time.AddTicks(-(saved.Time.Ticks % TimeSpan.TicksPerSecond)), item.Time);
            BookMark mark = Assert.Single(read.GetBookMarks(first));
            Assert.Equal("第一章", mark.Name);
            Assert.Equal(3, mark.Page);
            Assert.Equal("note <1>", mark.Note);
            Assert.Equal(saved.BookMarks[0].PageBmpPath, mark.PageBmpPath);
            Assert.True(File.Exists(mark.PageBmpPath));
        }

        [Fact]
        public void SerializeKeepsTheTwentyNewest()
        {
            var list = new FileItemViewModelCollection();
            DateTime start = DateTime.Now;
            for (int i = 0; i < 21; i++)
            {
                string file = Path.Combine(Root, i + ".pdf");
                list.Add(file, 0, null, null);
                // The times are set one minute apart, so file 0 is the oldest and file 20 the
                // newest, whatever the speed of Add.
                list.FindItem(file).Time = start.AddMinutes(i);
            }
            list.Serialize();

            var read = new FileItemViewModelCollection();
            Assert.Equal(20, read.ItemCollection.Count);
            // Of the 21 items, only the oldest, 0.pdf, is left out.
            Assert.Null(read.FindItem(Path.Combine(Root, "0.pdf")));
            Assert.NotNull(read.FindItem(Path.Combine(Root, "20.pdf")));
        }

        [Fact]
        public void TitlePageIsSavedAtHalfSize()
        {
            var list = new FileItemViewModelCollection();
            string file = Path.Combine(Root, "big.pdf");
            // A 1200 by 1600 page is expected to be saved at 600 by 800, half of each side.
            using (var page = new Bitmap(1200, 1600))
                list.Add(file, 0, page, null);

            using (Image title = Image.FromFile(list.FindItem(file).TitlePageBmpPath))
                Assert.Equal(new Size(600, 800), title.Size);
        }

        [Fact]
        public void BookmarkOfAnUnknownFileIsNotKept()
        {
            var list = new FileItemViewModelCollection();
            string file = Path.Combine(Root, "unknown.pdf");
            using (var page = new Bitmap(10, 10))
                list.AddBookMark(file, "mark", 0, page, "note");

            Assert.Empty(list.ItemCollection);
            // For a file that is not in the list, GetBookMarks gives null rather than an empty
            // list.
            Assert.Null(list.GetBookMarks(file));
        }
    }
}
