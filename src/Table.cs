/*
 * Lays out an HTML table as a Cell whose children, cells and text, are placed side by side and row
 * by row on PDF pages. While the tree is built, each TableCell takes a column id from its nearest
 * Table and reports its width, which the table keeps as a running maximum per column. Render draws
 * an optional background image, then renders each child, gives unsized cells a share of the width,
 * and moves down below the tallest cell when a row ends. A static flag marks the outermost table
 * being rendered.
 */
using System;
using System.Collections.Generic;

using REFluidPDF2Lib;

namespace ObreZa
{
    internal class Table : Cell
    {
        /// <summary>
        /// Shared by every Table: it is true while no table is rendering. The first table to render
        /// clears it and becomes top level, so tables nested inside see false. That table sets it
        /// back to true when it finishes or returns early.
        /// </summary>
        private static bool m_topLevelProcess = true;

        private List<short> m_cellWidths;
        private short m_currentCell;
        private string m_background;
        private bool m_topLevel;

        public Table(Cell parent, AttributeList tag, HTMLStateManager stateManager)
            : base(Cell.CellType.Table, parent, tag, stateManager)
        {
            m_background = "";
            
            m_cellWidths = new List<short>();

            for (int i = 0; i < tag.List.Count; ++i)
            {
                Attribute attr = (Attribute)tag.List[i];

                switch (attr.Name)
                {
                    case "background":
                        m_background = attr.Value;
                        break;
                }
            }
        }

        public List<short> getCellWidths()
        {
            return m_cellWidths;
        }

        public short getCellId()
        {
            // Hands out the current id and then counts on, so the cells of a row get 0, 1, 2 and
            // so on until newRow restarts the count.
            return m_currentCell++;
        }

        public void newRow()
        {
            m_currentCell = 0;
        }

        public void setCellWidth(short cellId, short width)
        {
            // Example: with stored widths [80, 40], setCellWidth(1, 60) replaces 40 with 60,
            // setCellWidth(0, 50) keeps 80, and setCellWidth(2, 30) appends 30. List.Insert
            // accepts an index no higher than Count, so a new id has to follow directly after the
            // stored ones.
            if (m_cellWidths.Count > cellId)
            {
                if (m_cellWidths[cellId] > width)
                {
                    return;
                }

                m_cellWidths.RemoveAt(cellId);
            }

            m_cellWidths.Insert(cellId, width);
        }

        protected override void processTag(AttributeList tag)
        {
            base.processTag(tag);

            switch (tag.Name)
            {
                case "tr":
                    // A newline is added only when the current line isn't already ended. The
                    // column count then restarts for the new row's cells.
                    if (Cell.lastValidChar != '\n')
                    {
                        addChar('\n');
                    }

                    newRow();
                    break;

                case "/tr":
                    addChar('\n');
                    break;
            }
        }

        public override void Render(PageManager pageMgr)
        {
            BaseRender(pageMgr);

            // The outermost table first moves down one line of 1.2 times the font size, for
            // example 12 units for a 10-point font.
            if (m_topLevelProcess)
            {
                m_cursorY += (int)(m_stateManager.getCurrentState().fontSize * 1.2);
                lastValidChar = '\n';
                m_topLevelProcess = false;
                m_topLevel = true;
            }
            else
            {
                m_topLevel = false;
            }

            m_cursorX = m_parent.getInitialCursorX();
            m_initialCursorX = m_cursorX;

            if (m_background.Length > 0)
            {
                Cell.lastValidChar = ' ';
                string fn = "";
                string jpeg = "";

                // If getFile throws, the whole table, contents included, is skipped. A top-level
                // table hands the static flag back first.
                try
                {
                    fn = ImageContent.getFile(m_background);

                    // The image is converted into a temporary JPEG file, so the file it is read
                    // from stays as it is.
                    try
                    {
                        // If reading or saving the image fails, fn keeps the original file and the
                        // image is added from that.
                        using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(fn))
                        {
                            jpeg = System.IO.Path.GetTempFileName();
                            bmp.Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                        fn = jpeg;
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                    if (m_topLevel)
                    {
                        m_topLevelProcess = true;
                    }
                    return;
                }

                ISystemUtility util = new SystemUtilityClass();

                if (m_height == -1)
                {
                    m_height = (short)util.get_ImageHeight(fn);
                }

                // The page is picked by the image's bottom edge. PDF y counts up from the page
                // bottom, so the lower edge is PageHeight - (yRel + height). A page 792 high with
                // yRel 100 and height 50 gives 642.
                IPDFPage pPage = pageMgr.getPage(m_cursorY + m_height);

                short yRel = pageMgr.getRelativeY(pPage, m_cursorY);

                pPage.AddImage(
                    fn,
                    m_cursorX,
                    pPage.PageHeight - (yRel + m_height),
                    getWidth(),
                    m_height,
                    0,
                    300);
                if (fn == jpeg)
                    System.IO.File.Delete(jpeg);
            }

            int localCursorY = m_cursorY;
            char[] chars = { ' ' };

            // Children sit in one flat list. Cells are laid left to right, and any text that is
            // not only spaces ends the row; this includes a newline, since only spaces are
            // trimmed.
            for (int i = 0; i < m_contents.Count; ++i)
            {
                m_contents[i].setCursorX(m_cursorX);
                m_contents[i].setCursorY(m_cursorY);

                if (m_contents[i].GetType() == typeof(TableCell))
                {
                    if (!((TableCell)m_contents[i]).isWidthSpecified())
                    {
                        short width = getDefaultCellWidth(i);
                        ((TableCell)m_contents[i]).setWidth(width);
                    }
                }

                m_contents[i].Render(pageMgr);

                if (m_contents[i].GetType() == typeof(TableCell))
                {
                    m_cursorX += ((TableCell)m_contents[i]).getWidth();
                }

                // The child's last y, plus one line if its text did not end with a newline, is its
                // bottom. m_cursorYMax keeps the lowest bottom so far.
                localCursorY = m_contents[i].getCursorY();

                if (Cell.lastValidChar != '\n')
                {
                    localCursorY += (int)(m_stateManager.getCurrentState().fontSize * 1.2);
                    Cell.lastValidChar = '\n';
                }

                if (m_cursorYMax < localCursorY)
                {
                    m_cursorYMax = localCursorY;
                }

                if (m_contents[i].GetType() == typeof(TextContent))
                {
                    if ( ((TextContent)m_contents[i]).getText().Trim(chars).Length > 0 )
                    {
                        // The next row starts at the left edge, below the tallest cell of the row
                        // just done.
                        m_cursorX = m_initialCursorX;
                        m_cursorY = m_cursorYMax;
                    }
                }
            }

            if (m_height != -1)
            {
                // An explicit height larger than the used height extends the table. With an
                // initial y of 100, the cursor at 160 and a height of 100, the bottom becomes 200.
                if (m_height > (m_cursorY - m_initialCursorY))
                {
                    m_cursorYMax = m_initialCursorY + m_height;
                }
            }

            m_cursorY = m_cursorYMax;
            m_cursorX = -1;

            TextContent.forceNewTextPos();

            if (m_topLevel)
            {
                m_topLevelProcess = true;
            }
        }

        public short getDefaultCellWidth(int idx)
        {
            // idx must point at a TableCell, because this cast comes before any type check. An
            // empty cell gets width 0.
            if (((TableCell)m_contents[idx]).getContentCount() == 0)
            {
                return 0;
            }

            if ( m_contents[idx].GetType() == typeof(TableCell) )
            {
                if (((TableCell)m_contents[idx]).isWidthSpecified())
                {
                    return ((TableCell)m_contents[idx]).getWidth();
                }
                else if (((TableCell)m_contents[idx]).getChildWidths() > 0)
                {
                    return ((TableCell)m_contents[idx]).getChildWidths();
                }
            }

            char[] chars = { ' ' };

            short specCount = 0;
            short noSpecCount = 0;

            // Scans the row that holds idx. Non-blank text before idx starts a new row and resets
            // both counts, and the first such text at or after idx ends the scan. Fixed widths are
            // summed, and unsized cells with content are counted.
            for (int i = 0; i < m_contents.Count; ++i)
            {
                if (m_contents[i].GetType() == typeof(TextContent))
                {
                    if (((TextContent)m_contents[i]).getText().Trim(chars).Length > 0)
                    {
                        if (i >= idx)
                        {
                            break;
                        }

                        noSpecCount = 0;
                        specCount = 0;
                    }
                }
                else if (m_contents[i].GetType() == typeof(TableCell))
                {
                    if (((TableCell)m_contents[i]).isWidthSpecified())
                    {
                        specCount += ((TableCell)m_contents[i]).getWidth();
                    }
                    else if (((TableCell)m_contents[i]).getChildWidths() > 0)
                    {
                        specCount += ((TableCell)m_contents[i]).getChildWidths();
                    }
                    else if (((TableCell)m_contents[i]).getContentCount() > 0)
                    {
                        noSpecCount ++;
                    }
                }
            }

            short width = 0;

            if (noSpecCount > 0)
            {
                // Unsized cells share 95% of what the fixed cells leave. A table 400 wide with one
                // cell fixed at 100 and two unsized gives (300 × 0.95) / 2 = 142.5, cut to 142. A
                // lone unsized cell with no fixed neighbours takes the parent's width.
                if (specCount > 0 || noSpecCount > 1)
                {
                    width = (short)(((getWidth() - specCount) * 0.95) / noSpecCount);
                }
                else
                {
                    width = m_parent.getWidth();
                }
            }
            else
            {
                width = m_parent.getWidth();
            }


            if (m_contents[idx].GetType() == typeof(TableCell))
            {
                // An image wider than the computed share wins, so the cell is never narrower than
                // its widest image.
                if (((TableCell)m_contents[idx]).getMaxChildWidths() > width)
                {
                    return ((TableCell)m_contents[idx]).getMaxChildWidths();
                }
            }

            return width;
        }
    }
}
