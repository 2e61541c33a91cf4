/*
 * Checks ImageHelper with solid-colour bitmaps, whose pixels can be tested at known points. The
 * tests cover the vertical merge of two pages with a band between them, a merge of pages in
 * different pixel formats, and the size of a thumbnail.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace WpfPdfReader.Tests
{
    public class ImageHelperTests
    {
        /// <summary>
        /// 24-bit RGB has no alpha channel, so each pixel reads back as exactly the colour it was
        /// cleared to.
        /// </summary>
        private static Bitmap Filled(int width, int height, Color color)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            return bitmap;
        }

        [Fact]
        public void MergeImageVerticalPutsASeparatorBetweenThePages()
        {
            using (Bitmap top = Filled(600, 100, Color.Red))
            using (Bitmap bottom = Filled(640, 200, Color.Blue))
            {
                MemoryStream stream = ImageHelper.MergeImageVertical(top, bottom);
                stream.Position = 0;
                using (var merged = new Bitmap(stream))
                {
                    // The width is that of the wider page, 640; the height is 100 for the top
                    // page, 7 for the band and 200 for the bottom page, 307 in all.
                    Assert.Equal(new Size(640, 307), merged.Size);
                    // The narrower top page starts at the left edge; (0,0) and (599,99) are its
                    // corners.
                    Assert.Equal(Color.Red.ToArgb(), merged.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), merged.GetPixel(599, 99).ToArgb());
                    // Column 639 lies past the 600-pixel top page, yet rows 100 to 106 there hold
                    // the band colour, so the band spans the full width.
                    for (int y = 100; y < 107; y++)
                        Assert.Equal(Color.FromArgb(117, 167, 126).ToArgb(), merged.GetPixel(639, y).ToArgb());
                    // The bottom page fills rows 107 to 306 and reaches column 639.
                    Assert.Equal(Color.Blue.ToArgb(), merged.GetPixel(0, 107).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), merged.GetPixel(639, 306).ToArgb());
                }
            }
        }

        [Fact]
        public void MergeImageVerticalReadsEachPageInItsOwnPixelFormat()
        {
            // The top page has the default 32-bit ARGB format while the bottom page is 24-bit RGB.
            using (var top = new Bitmap(50, 10))
            using (Bitmap bottom = Filled(50, 10, Color.Blue))
            {
                using (Graphics g = Graphics.FromImage(top))
                    g.Clear(Color.Red);
                MemoryStream stream = ImageHelper.MergeImageVertical(top, bottom);
                stream.Position = 0;
                using (var merged = new Bitmap(stream))
                {
                    Assert.Equal(Color.Red.ToArgb(), merged.GetPixel(1, 0).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), merged.GetPixel(49, 9).ToArgb());
                    // (49,26) is in the bottom page: the top page takes rows 0 to 9, the band rows
                    // 10 to 16, and blue rows 17 to 26.
                    Assert.Equal(Color.Blue.ToArgb(), merged.GetPixel(49, 26).ToArgb());
                }
            }
        }

        [Fact]
        public void GetThumbnailImageFitsOneSide()
        {
            // The expected size keeps the 4:3 ratio with the height set to 400: 400 × 800 / 600 =
            // 533.33, truncated to 533, which is wider than the 400 box.
            using (var source = new Bitmap(800, 600))
            using (Image thumbnail = ImageHelper.GetThumbnailImage(source, new Size(400, 400)))
                Assert.Equal(new Size(533, 400), thumbnail.Size);
        }
    }
}
