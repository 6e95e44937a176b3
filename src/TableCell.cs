/*
 * Represents one cell of a table row. On construction it finds its nearest Table ancestor, takes
 * the next column id and reports its width, which the table keeps as a per-column maximum. Render
 * draws an optional background image across the cell's width, renders the contents through the
 * base Cell and stretches the cell to an explicit height when that is taller. The width queries
 * let Table choose widths for cells that set none.
 */
using System;
using System.Collections.Generic;

using REFluidPDF2Lib;

namespace ObreZa
{
    internal class TableCell : Cell
    {
        private short m_cellId;
        private string m_background;

        public TableCell(Cell parent, AttributeList tag, HTMLStateManager stateManager)
            : base(Cell.CellType.TableCell, parent, tag, stateManager)
        {
            m_background = "";

            Cell curParent = m_parent;

            // The walk has no other way to stop, so a TableCell must have a Table among its
            // ancestors. Cells of a nested table register with the inner table.
            while (curParent.GetType() != typeof(Table))
            {
                curParent = curParent.getParent();
            }

            m_cellId = ((Table)curParent).getCellId();
            ((Table)curParent).setCellWidth(m_cellId, m_width);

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

        public short getCellId()
        {
            return m_cellId;
        }

        public override void Render(PageManager pageMgr)
        {
            // The background is drawn getWidth() wide, so a cell with no width yet gets none.
            if (m_background.Length > 0 && getWidth() > 0)
            {
                string fn = "";
                string jpeg = "";

                // If getFile throws, Render returns at once, so the cell's contents are not
                // rendered either.
                try
                {
                    fn = ImageContent.getFile(m_background);

                    // The image is converted into a temporary JPEG file, so the file it is read
                    // from stays as it is.
                    try
                    {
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
                    return;
                }

                ISystemUtility util = new SystemUtilityClass();

                if (m_height == -1)
                {
                    m_height = (short)util.get_ImageHeight(fn);
                }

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

            base.Render(pageMgr);

            if (m_height != -1)
            {
                // Example: starting at y 100, with the content ending at 130 and a height of 60,
                // the cell ends at 160.
                if (m_height > (m_cursorY - m_initialCursorY))
                {
                    m_cursorYMax = m_initialCursorY + m_height;
                    m_cursorY = m_cursorYMax;
                }
            }

            // With no taller explicit height, the bottom is where the content ended.
            m_cursorYMax = m_cursorY;
            m_cursorX = -1;

            TextContent.forceNewTextPos();
        }

        public short getContentCount()
        {
            return (short)m_contents.Count;
        }

        /// <summary>
        /// Only images count, and the result is 0 when the cell holds none.
        /// </summary>
        public short getMaxChildWidths()
        {
            short maxWidth = 0;

            for (int i = 0; i < m_contents.Count; ++i)
            {
                if (m_contents[i].GetType() == typeof(ImageContent))
                {
                    if (((ImageContent)m_contents[i]).getWidth() > maxWidth)
                    {
                        maxWidth = ((ImageContent)m_contents[i]).getWidth();
                    }
                }
            }

            return maxWidth;
        }

        /// <summary>
        /// Gives a fixed width only when every child has one: images, tables or plain cells with a
        /// set width, and ignored text, which adds nothing. Types are matched exactly, so any other
        /// child, a TableCell included, gives 0. The last sized child wins rather than a sum: an
        /// image of 120, ignored text and an image of 80 give 80.
        /// </summary>
        public short getChildWidths()
        {
            short width = 0;

            for (int i = 0; i < m_contents.Count; ++i)
            {
                if (m_contents[i].GetType() == typeof(ImageContent))
                {
                    width = ((ImageContent)m_contents[i]).getWidth();
                }
                else if (m_contents[i].GetType() == typeof(Table))
                {
                    if (((Table)m_contents[i]).isWidthSpecified())
                    {
                        width = ((Table)m_contents[i]).getWidth();
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (m_contents[i].GetType() == typeof(Cell))
                {
                    if (((Cell)m_contents[i]).isWidthSpecified())
                    {
                        width = ((Cell)m_contents[i]).getWidth();
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (m_contents[i].GetType() == typeof(TextContent))
                {
                    if (! ((TextContent)m_contents[i]).isIgnored() )
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }

            return width;
        }
    }
}
