// This file stands in for the REFluidPDF2Lib COM library, which can no longer be had. It hands the
// PDF work to PDFsharp. Here are the document and its pages. Positions given to a page are in
// points with y counted up from the page bottom, as in PDF.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace REFluidPDF2Lib
{
    public interface IPDFPage
    {
        int PageWidth { get; set; }
        int PageHeight { get; set; }
        void BeginText(int x, int y, int angle, int width);
        void AddText(string text, tagFont font, int size, tagFontStyle style, int color);
        void EndText();
        void AddImage(string file, int x, int y, int width, int height, int angle, int dpi);
    }

    public class PDF
    {
        private PdfDocument m_document;
        private List<PDFPage> m_pages;

        public PDF()
        {
            m_document = new PdfDocument();
            m_pages = new List<PDFPage>();
        }

        public IPDFPage AddPage()
        {
            PDFPage page = new PDFPage(m_document.AddPage());
            m_pages.Add(page);
            return page;
        }

        /// <summary>
        /// Writes the document to fileName. A user password that is not empty encrypts the
        /// document, so a reader asks for it before showing the pages.
        /// </summary>
        public void Save(string fileName, string userPassword)
        {
            foreach (PDFPage page in m_pages)
            {
                page.Close();
            }

            // PDFsharp refuses to save a document without pages.
            if (m_document.PageCount == 0)
            {
                m_document.AddPage();
            }

            if (!string.IsNullOrEmpty(userPassword))
            {
                m_document.SecuritySettings.UserPassword = userPassword;
                m_document.SecuritySettings.OwnerPassword = userPassword;
            }

            m_document.Save(fileName);
        }
    }

    /// <summary>
    /// A page and its text cursor. The drawing surface is made on first use, once the renderer has
    /// set the page size.
    /// </summary>
    internal class PDFPage : IPDFPage
    {
        private PdfPage m_page;
        private XGraphics m_graphics;

        // The text block's left edge, and where the next run starts: x and the baseline's y, both
        // from the page's lower-left corner.
        private double m_blockX;
        private double m_x;
        private double m_baseline;

        public PDFPage(PdfPage page)
        {
            m_page = page;
        }

        public int PageWidth
        {
            get { return (int)Math.Round(m_page.Width.Point); }
            set { m_page.Width = XUnit.FromPoint(value); }
        }

        public int PageHeight
        {
            get { return (int)Math.Round(m_page.Height.Point); }
            set { m_page.Height = XUnit.FromPoint(value); }
        }

        /// <summary>
        /// Starts a text block whose first baseline is at (x, y). The renderer wraps the text itself,
        /// so width is not used, and only upright text is drawn, so angle is not used either.
        /// </summary>
        public void BeginText(int x, int y, int angle, int width)
        {
            m_blockX = x;
            m_x = x;
            m_baseline = y;
        }

        /// <summary>
        /// Draws the text where the previous run ended. Each \n goes back to the block's left edge
        /// and moves the baseline down 1.2 times the size, in whole points as the renderer moves its
        /// own cursor. A run after EndText goes on from the last position, so it stays visible.
        /// </summary>
        public void AddText(string text, tagFont font, int size, tagFontStyle style, int color)
        {
            if (string.IsNullOrEmpty(text) || size <= 0)
            {
                return;
            }

            XFont xfont = FontManager.GetFont(font, style, size);
            XSolidBrush brush = new XSolidBrush(XColor.FromArgb((color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF));
            string[] lines = text.Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    m_x = m_blockX;
                    m_baseline -= (int)(1.2 * size);
                }

                string run = lines[i].Replace("\r", "");
                if (run.Length > 0)
                {
                    XGraphics gfx = Graphics();
                    gfx.DrawString(run, xfont, brush, m_x, m_page.Height.Point - m_baseline, XStringFormats.BaseLineLeft);
                    m_x += FontManager.Measure(run, xfont);
                }
            }
        }

        /// <summary>
        /// Closes the text block. Repeating it, or calling it on a page already closed, does nothing.
        /// </summary>
        public void EndText()
        {
        }

        /// <summary>
        /// Draws the image file with its lower-left corner at (x, y), scaled to width x height points.
        /// The file is read through System.Drawing and handed to PDFsharp as PNG, so any format
        /// System.Drawing reads works. Only upright images are drawn and the dpi is not needed, as
        /// the size is given in points.
        /// </summary>
        public void AddImage(string file, int x, int y, int width, int height, int angle, int dpi)
        {
            // The stream is left open, as PDFsharp may read it again when the document is saved.
            MemoryStream png = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(file))
            {
                bitmap.Save(png, ImageFormat.Png);
            }
            png.Position = 0;

            XImage image = XImage.FromStream(png);
            Graphics().DrawImage(image, x, m_page.Height.Point - y - height, width, height);
        }

        /// <summary>
        /// Finishes the drawing surface so its content is written to the page. A later drawing call
        /// makes a new surface that adds to the content already there.
        /// </summary>
        public void Close()
        {
            if (m_graphics != null)
            {
                m_graphics.Dispose();
                m_graphics = null;
            }
        }

        private XGraphics Graphics()
        {
            if (m_graphics == null)
            {
                m_graphics = XGraphics.FromPdfPage(m_page, XGraphicsPdfPageOptions.Append);
            }
            return m_graphics;
        }
    }
}
