/*
 * Maps a vertical position that runs through the whole document onto PDF pages, creating pages on
 * demand and converting the position to one within its page. The margins and page size are plain
 * setters. They must be set before getPage is called, because the printable height of each page is
 * derived from them. Pages are kept in creation order, and that index links getPage to
 * getRelativeY.
 */
using System;
using REFluidPDF2Lib;

namespace ObreZa
{
    class PageManager
    {
        private PDF m_pdf;

        private short m_topMargin;
        private short m_leftMargin;
        private short m_rightMargin;
        private short m_bottomMargin;
        
        private short m_pageWidth;
        private short m_pageHeight;
        /// <summary>
        /// Pages created so far, indexed from 0 in document order; getRelativeY relies on this
        /// index.
        /// </summary>
        private System.Collections.ArrayList m_pageArray;

        public PageManager(PDF pdf)
        {
            m_pdf = pdf;
            m_pageArray = new System.Collections.ArrayList();
        }

        public void setTopMargin(short margin)
        {
            m_topMargin = margin;
        }

        public void setLeftMargin(short margin)
        {
            m_leftMargin = margin;
        }
        public short getLeftMargin()
        {
            return m_leftMargin;
        }
        public void setRightMargin(short margin)
        {
            m_rightMargin = margin;
        }
        public void setBottomMargin(short margin)
        {
            m_bottomMargin = margin;
        }
        public short getBottomMargin()
        {
            return m_bottomMargin;
        }
        public short getTopMargin()
        {
            return m_topMargin;
        }

        public void setPageWidth(short width)
        {
            m_pageWidth = width;
        }
        public void setPageHeight(short height)
        {
            m_pageHeight = height;
        }

        /// <summary>
        /// getPage determines and returns the page of the passed PDF that holds the given y position
        /// 
        /// Also is responsible for calling IPDF's AddPage() method the appropriate number
        /// of times to ensure that the desired page exists
        /// </summary>
        /// <param name="yPos"></param>
        /// <returns></returns>
        public IPDFPage getPage(int yPos)
        {
            // Each page holds its height minus both margins. With height 792 and margins of 36 the
            // step is 720, so yPos 1500 falls on page 2, the third page. A step of zero throws
            // DivideByZeroException.
            int pageNum = yPos/(m_pageHeight - m_topMargin - m_bottomMargin);
            
            IPDFPage returnMe = null;

            if (pageNum >= m_pageArray.Count)
            {
                //need to close previous pages first
                closePages();

                // Pages are added until index pageNum exists, so a jump past several pages also
                // creates the blank ones in between. The page returned is the last one added. Each
                // new page gets an empty text block that is opened and closed at once.
                while (pageNum >= m_pageArray.Count)
                {
                    returnMe = m_pdf.AddPage();
                    returnMe.PageHeight = m_pageHeight;
                    returnMe.PageWidth = m_pageWidth;
                    returnMe.BeginText(0, 0, 0, 0);
                    returnMe.AddText("", tagFont.fncCourier, 6, tagFontStyle.fsNormal, 0);
                    returnMe.EndText();
                    m_pageArray.Add(returnMe);
                }

            }

            else
            {
                returnMe = (IPDFPage)m_pageArray[pageNum];
            }

            return returnMe;
        }

        public short getRelativeY(IPDFPage page, int y)
        {
            int pageNum = m_pageArray.IndexOf(page);
            // Using the figures above, y 1500 on page 2 gives 1500 - 2*720 = 60, which the top
            // margin then shifts to 96, measured from the top of the page.
            short newPos = (short)(y - pageNum*(m_pageHeight - m_bottomMargin - m_topMargin));
            newPos += m_topMargin;
            
            return newPos;
        }

        public void closePages()
        {
            for (int i = 0; i < m_pageArray.Count; i++)
            {
                ((IPDFPage)m_pageArray[i]).EndText();

            }
        }
    }
}
