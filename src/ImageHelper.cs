/*
 * Static GDI+ image utilities: converting images to and from byte arrays, stacking two images
 * vertically either by Graphics drawing or by copying locked pixel rows, scaling into thumbnails,
 * and turning a bitmap into a saved icon. The two merge methods share the static totaltime and
 * count fields, so the average written to debug output covers calls to both. The thumbnail methods
 * funnel into GetImage, which does the scaled draw. The MemoryStreams the merge methods return are
 * left positioned at their end after the PNG is written, so a reader must rewind them first.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace WpfPdfReader
{
    public class ImageHelper
    {
        /// <summary>
        /// image 转字节数组
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static byte[] ImageToBytes(Image image)
        {
            if (image == null)
                return null;

            // The image is copied into a new Bitmap and saved in the source's RawFormat; if that
            // save throws, PNG is used instead.
            using (var ms = new MemoryStream())
            {
                using (Bitmap bitMap = new Bitmap(image))
                {
                    try
                    {
                        bitMap.Save(ms, image.RawFormat);
                    }
                    catch
                    {
                        bitMap.Save(ms, ImageFormat.Png);
                    }

                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// 字节数组转image
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static Image ReadImage(byte[] bytes)
        {
            if (bytes == null)
                return null;

            // The stream is not disposed because GDI+ reads from it for the lifetime of the
            // returned Image.
            var ms = new MemoryStream(bytes);
            var img = Image.FromStream(ms);
            return img;
        }

        /// <summary>
        /// Running totals behind the average time printed by both merge methods.
        /// </summary>
        private static long totaltime;
        private static int count;
        /// <summary>
        /// 图片垂直合并
        /// </summary>
        /// <param name="srcImage1"></param>
        /// <param name="srcImage2"></param>
        /// <returns></returns>
        public static MemoryStream CombineImageVertical(Image srcImage1, Image srcImage2)
        {
            // 计算耗时
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            count++;


            int width1;
            int height1;
            int height2;
            width1 = srcImage1.Width;
            height1 = srcImage1.Height;
            height2 = srcImage2.Height;

            // A 5-pixel gap separates the images and the width comes from the first image only:
            // 100x50 over 80x30 gives a 100x85 canvas with the second image drawn from y = 55.
            int newHeight = height1 + height2 + 5;
            int newWidth = width1;
            Image bmp = new Bitmap(newWidth, newHeight);



            Graphics g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.InterpolationMode = InterpolationMode.High;

            var rect1 = new Rectangle(0, 0, width1, height1);
            var rectSrc1 = new Rectangle(0, 0, width1, height1);

            g.DrawImage(srcImage1, rect1, rectSrc1, GraphicsUnit.Pixel);

            var rect2 = new Rectangle(0, height1 + 5, width1, height2);
            // The source rectangle uses the first image's width, so a wider second image is
            // clipped to it.
            var rectSrc2 = new Rectangle(0, 0, width1, height2);

            g.DrawImage(srcImage2, rect2, rectSrc2, GraphicsUnit.Pixel);

            MemoryStream ms = new MemoryStream();
            // The bitmap and Graphics are disposed only after saving; the stream itself is
            // returned open.
            bmp.Save(ms, ImageFormat.Png);
            bmp.Dispose();
            g.Dispose();

            sw.Stop();

            System.Diagnostics.Debug.WriteLine(sw.ElapsedMilliseconds);

            totaltime += sw.ElapsedMilliseconds;

            System.Diagnostics.Debug.WriteLine(string.Format("average time:{0}", totaltime / (double)count));

            return ms;
        }

        /// <summary>
        /// 图片垂直合并(使用底层API优化算法)
        /// </summary>
        /// <param name="srcImage1"></param>
        /// <param name="srcImage2"></param>
        /// <returns></returns>
        public unsafe static MemoryStream MergeImageVertical(Image srcImage1, Image srcImage2)
        {
            // 计算耗时
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            count++;


            // Canvas for the pixel copy: both heights plus a 7-row separator, the wider image's
            // width, and 3 bytes per pixel in 24bpp.
            int height = srcImage1.Height + srcImage2.Height + 7;
            int width = srcImage1.Width > srcImage2.Width ? srcImage1.Width : srcImage2.Width;

            // 创建目标位图
            Bitmap mergedImage = new Bitmap(width, height, PixelFormat.Format24bppRgb);

            var mergedData = mergedImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, mergedImage.PixelFormat);

            // Both inputs must be Bitmaps, since a failed cast leaves null and the LockBits calls
            // below then throw.
            Bitmap bmpSrc1 = srcImage1 as Bitmap;
            Bitmap bmpSrc2 = srcImage2 as Bitmap;

            var srcData1 = bmpSrc1.LockBits(new Rectangle(0, 0, srcImage1.Width, srcImage1.Height), ImageLockMode.ReadOnly, bmpSrc1.PixelFormat);
            var srcData2 = bmpSrc2.LockBits(new Rectangle(0, 0, srcImage2.Width, srcImage2.Height), ImageLockMode.ReadOnly, bmpSrc2.PixelFormat);

            // 获得1个像素的字节数
            int bitsPerPixel1 = ((int)bmpSrc1.PixelFormat >> 8) & 0xff;
            // PixelFormat values carry bits per pixel in their second byte: Format32bppArgb gives
            // 32, so 4 bytes per source pixel, and Format24bppRgb gives 3.
            int bytesPerPixel1 = bitsPerPixel1 / 8;
            int bytesPerPixel2 = (((int)bmpSrc2.PixelFormat >> 8) & 0xff) / 8;

            byte* scanMerged = (byte*)mergedData.Scan0;
            byte* scan0_1 = (byte*)srcData1.Scan0;

            // 复制图1
            var imageHeight1 = srcImage1.Height;
            var imageWidth1 = srcImage1.Width;
            // Source pixels are read in steps of their own byte count; their first three bytes are
            // B, G, R, the layout of the 24bpp target.
            for (int y = 0; y < imageHeight1; y++)
            {
                byte* scanMergedArray = scanMerged;
                byte* scan0_1Array = scan0_1;
                for (int x = 0; x < imageWidth1; x++)
                {
                    scanMergedArray[0] = scan0_1Array[0];           // B
                    scanMergedArray[1] = scan0_1Array[1];           // G
                    scanMergedArray[2] = scan0_1Array[2];           // R

                    scanMergedArray += 3;
                    scan0_1Array += bytesPerPixel1;
                }

                // Rows advance by Stride rather than width times bytes because each locked row is
                // padded to a multiple of 4 bytes; a 101-pixel 24bpp row uses 303 bytes but has a
                // stride of 304.
                scanMerged += mergedData.Stride;
                scan0_1 += srcData1.Stride;
            }

            bmpSrc1.UnlockBits(srcData1);

            // 画分割线
            for (int y = 0; y < 7; y++)
            {
                var scanMergedArray = scanMerged;

                // The separator spans the full canvas width in one fixed colour, after which
                // scanMerged points at the first row of the second image.
                for (int x = 0; x < width; x++)
                {
                    scanMergedArray[0] = 126;           // B
                    scanMergedArray[1] = 167;           // G
                    scanMergedArray[2] = 117;           // R

                    scanMergedArray += 3;
                }

                scanMerged += mergedData.Stride;
            }

            // 复制图2
            var imageHeight2 = srcImage2.Height;
            var imageWidth2 = srcImage2.Width;
            byte* scan0_2 = (byte*)srcData2.Scan0;
            for (int y = 0; y < imageHeight2; y++)
            {
                byte* scanMergedArray = scanMerged;
                byte* scan0_2Array = scan0_2;
                // Only the source's own width is copied, so columns to the right of a narrower
                // image are not written.
                for (int x = 0; x < imageWidth2; x++)
                {
                    scanMergedArray[0] = scan0_2Array[0];           // B
                    scanMergedArray[1] = scan0_2Array[1];           // G
                    scanMergedArray[2] = scan0_2Array[2];           // R

                    scanMergedArray += 3;
                    scan0_2Array += bytesPerPixel2;
                }

                scanMerged += mergedData.Stride;
                scan0_2 += srcData2.Stride;
            }

            scanMerged = null;
            scan0_1 = null;
            scan0_2 = null;

            // The first source was unlocked right after its copy; the second source and the canvas
            // are unlocked here, before the canvas is saved.
            bmpSrc2.UnlockBits(srcData2);
            mergedImage.UnlockBits(mergedData);

            srcData1 = null;
            srcData2 = null;
            mergedData = null;

            MemoryStream ms = new MemoryStream();
            mergedImage.Save(ms, ImageFormat.Png);
            mergedImage.Dispose();

            // The stopwatch is still running, so the logged time includes the PNG encoding.
            System.Diagnostics.Debug.WriteLine(sw.ElapsedMilliseconds);

            totaltime += sw.ElapsedMilliseconds;

            System.Diagnostics.Debug.WriteLine(string.Format("average time:{0}", totaltime / (double)count));

            return ms;
        }

        /// <summary>   
        /// 生成缩略图   
        /// </summary>   
        /// <param name="srcImage"></param>   
        /// <param name="newSize"></param>   
        public static Image GetThumbnailImage(Image srcImage, Size newSize)
        {
            // Null in, null out. Landscape images take newSize.Height as their height, others take
            // newSize.Width as their width, and the other side follows the aspect ratio, so it can
            // exceed newSize: 1000x500 with 200x200 becomes 400x200.
            if (srcImage != null)
            {
                int fromWidth = srcImage.Width;
                int fromHeight = srcImage.Height;

                int fromNewWidth = newSize.Height;//最终生成图片的宽度高度
                int fromNewHeight = newSize.Width;

                if (fromWidth > fromHeight)
                {
                    fromNewHeight = newSize.Height;
                    // Decimal division keeps the ratio exact before Convert.ToInt32 rounds, with
                    // ties going to the even integer.
                    fromNewWidth = Convert.ToInt32(fromNewHeight * ((decimal)fromWidth / fromHeight));
                }
                else
                {
                    fromNewWidth = newSize.Width;
                    fromNewHeight = Convert.ToInt32(fromNewWidth * ((decimal)fromHeight / fromWidth));
                }

                return GetImage(srcImage, new Size(fromNewWidth, fromNewHeight));
            }
            else
                return null;
        }

        /// <summary>
        /// With keepAspectRatio false the image is stretched to exactly newSize.
        /// </summary>
        public static Image GetThumbnailImage(Image srcImage, Size newSize, bool keepAspectRatio)
        {
            if (keepAspectRatio)
                return GetThumbnailImage(srcImage, newSize);
            else
            {
                return GetImage(srcImage, newSize);
            }
        }



        /// <summary>
        /// image 转Icon
        /// </summary>
        /// <param name="image"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Icon ImageToIcon(Image image, string fileName)
        {
            // The image must be a Bitmap for GetHicon. The icon built from that handle is cloned
            // so the unmanaged handle can be freed with DestroyIcon at once while the returned
            // Icon stays usable; the file at fileName is overwritten.
            Bitmap bitmap = image as Bitmap;
            IntPtr hicon = bitmap.GetHicon();
            Icon ico = (Icon)Icon.FromHandle(hicon).Clone();
            DestroyIcon(hicon);
            using (FileStream fso = new FileStream(fileName, FileMode.Create))
            {
                ico.Save(fso);
            }

            return ico;
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        /// <summary>   
        /// 按指定大小生成图片
        /// </summary>   
        /// <param name="srcImage"></param>   
        /// <param name="newSize"></param>   
        private static Image GetImage(Image srcImage, Size newSize)
        {
            // Draws a clone of the whole source, scaled to fill the newSize rectangle, onto a new
            // bitmap, and disposes the clone once drawn.
            int width = srcImage.Width;
            int height = srcImage.Height;//实际大小

            int fromNewHeight = newSize.Height;//最终生成图片的宽度高度
            int fromNewWidth = newSize.Width;

            //新建一个bmp图片
            Image bitmap = new Bitmap(fromNewWidth, fromNewHeight);
            //新建一个画板
            Graphics graphics = Graphics.FromImage(bitmap);
            //设置质量
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.High;
            //设置目标位置
            Rectangle destRect = new Rectangle(0, 0, fromNewWidth, fromNewHeight);
            Rectangle origRect = new Rectangle(0, 0, width, height);
            Image dimage = srcImage.Clone() as Image;

            graphics.DrawImage(dimage, destRect, origRect, GraphicsUnit.Pixel);
            dimage.Dispose();

            MemoryStream ms = new MemoryStream();
            Image drawn = bitmap;
            try
            {
                // The result is round-tripped through PNG so the returned Image is loaded from ms;
                // if that fails, the drawn bitmap itself is returned, and it is disposed only when
                // it was replaced.
                bitmap.Save(ms, ImageFormat.Png);
                bitmap = Image.FromStream(ms);
            }
            catch
            {

            }

            graphics.Dispose();
            if (bitmap != drawn)
                drawn.Dispose();

            return bitmap;
        }
    }
}
