using System;
using System.Collections.Generic;
using REFluidPDF2Lib;

namespace ObreZa
{
    /// <summary>
    /// The static fields (previous page, open text block, forced position) carry state from one
    /// Render to the next, so instances must be rendered one at a time in document order.
    /// </summary>
    class TextContent : CellContent
    {
        private String m_text;
        private tagFont m_font;
        private short m_fontSize;
        private tagFontStyle m_fontStyle;
        private int m_argbColor;

        private bool m_ignore;

        private static IPDFPage prevPage = null;
        private static Cell prevParent = null;
        private static bool forceNewPos = false;

        public static int useStandardFonts = 1;

        private static bool textStarted = false;
        private static short lastForceWidth = 0;
        
        public static float scale = 1;

        public TextContent(Cell parent)
        {

            m_parent = parent;
            // Starts ignored; Render draws nothing until doNotIgnore is called.
            m_ignore = true;


        }

        public void setText(String text)
        {
            m_text = text;
        }
        public tagFont getFont()
        {
            return m_font;
        }
        public void setFont(tagFont font)
        {
            m_font = font;
        }
        public tagFontStyle getStyle()
        {
            return m_fontStyle;
        }
        public void setStyle(tagFontStyle style)
        {
            m_fontStyle = style;
        }
        public short getSize()
        {
            return m_fontSize;
        }
        public void setSize(short size)
        {
            m_fontSize = size;
        }
        public int getColor()
        {
            return m_argbColor;
        }
        public void setColor(int color)
        {
            m_argbColor = color;
        }
        public string getText()
        {
            return m_text;
        }
        public void appendChar(char c)
        {
            m_text = m_text + c;
        }
        public void removeLastChar()
        {
            if (m_text.Length > 0)
            {
                m_text = m_text.Substring(0, m_text.Length - 1);
            }
        }
        public void doNotIgnore()
        {
            m_ignore = false;
        }

        public bool isIgnored()
        {
            return m_ignore;
        }

        /// <summary>
        /// lastWidth is the x position where the forced block starts. Zero lets the next Render use
        /// its own cursor x.
        /// </summary>
        public static void forceNewTextPos(short lastWidth)
        {
            lastForceWidth = lastWidth;
            forceNewTextPos();
        }

        public static void forceNewTextPos()
        {

            // Ends the open text block now; the next Render begins a fresh one at its own cursor
            // position.
            forceNewPos = true;
            textStarted = false;

            
            if(prevPage != null)
            {
                prevPage.EndText();
            }
            
        }

        public override void Render(PageManager pageMgr)
        {

            base.Render(pageMgr);


            //not all elements will add text (sometimes they're used solely for formatting)
            //for instance <table> and <tr> elements will simply modify the current x and y positions
            //in pageMgr
            //in the case of empty tables or ridiculous formatting, it's possible to have an 
            //empty cell TextContent Object


            if (m_ignore)
            {
                return;
            }

            SystemUtility util = new SystemUtility();



            int width = 0;

            if (forceNewPos)
            {
                if (lastForceWidth == 0)
                {
                    lastForceWidth = m_cursorX;
                }
                // The width left on the line is the parent's right edge minus the start x: a
                // parent 400 wide at x 50, with text starting at 300, leaves 150.
                width = m_parent.getWidth() + m_parent.getInitialCursorX() - lastForceWidth;
            }
            else
            {
                width = m_parent.getWidth() + m_parent.getInitialCursorX() - m_cursorX;//width of output
            }
            
            // Below 1.5 times the font size (18 for 12 point), the text moves to the next line
            // unless the remaining width equals the full parent width. A "\n" is added only when
            // the text does not already start with one after its spaces.
            if (width < m_fontSize * 1.5 && width != m_parent.getWidth())
            {
                //we're too close to the right edge, so move us to the next line
                if (m_text.Trim().Length > 0 && m_text.Trim(' ')[0] != '\n' || m_text.Trim(' ').Length == 0)
                {
                    m_text = "\n" + m_text;
                }
                width = m_parent.getWidth();
                m_cursorX = m_parent.getInitialCursorX();
                lastForceWidth = 0;
            }


            string line = m_text;

            // Wrapping and measuring work in scaled units. The width is multiplied by scale here,
            // and measured widths are divided by it below.
            util.WordWrap(ref line, m_fontSize, m_font, m_fontStyle, useStandardFonts, (int)(width*scale));
           

            IPDFPage page = pageMgr.getPage(m_cursorY);

            //if it is a new page (cursorY is passed the end of the previous page)
            //then close previous page and get a new page
            if(prevPage != page && !forceNewPos)
            {
                // PDF y grows upward, so the top-down position is flipped to a baseline: page
                // height 792, relative y 96 and 12 point text give 684.
                page.BeginText(m_cursorX, page.PageHeight - (pageMgr.getRelativeY(page, m_cursorY)+m_fontSize), 0, (int)(width*scale));
            }

            

            int strPos = line.IndexOf('\n');
            // A '\n' in the wrapped line where m_text has none was inserted by the wrap. Comparing
            // the same index holds only if the wrap leaves earlier characters in place.
            if (strPos != -1 && m_text[strPos] != '\n')
            {
                //it's not a line break, it's a forced new line break so it loses its last word                
                //check if only one word in m_text...being banished alone can't do it
                int firstSpace = line.IndexOf(' ');
                // A fragment whose first word does not fit, or a single word not at the left edge,
                // moves whole to the next line at full width. A lone word already at the left edge
                // stays.
                if (firstSpace > strPos || (firstSpace ==-1 && m_cursorX != m_parent.getInitialCursorX()))
                {
                    //move string down to next line
                    line = "\n" + line;
                    strPos = 0;
                    width = m_parent.getWidth();
                    m_cursorX = m_parent.getInitialCursorX();
                    lastForceWidth = 0;
                    
                }
                

            }

            

            // A forced block begins once per force. The previous block is ended only when an
            // earlier Render has already run.
            if (forceNewPos && !textStarted)
            {
                if (prevParent != null)
                { 
                    prevPage.EndText(); 
                }
                prevPage = page;
                page = pageMgr.getPage(m_cursorY);
                page.BeginText(m_cursorX, page.PageHeight - (pageMgr.getRelativeY(page, m_cursorY)+m_fontSize), 0, (int)(width*scale));
                textStarted = true;
            }

            if (strPos == -1)
            {
                page.AddText(line, m_font, m_fontSize, m_fontStyle, m_argbColor);
            }
            else
            {
                page.AddText(line.Substring(0, strPos + 1), m_font, m_fontSize, m_fontStyle, m_argbColor);
                // The line advance is 1.2 times the font size, truncated: 12 point gives 14.
                m_cursorY += (short)(1.2 * m_fontSize);                
                m_cursorX = m_parent.getInitialCursorX();

                if(forceNewPos)
                {
                    m_cursorX = m_parent.getInitialCursorX();
                    page.EndText();
                    prevPage = page;
                    page = pageMgr.getPage(m_cursorY);
                    page.BeginText(m_cursorX, page.PageHeight - (pageMgr.getRelativeY(page, m_cursorY)+m_fontSize), 0, (int)(m_parent.getWidth()*scale));
                    forceNewPos = false;
                    lastForceWidth = 0;
                    

                }

                // The rest is taken from m_text, not from the wrapped line, and rewrapped at the
                // full parent width.
                line = m_text.Substring(strPos);
                if (line.Length > 0 && line[0] == '\n') //remove one \n to avoid breaking 2x
                {
                    line = line.Remove(0, 1);
                }

                if (line.Length > 0)
                {
                    width = m_parent.getWidth();
                    util.WordWrap(ref line, m_fontSize, m_font, m_fontStyle, useStandardFonts, (int)(width*scale));
                    int lastPos = 0;
                    strPos = line.IndexOf('\n');


                    while (strPos != -1)
                    {
                        m_cursorX = m_parent.getInitialCursorX();
                        prevPage = page;
                        page = pageMgr.getPage(m_cursorY);
                        //If line break happens when new page is created, don't forget to close the previous page and
                        //begin a new text on the new page
                        if (prevPage != page)
                        {
                            prevPage.EndText();
                            page.BeginText(m_cursorX, page.PageHeight - (pageMgr.getRelativeY(page, m_cursorY)+m_fontSize), 0, (int)(width*scale));
                        }
                        page.AddText(line.Substring(lastPos, strPos - lastPos + 1), m_font, m_fontSize, m_fontStyle, m_argbColor);
                        m_cursorY += (short)(1.2 * m_fontSize);
                        lastPos = strPos + 1;
                        strPos = line.IndexOf('\n', strPos + 1);

                    }
                    prevPage = page;
                    page = pageMgr.getPage(m_cursorY); 
                    //If line break happens when new page is created, don't forget to close the previous page and
                    //begin a new text on the new page    
                    if (prevPage != page)
                    {
                        prevPage.EndText();
                        m_cursorX = m_parent.getInitialCursorX();
                        page.BeginText(m_cursorX, page.PageHeight - (pageMgr.getRelativeY(page, m_cursorY)+m_fontSize), 0, (int)(width*scale));
                    }
                    page.AddText(line.Substring(lastPos), m_font, m_fontSize, m_fontStyle, m_argbColor);
                }
            }

            // The cursor x after this text is the measured width of whatever follows the last '\n'
            // in line.
            width = 0;
            if (line.Length > 0)
            {
                //set new x pos
                int pos = line.IndexOf('\n');
                int lastPos = 0;

                while(pos != -1)
                {
                    m_cursorX = m_parent.getInitialCursorX();
                    lastPos = pos;
                    pos = line.IndexOf('\n', pos + 1);
                }

                line = line.Substring(lastPos);
                //the width measurement will not accept empty strings
                //so must convert spaces to chars and add a final char, since
                //the width of a string ending in spaces is not taken

                if (line.Trim().Length == 0)
                {
                    line = line.Replace(' ', 'o');
                }
                if (line[line.Length - 1] == ' ')
                {
                    line += 'o';
                }

                width = util.get_MaxWidth(line, m_font, m_fontStyle, m_fontSize, useStandardFonts);             
                width = (int)(width/scale);
                if (line != "\n")//if only break, then max width is 0, just go to next line
                {
                    m_cursorX += (short)width;
                }
                // During a forced block, its start x advances by the measured width, so the next
                // fragment continues after this one.
                if (lastForceWidth != 0)
                {
                    lastForceWidth += (short)width;
                }


            }
            else
            {
                m_cursorX = m_parent.getInitialCursorX();
            }


            // Kept for the next Render, where prevPage decides whether a new text block must
            // begin.
            prevParent = m_parent;
            prevPage = page;
        }

    }
}
