using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using REFluidPDF2Lib;

namespace ObreZa
{
    /// <summary>
    /// Turns HTML documents into one PDF file. Each added document is parsed into a tree of cells,
    /// and the trees are then rendered one below the other through a PageManager.
    /// </summary>
    public class HTML2PDF : IHTML2PDF
    {
        /// <summary>
        /// When set, a bare width of 100 is read as 100%.
        /// </summary>
        public static bool ProcessPercents = false;

        private bool m_includeCodeSections;
        private bool m_englishUnits;
        private short m_pageWidth;
        private short m_pageHeight;
        private short m_topMargin;
        private short m_bottomMargin;
        private short m_leftMargin;
        private short m_rightMargin;
        private string m_encryptionPwd;
        private List<string> m_htmls;
        private List<string> m_urls;

        public HTML2PDF(bool includeCodeSections)
        {
            m_includeCodeSections = includeCodeSections;
            m_englishUnits = true;
            m_encryptionPwd = "";
            m_htmls = new List<string>();
            m_urls = new List<string>();
        }

        /// <summary>
        /// True when page size and margins are in points (1/72 inch), false for millimetres.
        /// </summary>
        public bool EnglishUnits
        {
            get { return m_englishUnits; }
            set { m_englishUnits = value; }
        }

        public void setPageSize(short width, short height)
        {
            m_pageWidth = width;
            m_pageHeight = height;
        }

        public void setMargins(short topMargin, short bottomMargin, short leftMargin, short rightMargin)
        {
            m_topMargin = topMargin;
            m_bottomMargin = bottomMargin;
            m_leftMargin = leftMargin;
            m_rightMargin = rightMargin;
        }

        /// <summary>
        /// An empty password saves the PDF unencrypted.
        /// </summary>
        public void setEncryptionPwd(string pwd)
        {
            m_encryptionPwd = pwd == null ? "" : pwd;
        }

        /// <summary>
        /// Without code sections, each code element is left out of the document, tags and content.
        /// </summary>
        public void addHTML(string html, string url)
        {
            if (!m_includeCodeSections)
            {
                html = Regex.Replace(html, @"<code\b[^>]*>.*?</code\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            m_htmls.Add(html);
            m_urls.Add(url);
        }

        private short toPoints(short value)
        {
            if (m_englishUnits)
                return value;
            return (short)Math.Round(value * 72 / 25.4);
        }

        /// <summary>
        /// Parses every document first, so the progress total is known, then renders them.
        /// Consumer and Key are the caller's licensing details.
        /// </summary>
        public void Save(string PDFFileName, string Consumer, string Key)
        {
            short pageWidth = toPoints(m_pageWidth);
            short leftMargin = toPoints(m_leftMargin);

            PDF pdf = new PDF();
            PageManager pageMgr = new PageManager(pdf);
            pageMgr.setPageWidth(pageWidth);
            pageMgr.setPageHeight(toPoints(m_pageHeight));
            pageMgr.setTopMargin(toPoints(m_topMargin));
            pageMgr.setBottomMargin(toPoints(m_bottomMargin));
            pageMgr.setLeftMargin(leftMargin);
            pageMgr.setRightMargin(toPoints(m_rightMargin));

            CellContent.CellContentCount = 0;
            CellContent.CellContentProcessedCount = 0;

            List<Cell> bodies = new List<Cell>();
            for (int i = 0; i < m_htmls.Count; i++)
            {
                ImageContent.setBaseLocation(m_urls[i]);
                HTMLStateManager stateMgr = new HTMLStateManager();
                Cell body = new Cell(Cell.CellType.Body, null, new AttributeList(), stateMgr);
                body.setWidth((short)(pageWidth - leftMargin - toPoints(m_rightMargin)));
                body.ProcessData(new ParseHTML(m_htmls[i]));
                bodies.Add(body);
            }

            int y = 0;
            for (int i = 0; i < bodies.Count; i++)
            {
                ImageContent.setBaseLocation(m_urls[i]);
                bodies[i].setCursorX(leftMargin);
                bodies[i].setCursorY(y);
                bodies[i].Render(pageMgr);
                y = bodies[i].getCursorY();
            }

            pageMgr.closePages();
            pdf.Save(PDFFileName, m_encryptionPwd);
        }
    }
}
