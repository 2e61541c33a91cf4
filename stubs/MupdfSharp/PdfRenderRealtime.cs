// Stand-in for the MupdfSharp library (a wrapper of the MuPDF renderer), which no registry serves.
// It keeps only the members that WpfPdfReader calls and renders through Docnet.Core (PDFium).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;

namespace MupdfSharp
{
    /// <summary>
    /// 实时渲染PDF页面
    /// </summary>
    public class PdfRenderRealtime
    {
        private byte[] document;
        private IDocReader pointReader;
        private IDocReader renderReader;
        private float renderScale;

        public int PageCount { get; private set; }

        public int CurrentPage { get; private set; }

        /// <summary>
        /// 1 is the page's own size in points.
        /// </summary>
        public float CurrentScale { get; private set; }

        public Bitmap CurrentPageBitmap { get; private set; }

        public bool OpenFile(string fileName, SizeF pageSize)
        {
            try
            {
                document = System.IO.File.ReadAllBytes(fileName);
                pointReader = DocLib.Instance.GetDocReader(document, new PageDimensions(1.0));
                PageCount = pointReader.GetPageCount();
                if (PageCount == 0)
                    return false;
                SetPageSize(pageSize);
                SetCurrentPage(0);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The largest scale at which the whole current page fits pageSize.
        /// </summary>
        public void SetPageSize(SizeF pageSize)
        {
            using (IPageReader page = pointReader.GetPageReader(CurrentPage))
            {
                float scale = Math.Min(pageSize.Width / page.GetPageWidth(), pageSize.Height / page.GetPageHeight());
                CurrentScale = scale > 0 ? scale : 1;
            }
        }

        public void SetCurrentPage(int index)
        {
            CurrentPage = Math.Max(0, Math.Min(index, PageCount - 1));
            if (renderReader == null || renderScale != CurrentScale)
            {
                if (renderReader != null)
                    renderReader.Dispose();
                renderReader = DocLib.Instance.GetDocReader(document, new PageDimensions((double)CurrentScale));
                renderScale = CurrentScale;
            }
            CurrentPageBitmap = Render(renderReader, CurrentPage);
        }

        /// <summary>
        /// PDFium gives B-G-R-A bytes with a transparent background; they are drawn onto white.
        /// </summary>
        private static Bitmap Render(IDocReader reader, int index)
        {
            using (IPageReader page = reader.GetPageReader(index))
            {
                int width = page.GetPageWidth();
                int height = page.GetPageHeight();
                byte[] bytes = page.GetImage(RenderFlags.RenderAnnotations);
                using (var argb = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    BitmapData data = argb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, argb.PixelFormat);
                    Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
                    argb.UnlockBits(data);

                    var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(Color.White);
                        g.DrawImageUnscaled(argb, 0, 0);
                    }
                    return bitmap;
                }
            }
        }

        public void GotoFirstPage()
        {
            SetCurrentPage(0);
        }

        public void GotoLastPage()
        {
            SetCurrentPage(PageCount - 1);
        }

        public void GotoNextPage()
        {
            SetCurrentPage(CurrentPage + 1);
        }

        public void GotoPreviousPage()
        {
            SetCurrentPage(CurrentPage - 1);
        }

        public void ScalePage(float scale)
        {
            CurrentScale = scale;
            SetCurrentPage(CurrentPage);
        }

        public void Close()
        {
            if (renderReader != null)
                renderReader.Dispose();
            if (pointReader != null)
                pointReader.Dispose();
            renderReader = null;
            pointReader = null;
            document = null;
        }
    }
}
