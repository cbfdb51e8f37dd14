// Replaces Spire.Pdf.PdfDocument and its page collection (Spire.PDF): loads a PDF file and renders its
// pages to System.Drawing images at 96 dpi on a white ground, through Docnet.Core (PDFium).
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;

namespace Spire.Pdf
{
    public class PdfPageCollection
    {
        internal PdfPageCollection(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    public class PdfDocument
    {
        // PDF sizes are in points (1/72 inch); pages are rendered at 96 dpi.
        private static readonly PageDimensions dimensions = new PageDimensions(96d / 72d);
        private byte[] data;

        public PdfPageCollection Pages { get; private set; }

        public void LoadFromFile(string fileName)
        {
            data = File.ReadAllBytes(fileName);
            using (IDocReader reader = DocLib.Instance.GetDocReader(data, dimensions))
            {
                Pages = new PdfPageCollection(reader.GetPageCount());
            }
        }

        /// <summary>Renders the page at pageIndex (from 0).</summary>
        public Image SaveAsImage(int pageIndex)
        {
            using (IDocReader reader = DocLib.Instance.GetDocReader(data, dimensions))
            using (IPageReader page = reader.GetPageReader(pageIndex))
            {
                int width = page.GetPageWidth(), height = page.GetPageHeight();
                byte[] bgra = page.GetImage();
                using (Bitmap raw = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    BitmapData bits = raw.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(bgra, y * width * 4, bits.Scan0 + y * bits.Stride, width * 4);
                    }
                    raw.UnlockBits(bits);

                    // PDFium leaves unpainted areas transparent; the page is laid on white.
                    Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(result))
                    {
                        g.Clear(Color.White);
                        g.DrawImage(raw, 0, 0, width, height);
                    }
                    return result;
                }
            }
        }
    }
}
