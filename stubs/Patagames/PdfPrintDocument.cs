// Stand-in for the Patagames PDF SDK, which is not served: PdfDocument.Load reads a PDF through
// Docnet.Core (PDFium), and PdfPrintDocument is a PrintDocument that draws each page of it, rendered
// by Docnet.Core, on its own printed page.
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace Patagames.Pdf.Net
{
    public class PdfDocument : IDisposable
    {
        // Pages are rendered at three times their size in points, 216 dots an inch.
        private const double SCALE = 3;

        internal IDocReader Reader { get; private set; }

        public static PdfDocument Load(string path)
        {
            return new PdfDocument { Reader = DocLib.Instance.GetDocReader(path, new PageDimensions(SCALE)) };
        }

        public void Dispose()
        {
            Reader.Dispose();
        }
    }
}

namespace Patagames.Pdf.Net.Controls.WinForms
{
    public class PdfPrintDocument : PrintDocument
    {
        private PdfDocument document;
        private int pageIndex;

        public PdfPrintDocument(PdfDocument document)
        {
            this.document = document;
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            pageIndex = 0;
            base.OnBeginPrint(e);
        }

        /// <summary>
        /// Draws the page as large as the printed page allows, keeping its proportions.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            using (IPageReader page = document.Reader.GetPageReader(pageIndex))
            using (Bitmap bitmap = new Bitmap(page.GetPageWidth(), page.GetPageHeight(), PixelFormat.Format32bppArgb))
            {
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                byte[] pixels = page.GetImage();
                for (int row = 0; row < bitmap.Height; row++)
                {
                    Marshal.Copy(pixels, row * bitmap.Width * 4, data.Scan0 + row * data.Stride, bitmap.Width * 4);
                }
                bitmap.UnlockBits(data);

                Rectangle bounds = e.PageBounds;
                float scale = Math.Min((float)bounds.Width / bitmap.Width, (float)bounds.Height / bitmap.Height);
                e.Graphics.DrawImage(bitmap, bounds.X, bounds.Y, bitmap.Width * scale, bitmap.Height * scale);
            }
            pageIndex++;
            e.HasMorePages = pageIndex < document.Reader.GetPageCount();
            base.OnPrintPage(e);
        }
    }
}
