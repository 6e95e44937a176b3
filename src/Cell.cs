/*
 * Builds a tree of layout boxes from a stream of HTML tokens, then places their content for
 * rendering into pages. ProcessData pulls characters and tags from ParseHTML. It opens a child
 * Cell, Table or TableCell for each block tag and recurses into it, while text runs and images are
 * collected into m_contents and the HTMLStateManager tracks font state. Render runs afterwards: it
 * walks m_contents, gives each item a cursor position, renders it, and moves the X and Y cursors
 * on from the result. Right or center aligned cells are first rewritten by normalizeToDiv into one
 * generated Div per visual line, with a computed left offset. The static fields (lastValidChar,
 * lastTagName, lastFontSize, leftToProcessTag, maxWidth) are shared by every cell, so the order in
 * which cells parse and render affects each other's output.
 */
using System;
using System.Collections.Generic;
using REFluidPDF2Lib;

namespace ObreZa
{
    class Cell : CellContent
    {
        /// <summary>
        /// Widest horizontal extent seen so far, shared by all cells. It grows from image widths
        /// (plus this cell's left when a left was set) and, at the end of ProcessData, from the
        /// cell's own width plus left. The shown code never lowers it.
        /// </summary>
        public static short maxWidth = 0;
        /// <summary>
        /// Name of the last tag processed, or "special" after an entity or "dt" after a dt tag.
        /// addChar resets it to "" once a counted character is appended, and reads it to decide
        /// whether a trailing space is dropped.
        /// </summary>
        protected static string lastTagName = "";
        /// <summary>
        /// Set true when visible content or an image is added, and false after block closings,
        /// headings, breaks and rules.
        /// </summary>
        protected static bool newContentSinceLastTag = false;
        /// <summary>
        /// Last non-space character appended or rendered, shared across cells. Its initial '\n'
        /// means no break is inserted before the first content. Block tags test it so they don't
        /// stack a second line break.
        /// </summary>
        protected static char lastValidChar = '\n';
        /// <summary>
        /// Font size of the latest text run. It gives the line height for images placed below text
        /// (1.2 times) and the size of the break runs that normalizeToDiv creates. Render resets it
        /// to 0 at its start.
        /// </summary>
        protected static short lastFontSize = 0;
        /// <summary>
        /// A closing tag that a Paragraph child stopped on but does not own. The parent checks it
        /// after child.ProcessData returns, to see whether the tag also ends the parent.
        /// </summary>
        protected static AttributeList leftToProcessTag = null;
        /// <summary>
        /// While m_ignore is set (inside script, style or option), all tags and text are skipped
        /// until the tag "/" + m_ignoreTag arrives.
        /// </summary>
        private string m_ignoreTag;
        private bool m_ignore;
        private CellType m_type;
        /// <summary>
        /// m_top and m_left are offsets from the parent's initial cursor. They are only used when
        /// the matching *Specified flag is set.
        /// </summary>
        private short m_top;
        private short m_left;
        /// <summary>
        /// -1 means "inherit the parent's width". Any value below -1 means the parent's width
        /// reduced by that amount; see getWidth.
        /// </summary>
        protected short m_width;
        protected short m_height;
        /// <summary>
        /// Origin and progress of layout. setCursorX/setCursorY set the initial values, and
        /// m_cursorYMax is the lowest Y any item has reached so far.
        /// </summary>
        protected int m_initialCursorY;
        protected short m_initialCursorX;
        protected int m_cursorYMax;
        private bool m_leftSpecified;
        private bool m_topSpecified;
        private bool m_widthSpecified;
        private bool m_heightSpecified;
        /// <summary>
        /// Items in document order: TextContent runs, ImageContent, and child Cell, Table or
        /// TableCell boxes.
        /// </summary>
        protected List<CellContent> m_contents;
        /// <summary>
        /// The run that currently receives characters. A new one is created whenever formatting may
        /// change. It only enters m_contents when addChar appends its first character, so an empty
        /// run is never added.
        /// </summary>
        protected TextContent m_currentTextContent;
        protected HTMLStateManager m_stateManager;
        /// <summary>
        /// Taken from the formatting state in force before this cell's own tag is opened. When
        /// true, Render ends by setting the X cursor to -1, which sends the parent's next item to a
        /// new line.
        /// </summary>
        private bool m_breaksEnabled;
        protected bool m_centerAlign;
        protected bool m_rightAlign;
        protected bool m_alignSpecified;
        /// <summary>
        /// Marks Divs generated by normalizeToDiv. Render uses it so it never normalizes those Divs
        /// a second time.
        /// </summary>
        protected bool m_alignCreated;
        /// <summary>
        /// Height of the last rendered image. It lets the next image or text share that image's
        /// row, and it is cleared once later content no longer ends on the row's bottom.
        /// </summary>
        protected short prevImageHeight;

        /// <summary>
        /// Chosen from the tag in ProcessData. It decides which closing tags end the cell and how
        /// td/th children are attached.
        /// </summary>
        public enum CellType
        {
            Body,
            Div,
            Paragraph,
            Table,
            TableCell
        }

        /// <summary>
        /// Set when entity scanning has already consumed the next tag. The next loop pass then
        /// reuses the current ch and tag instead of parsing again.
        /// </summary>
        private bool m_skipTag = false;

        /// <summary>
        /// Reads the tag's style, width and align attributes, then opens the tag in the state
        /// manager. It then loads the text run's font from the resulting state. m_stateManager is
        /// assigned after the attribute loop, because updateTextContent needs it while the
        /// attribute code only needs m_parent.
        /// </summary>
        public Cell(CellType type, Cell parent, AttributeList tag, HTMLStateManager stateManager)
        {
            m_ignoreTag = "";
            m_ignore = false;
            m_type = type;
            m_parent = parent;
            m_top = 0;
            m_left = 0;
            m_width = -1;
            m_height = -1;
            m_contents = new List<CellContent>();
            m_cursorX = 0;
            m_cursorY = 0;
            m_cursorYMax = 0;
            m_leftSpecified = false;
            m_topSpecified = false;
            m_widthSpecified = false;
            m_heightSpecified = false;
            m_centerAlign = false;
            m_rightAlign = false;
            m_alignSpecified = false;
            m_alignCreated = false;
            m_breaksEnabled = stateManager.getCurrentState().breaksEnabled;
            m_currentTextContent = new TextContent(this);

            // A center tag starts centered. Because the attribute loop runs afterwards, an align
            // attribute or a text-align style can still override it.
            if (tag.Name == "center")
            {
                m_alignSpecified = true;
                m_centerAlign = true;
                m_rightAlign = false;
            }

            for (int i = 0; i < tag.List.Count; i++)
            {
                Attribute a = (Attribute) tag.List[i];
                switch(a.Name)
                {
                    case "style":
                        // Each "name:value" item goes to processSubAtt, which drops items it can't
                        // parse one at a time.
                        String[] allStyles = a.Value.Split(';');
                        for (int x = 0; x < allStyles.GetLength(0); x++)
                            processSubAtt(allStyles[x]);
                        break;
                    case "width":
                        // A width that is not a number is left out, as a malformed style is, so the
                        // cell still takes its content and keeps its parent's width.
                        try
                        {
                            // Three forms are accepted. Text containing 'p' uses the digits before
                            // it ("120px" gives 120). '%' takes that share of the parent's width
                            // (50% of 400 gives 200). Anything else must be a plain number.
                            if (a.Value.IndexOf("p") != -1)
                                m_width = short.Parse(a.Value.Substring(0, a.Value.IndexOf('p')));
                            else if (a.Value.IndexOf("%") != -1)
                                m_width = (short) ((short.Parse(a.Value.Substring(0, a.Value.IndexOf('%'))) * (m_parent.getWidth()))/100);
                            else if (a.Value.Trim() != "")
                            {
                                m_width = short.Parse(a.Value);
                                // When HTML2PDF.ProcessPercents is set, a bare 100 is read as 100
                                // percent, so with a parent width of 400 the width becomes 400.
                                if (m_width == 100 && HTML2PDF.ProcessPercents)
                                    m_width = (short)(m_width * m_parent.getWidth() / 100);
                            }
                            else
                                break;
                            // Only reached after a successful parse. An empty value leaves the
                            // switch first, so the width stays unspecified.
                            m_widthSpecified = true;
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    // "center" or "right" selects that alignment and any other value clears both.
                    // Every align value marks alignment as specified.
                    case "align":
                        if (a.Value.ToLower().Trim() == "center")
                        {
                            m_centerAlign = true;
                            m_rightAlign = false;
                        }
                        else if (a.Value.ToLower().Trim() == "right")
                        {
                            m_centerAlign = false;
                            m_rightAlign = true;
                        }
                        else
                        {
                            m_centerAlign = false;
                            m_rightAlign = false;
                        }
                        m_alignSpecified = true;
                        break;
                }
            }

            m_stateManager = stateManager;
            m_stateManager.openTag(tag);

            updateTextContent();

            // List containers indent by 30 on top of any style left. Marking left as specified
            // makes the parent's Render place them at its initial X plus this offset.
            switch (tag.Name)
            {
                case "dl":
                case "ul":
                case "ol":
                    m_left += 30;
                    m_leftSpecified = true;
                    break;
            }
        }

        public Cell getParent()
        {
            return m_parent;
        }

        /// <summary>
        /// When a height is set and the content ends above it, reports origin plus height. For
        /// example, initial 100, height 50 and content reaching 120 gives 150. Otherwise it reports
        /// the lowest Y reached.
        /// </summary>
        public override int getCursorY()
        {
            if (m_heightSpecified && m_cursorYMax < m_height)
                return (short)(m_initialCursorY + m_height);
            else
                return m_cursorYMax;
        }

        /// <summary>
        /// With a specified width, reports the right edge (origin plus width). A cursor of -1 is
        /// passed through unchanged, because it tells the parent to return to its own initial X.
        /// </summary>
        public override short getCursorX()
        {
            if (m_widthSpecified && m_cursorX != -1)
                return (short)(m_initialCursorX + m_width);
            else
                return m_cursorX;
        }

        /// <summary>
        /// Parents call this before Render. It sets both the running cursor and the origin the cell
        /// lays out from.
        /// </summary>
        public override void setCursorX(short x)
        {
            m_cursorX = x;
            m_initialCursorX = x;
        }

        /// <summary>
        /// Starting Y also resets the running and maximum Y, so a cell rendered again starts fresh.
        /// </summary>
        public override void setCursorY(int y)
        {
            m_cursorY = y;
            m_initialCursorY = y;
            m_cursorYMax = y;
        }

        public CellType getCellType()
        {
            return m_type;
        }

        /// <summary>
        /// Marking left as specified makes the parent place this cell at its initial X plus left,
        /// instead of at the flowing X cursor.
        /// </summary>
        public void setLeft(short left)
        {
            m_left = left;
            m_leftSpecified = true;
        }

        /// <summary>
        /// Runs only the base CellContent rendering, without laying out m_contents.
        /// </summary>
        public void BaseRender(PageManager pageMgr)
        {
            base.Render(pageMgr);
        }

        /// <summary>
        /// Rewrites m_contents so each visual line of inline content lives in its own generated Div
        /// whose left offset aligns the line. Images and text are copied into the current Div, and
        /// text is word-wrapped to lines with SystemUtility. Any other item ends the current line.
        /// Source items are removed and the Divs inserted where they stood. Widths here are in
        /// TextContent.scale units, because max is the cell width multiplied by that scale.
        /// </summary>
        private void normalizeToDiv(PageManager pageMgr)
        {
            SystemUtility sys = new SystemUtilityClass();

            // The first Div exists before any content. It is inserted into m_contents only when
            // something is added to it (isNewDiv false).
            Cell currDiv = new Cell(CellType.Div, this, new AttributeList(), m_stateManager);
            currDiv.m_alignCreated = true;
            // Width already used on the current line, in the same scaled units as max.
            int currSugeridoLength = 0;
            bool isNewDiv = false;
            bool divInserted = false;
            int max = (int)(getWidth() * TextContent.scale);
            for (int i = 0; i < m_contents.Count; i++)
            {
                if (m_contents[i].GetType() == typeof(ImageContent))
                {
                    short imageLength = ((ImageContent)m_contents[i]).getWidth();
                    ImageContent current = new ImageContent(currDiv);

                    current.setWidth(((ImageContent)m_contents[i]).getWidth());
                    current.setHeight(((ImageContent)m_contents[i]).getHeight());
                    current.setSrc(((ImageContent)m_contents[i]).getSrc());
                    current.setLocal(((ImageContent)m_contents[i]).getLocal());
                    // An image that doesn't fit the rest of the line closes that line. A "\n" run
                    // is added to the old Div unless the last character was already a break, and a
                    // fresh Div is started.
                    if (currSugeridoLength + imageLength > max)
                    {
                        if (currDiv != null && lastValidChar != '\n')
                        {
                            TextContent salto = new TextContent(currDiv);
                            salto.setSize(lastFontSize);
                            salto.setText("\n");
                            salto.doNotIgnore();
                            currDiv.m_contents.Add(salto);
                            lastValidChar = '\n';
                        }
                        currDiv = new Cell(CellType.Div, this, new AttributeList(), m_stateManager);
                        currDiv.m_alignCreated = true;
                        currSugeridoLength = 0;
                        CellContentCount += 1;
                        isNewDiv = false;
                    }
                    currDiv.m_contents.Add(current);
                    // A new Div goes right after the source item. Later items on the same line are
                    // added to the Div object already in the list.
                    if (!isNewDiv)
                    {
                        m_contents.Insert(i + 1, currDiv);
                        isNewDiv = true;
                        divInserted = true;
                    }
                    currSugeridoLength += imageLength;

                    // Center gives half of the free width and right alignment gives all of it. For
                    // example, max 800 with 200 used gives 300 centered or 600 right.
                    short left = 0;
                    if (getCenterAlign())
                        left = (short)((max - currSugeridoLength) / 2);
                    else
                        left = (short)(max - currSugeridoLength);

                    // A line wider than max gets offset 0 instead of a negative left.
                    if (left < 0) left = 0;
                    
                    currDiv.setLeft(left);

                    // The source image has been copied into the Div. Stepping back keeps the loop
                    // from skipping whatever slid into slot i, unless that is the Div just inserted.
                    m_contents.Remove(m_contents[i]);
                    CellContentCount -= 1;
                    if (!divInserted)
                        i -= 1;
                    else
                        divInserted = false;
                }
                else if (m_contents[i].GetType() == typeof(TextContent))
                {
                    // Ignored runs are left where they are; Render skips them.
                    if (!((TextContent)m_contents[i]).isIgnored())
                    {
                        string text = ((TextContent)m_contents[i]).getText();
                        string copy = text;
                        int anteriorSalto = 0;
                        // When the line already holds content, the text is first wrapped to the
                        // remaining width. Its first line, up to and including the first break, is
                        // kept and the rest of the original text is appended. The full-width wrap
                        // below then splits what follows.
                        if (currSugeridoLength != 0)
                        {
                            sys.WordWrap(ref copy, ((TextContent)m_contents[i]).getSize(), ((TextContent)m_contents[i]).getFont(), ((TextContent)m_contents[i]).getStyle(), TextContent.useStandardFonts, max - currSugeridoLength);
                            anteriorSalto = copy.IndexOf('\n');
                            if (anteriorSalto == -1 && copy.Length > 0)
                                anteriorSalto = copy.Length;
                            if (anteriorSalto != -1)
                            {
                                if (anteriorSalto != copy.Length) copy = copy.Substring(0, anteriorSalto + 1);
                                copy += text.Substring(anteriorSalto);
                            }
                            else
                                copy = text;
                        }
                        // Each '\n'-separated piece of the wrapped text becomes one TextContent.
                        // Each piece is placed in its own Div.
                        sys.WordWrap(ref copy, ((TextContent)m_contents[i]).getSize(), ((TextContent)m_contents[i]).getFont(), ((TextContent)m_contents[i]).getStyle(), TextContent.useStandardFonts, max);
                        anteriorSalto = copy.IndexOf('\n');
                        if (anteriorSalto == -1 && copy.Length > 0)
                            anteriorSalto = copy.Length;
                        int insertedDivs = 0;
                        // anteriorSalto is the index of the next break, or the remaining length
                        // for a last piece with no break, or -1 once copy is empty. For "ab\ncd"
                        // the first pass emits "ab\n" and closes the Div, the second emits "cd",
                        // and the loop ends with copy empty.
                        while (anteriorSalto != -1)
                        {
                            string cadena = copy.Substring(0, anteriorSalto);
                            TextContent current = new TextContent(currDiv);

                            current.setColor(((TextContent)m_contents[i]).getColor());
                            current.setFont(((TextContent)m_contents[i]).getFont());
                            current.setSize(((TextContent)m_contents[i]).getSize());
                            current.setStyle(((TextContent)m_contents[i]).getStyle());
                            lastFontSize = current.getSize();
                            if (anteriorSalto < copy.Length)
                                current.setText(cadena + "\n");
                            else
                                current.setText(cadena);
                            current.doNotIgnore();
                            string eval = current.getText().Trim(' ');
                            if (eval.Length > 0)
                                lastValidChar = eval[eval.Length - 1];

                            currDiv.m_contents.Add(current);
                            CellContentCount += 1;

                            // The line's width is measured with one extra '_' after the text, so
                            // the measurement covers one character beyond it.
                            cadena += "_";

                            int len = sys.get_MaxWidth(cadena, current.getFont(), current.getStyle(), current.getSize(), TextContent.useStandardFonts);
                            currSugeridoLength += len;
                            short left = 0;
                            // The offset is worked out in scaled units, then divided by
                            // TextContent.scale and rounded back to cell units. Center alignment
                            // halves it.
                            if (getCenterAlign())
                                left = (short)Math.Round((max - currSugeridoLength) / TextContent.scale / 2);
                            else
                                left = (short)Math.Round((max - currSugeridoLength) / TextContent.scale);

                            if (left < 0) left = 0;
                            currDiv.setLeft(left);
                            // insertedDivs places each new Div after the one before it (i+1, i+2,
                            // and so on), so the lines stay in order after the source run.
                            if (!isNewDiv)
                            {
                                insertedDivs += 1;
                                m_contents.Insert(i + insertedDivs, currDiv);
                                isNewDiv = true;
                                // divInserted records that a Div now sits right after the source
                                // run. Once the run is removed that Div takes index i, so the loop
                                // does not step back onto it.
                                divInserted = true;
                                CellContentCount += 1;
                            }

                            // The piece ended in a break, so this line's Div is closed with a "\n"
                            // run if needed. The consumed text and its newline are dropped and the
                            // next line starts in a new Div.
                            if (anteriorSalto < copy.Length)
                            {
                                if (currDiv != null && lastValidChar != '\n')
                                {
                                    TextContent SALTO = new TextContent(currDiv);
                                    SALTO.setColor(((TextContent)m_contents[i]).getColor());
                                    SALTO.setFont(((TextContent)m_contents[i]).getFont());
                                    SALTO.setSize(((TextContent)m_contents[i]).getSize());
                                    SALTO.setStyle(((TextContent)m_contents[i]).getStyle());
                                    SALTO.setText("\n");
                                    SALTO.doNotIgnore();
                                    currDiv.m_contents.Add(SALTO);
                                    lastValidChar = '\n';
                                }
                                copy = copy.Substring(anteriorSalto + 1);
                                currDiv = new Cell(CellType.Div, this, new AttributeList(), m_stateManager);
                                currDiv.m_alignCreated = true;
                                currSugeridoLength = 0;
                                isNewDiv = false;
                            }
                            else
                                copy = "";
                            anteriorSalto = copy.IndexOf('\n');
                            if (anteriorSalto == -1 && copy.Length > 0)
                                anteriorSalto = copy.Length;
                        }

                        // The source run has been copied line by line, so it is removed. i only
                        // steps back when no Div took its slot.
                        m_contents.Remove(m_contents[i]);
                        CellContentCount -= 1;

                        if (!divInserted)
                            i -= 1;
                        else
                            divInserted = false;
                    }
                }
                else
                {
                    // A non-inline item, such as a nested cell, ends the current line. The item
                    // itself stays in place, and content after it starts in a new Div.
                    if (currDiv != null && lastValidChar != '\n')
                    {
                        TextContent current = new TextContent(currDiv);
                        current.setSize(lastFontSize);
                        current.setText("\n");
                        currDiv.m_contents.Add(current);
                        current.doNotIgnore();
                        lastValidChar = '\n';
                    }
                    currDiv = new Cell(CellType.Div, this, new AttributeList(), m_stateManager);
                    currDiv.m_alignCreated = true;
                    currSugeridoLength = 0;
                    isNewDiv = false;
                }
            }
            // Child cells with a fixed width but no left get an offset from their width scaled to
            // the same units as max, using the same center or right rule.
            for (int i = 0; i < m_contents.Count; i++)
            {
                if (m_contents[i].GetType() == typeof(Cell) || m_contents[i].GetType() == typeof(TableCell) || m_contents[i].GetType() == typeof(Table))
                {
                    if (((Cell)m_contents[i]).isWidthSpecified() && !((Cell)m_contents[i]).isLeftSpecified())
                    {
                        short left = 0;
                        currSugeridoLength = (int)(((Cell)m_contents[i]).getWidth() * TextContent.scale);
                        if (getCenterAlign())
                            left = (short)((max - currSugeridoLength) / 2);
                        else
                            left = (short)(max - currSugeridoLength);
                        if (left < 0) left = 0;
                        ((Cell)m_contents[i]).setLeft(left);
                    }
                }
            }
        }

        public bool getRightAlign()
        {
            return m_rightAlign;
        }

        public bool getCenterAlign()
        {
            return m_centerAlign;
        }

        /// <summary>
        /// Renders the base content and then, unless this is a generated Div, normalizes aligned
        /// content into Divs. It then lays out each item in turn. An item's X comes from the
        /// flowing cursor or its left; its Y comes from the current line, the lowest point so far,
        /// or its top.
        /// </summary>
        public override void Render(PageManager pageMgr)
        {
            base.Render(pageMgr);
            lastFontSize = 0;

            if (!m_alignCreated)
            {
                if (getRightAlign() || getCenterAlign())
                {
                    normalizeToDiv(pageMgr);
                }
            }

            // TextContent's static text position is forced before children are laid out. It is
            // forced again after a child placed by explicit left or top, and after a break.
            TextContent.forceNewTextPos(0);
            char[] emptyChar = new char[1];
            emptyChar[0] = ' ';
            bool isPrevContentImage = false;
            for (int i = 0; i < m_contents.Count; i++)
            {
                if (m_contents[i].GetType() == typeof(TextContent))
                {
                    // Ignored runs are not rendered but still count in CellContentProcessedCount.
                    if (((TextContent)m_contents[i]).isIgnored())
                    {
                        CellContentProcessedCount += 1;
                        continue;
                    }
                }
                
                // GetType equality matches plain Cell only, so Table and TableCell children take
                // the flowing X here and never use left or top.
                if (m_contents[i].GetType() == typeof(Cell))
                {
                    if (!((Cell)m_contents[i]).isLeftSpecified())
                        m_contents[i].setCursorX(m_cursorX);
                    else
                    {
                        m_contents[i].setCursorX((short)(m_initialCursorX + ((Cell)m_contents[i]).getLeft()));
                        if (!((Cell)m_contents[i]).isWidthSpecified())
                           ((Cell) m_contents[i]).setWidth((short)(getWidth() - (((Cell)m_contents[i]).getLeft() * 0.75)));
                        TextContent.forceNewTextPos();
                    }
                }
                else if (m_contents[i].GetType() == typeof(ImageContent))
                {
                    // An image that would pass the right edge (initial X plus width) wraps: X goes
                    // back to the origin and Y drops to the lowest point so far.
                    if (m_cursorX + ((ImageContent)m_contents[i]).getWidth() > getWidth() + m_initialCursorX)
                    {
                        m_contents[i].setCursorX(m_initialCursorX);
                        m_cursorY = m_cursorYMax;
                    }
                    else
                        m_contents[i].setCursorX(m_cursorX);
                }
                else
                    m_contents[i].setCursorX(m_cursorX);

                if (m_contents[i].GetType() == typeof(Cell))
                {
                    if (!((Cell)m_contents[i]).isTopSpecified())
                        m_contents[i].setCursorY(m_cursorYMax);
                    else
                    {
                        m_contents[i].setCursorY( (short) (m_initialCursorY + ((Cell)m_contents[i]).getTop()));
                        TextContent.forceNewTextPos();
                    }
                }
                else if (m_contents[i].GetType() == typeof(ImageContent))
                {
                    // An image that fits beside a previous image on the same row gets its bottom
                    // aligned to the row (max minus its height). Otherwise it goes one line below
                    // the current Y; for example, Y 100 and font 10 gives 112.
                    if (m_cursorX + ((ImageContent)m_contents[i]).getWidth() < getWidth() && prevImageHeight != 0)
                        m_contents[i].setCursorY(m_cursorYMax - ((ImageContent)m_contents[i]).getHeight());
                    else
                        m_contents[i].setCursorY(m_cursorY + (int)(1.2 * lastFontSize));
                }
                else if (isPrevContentImage)
                {
                    // Text right after an image is placed against the row bottom, raised by the
                    // smaller of its font size and the image height.
                    if (m_contents[i].GetType() == typeof(TextContent))
                    {
                        if (prevImageHeight > ((TextContent)m_contents[i]).getSize())
                            m_contents[i].setCursorY(m_cursorYMax - ((TextContent)m_contents[i]).getSize());
                        else
                            m_contents[i].setCursorY(m_cursorYMax - prevImageHeight);
                    }
                    else
                    {   
                        m_contents[i].setCursorY(m_cursorYMax);
                    }
                }
                else
                {
                    m_contents[i].setCursorY(m_cursorY);
                }
                m_contents[i].Render(pageMgr);

                // -1 from a child means it asked for a line break, so X returns to this cell's
                // origin.
                if (m_contents[i].getCursorX() == -1)
                    m_cursorX = m_initialCursorX;
                else
                    m_cursorX = m_contents[i].getCursorX();

                // An image only pushes the maximum Y down. m_cursorY stays put so following
                // content can share its row.
                if (m_contents[i].GetType() == typeof(ImageContent))
                {
                    isPrevContentImage = true;
                    prevImageHeight = ((ImageContent)m_contents[i]).getHeight();

                    int cY = m_contents[i].getCursorY();
                    if (m_cursorYMax < cY)
                        m_cursorYMax = cY;
                }
                else
                {
                    isPrevContentImage = false;
                    m_cursorY = m_contents[i].getCursorY();

                    if (m_contents[i].GetType() == typeof(TextContent))
                    {
                        lastFontSize = ((TextContent)m_contents[i]).getSize();
                        // The previous image height is kept only while the run's bottom (Y plus
                        // font size) is still the row bottom; otherwise the row is over.
                        if (m_cursorYMax != m_cursorY + lastFontSize)
                            prevImageHeight = 0;
                    }
                    else
                    {
                        // A non-text item keeps the row only if it started at the row top (maximum
                        // Y minus the image height).
                        if (m_cursorYMax - prevImageHeight != m_cursorY)
                            prevImageHeight = 0;
                    }

                    if (m_cursorYMax < m_cursorY)
                        m_cursorYMax = m_cursorY;
                }

                if (m_contents[i].GetType() == typeof(TextContent))
                {
                    // lastValidChar is refreshed during Render too, which affects break runs made
                    // by normalizeToDiv in cells rendered later.
                    string eval = ((TextContent)m_contents[i]).getText().Trim(emptyChar);
                    if (eval.Length > 0)
                        lastValidChar = eval[eval.Length - 1];
                }
            }

            // The cell ends at its lowest point, or at initial Y plus its height if that is lower.
            // For example, initial 100, height 80 and content reaching 150 gives 180.
            if (m_cursorYMax > m_cursorY) m_cursorY = m_cursorYMax;

            if (m_height != -1 && m_height > m_cursorY - m_initialCursorY)
                m_cursorY = m_initialCursorY + m_height;

            m_cursorYMax = m_cursorY;
            // With breaks enabled the cell reports X -1, so the parent's next item starts at the
            // parent's origin.
            if (m_breaksEnabled)
            {
                m_cursorX = -1;
                TextContent.forceNewTextPos();
            }
        }

        /// <summary>
        /// Copies face, style, size and color from the current formatting state into the run that
        /// receives text. It is called after each state change and for each new run.
        /// </summary>
        private void updateTextContent()
        {
            HTMLStateManager.HTMLState currState = m_stateManager.getCurrentState();
            m_currentTextContent.setFont(currState.fontFace);
            m_currentTextContent.setStyle(currState.fontStyle);
            m_currentTextContent.setSize(currState.fontSize);
            m_currentTextContent.setColor(currState.fontColor);
        }

        public bool isHeightSpecified()
        {
            return m_heightSpecified;
        }

        public bool isWidthSpecified()
        {
            return m_widthSpecified;
        }

        public bool isTopSpecified()
        {
            return m_topSpecified;
        }

        public bool isLeftSpecified()
        {
            return m_leftSpecified;
        }

        public void setWidth(short w)
        {
            m_width = w;
        }

        /// <summary>
        /// -1 inherits the parent's width; a parent of 400 gives 400. Values below -1 shrink it:
        /// -20 gives 380. A cell with no parent returns its own value, even -1.
        /// </summary>
        public virtual short getWidth()
        {
            if (m_width == -1 && m_parent != null)
                return m_parent.getWidth();
            else if (m_width < -1 && m_parent != null)
                return (short)(m_parent.getWidth() + m_width);
            else
                return m_width;
        }

        public short getHeight()
        {
            return m_height;
        }

        public short getTop()
        {
            return m_top;
        }

        public short getLeft()
        {
            return m_left;
        }

        /// <summary>
        /// A &lt;p&gt; becomes its own cell only when it has an align attribute, or an attribute
        /// whose value mentions "text-align".
        /// </summary>
        private bool isParagraphDiv(AttributeList tag)
        {
            for (int i = 0; i < tag.List.Count; i++)
            {
                Attribute a = (Attribute)tag.List[i];
                if (a.Name == "align")
                    return true;
                else if (a.Value.ToLower().IndexOf("text-align") != -1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Consumes tokens until the parser ends or a closing tag that belongs to this cell
        /// arrives. A ch of 0 means a whole tag was read and is available from GetTag; any other ch
        /// is text. Block tags recurse into child cells sharing the same parser. At the end the
        /// static maxWidth and the content count are updated.
        /// </summary>
        public void ProcessData(ParseHTML parser)
        {
            char ch = ' ';
            AttributeList tag = new AttributeList();
            while (!parser.Eof())
            {
                if (!m_skipTag)
                {
                    ch = parser.Parse();
                    tag = parser.GetTag();
                }
                m_skipTag = false;
                if (ch == 0)
                {
                    // The opening script, style or option tag sets m_ignore before the check
                    // below, so that tag itself is not processed. The matching closing tag clears
                    // it first and is processed.
                    if (tag.Name.Equals("script") || tag.Name.Equals("style") || tag.Name.Equals("option"))
                    {
                        m_ignoreTag = tag.Name;
                        m_ignore = true;
                    }
                    else if (tag.Name.Equals("/" + m_ignoreTag))
                        m_ignore = false;

                    if (!m_ignore)
                    {
                        processTag(tag);
                        lastTagName = tag.Name;

                        // These tags open a nested cell; a <p> only does so when isParagraphDiv
                        // accepts it.
                        if (tag.Name.Equals("div") || tag.Name.Equals("table") ||
                            tag.Name.Equals("td") || tag.Name.Equals("th") ||
                            tag.Name.Equals("dl") || tag.Name.Equals("ul") ||
                            tag.Name.Equals("ol") || tag.Name.Equals("center") ||
                            (tag.Name.Equals("p") && isParagraphDiv(tag)))
                        {
                            //El elemento interno, pudiera ser una tabla
                            CellType ctype = CellType.Div;
                            switch (tag.Name)
                            {
                                case "dl":
                                case "ul":
                                case "ol":
                                case "div":
                                case "center":
                                    ctype = CellType.Div;
                                    break;
                                case "p":
                                    ctype = CellType.Paragraph;
                                    break;
                                case "table":
                                    ctype = CellType.Table;
                                    break;
                                case "td":
                                case "th":
                                    ctype = CellType.TableCell;
                                    break;
                            }

                            Cell child = null;
                            // If a child fails to build, its tag is dropped and parsing goes on in
                            // this cell.
                            if (ctype == CellType.Table)
                            {
                                try
                                {
                                    child = new Table(this, tag, m_stateManager);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                            else if (ctype == CellType.TableCell)
                            {
                                try
                                {
                                    // A td or th met while this cell isn't a Table ends the
                                    // current table cell. A line break is added to the parent,
                                    // "td" is closed in the state, and the new TableCell is made
                                    // under the parent as a sibling.
                                    if (ctype == CellType.TableCell && m_type != CellType.Table)
                                    {
                                        TextContent SALTO = new TextContent(m_parent);
                                        SALTO.appendChar('\n');
                                        m_parent.m_contents.Add(SALTO);
                                        m_stateManager.closeTag("td");
                                    }
                                    if (m_type == CellType.Table)
                                    {
                                        child = new TableCell(this, tag, m_stateManager);
                                    }
                                    else
                                    {
                                        child = new TableCell(m_parent, tag, m_stateManager);
                                    }
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                try
                                {
                                    child = new Cell(ctype, this, tag, m_stateManager);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                            }

                            // Such a sibling TableCell is stored in the parent's contents, not
                            // this cell's.
                            if (ctype == CellType.TableCell && m_type != CellType.Table)
                                m_parent.m_contents.Add(child);
                            else
                                m_contents.Add(child);
                            // The child consumes tokens up to its own closing tag. A fresh run
                            // then picks up the formatting that the child's closing left in the
                            // state.
                            child.ProcessData(parser);
                            m_currentTextContent = new TextContent(this);
                            updateTextContent();
                            
                            // The child may have stopped on a closing tag it passed up. If that
                            // tag also ends this cell, parsing here stops too.
                            if (leftToProcessTag != null && ((m_type == CellType.Div && (
                                leftToProcessTag.Name.Equals("/div") || 
                                leftToProcessTag.Name.Equals("/dl") ||
                                leftToProcessTag.Name.Equals("/ul") ||
                                leftToProcessTag.Name.Equals("/ol") ||
                                leftToProcessTag.Name.Equals("/center")
                                )) 
                                || (m_type == CellType.Body &&
                                leftToProcessTag.Name.Equals("/body"))
                                || (m_type == CellType.Paragraph && ( 
                                leftToProcessTag.Name.Equals("/p") ||
                                leftToProcessTag.Name.Equals("/li") || 
                                leftToProcessTag.Name.Equals("/div") || 
                                leftToProcessTag.Name.Equals("/td") || 
                                leftToProcessTag.Name.Equals("/th") || 
                                leftToProcessTag.Name.Equals("/table") || 
                                leftToProcessTag.Name.Equals("/dd") || 
                                leftToProcessTag.Name.Equals("/dt") 
                                )) 
                                || (m_type == CellType.Table && 
                                leftToProcessTag.Name.Equals("/table")) 
                                || (m_type == CellType.TableCell && 
                                   ( leftToProcessTag.Name.Equals("/td") || leftToProcessTag.Name.Equals("/th")) )))
                            {
                                // A paragraph passes any closing tag other than /p on to its
                                // parent, so the tag is kept in leftToProcessTag.
                                if (m_type == CellType.Paragraph &&
                                    !leftToProcessTag.Name.Equals("/p"))
                                {
                                    break;
                                }
                                else
                                    leftToProcessTag = null;
                                break;
                            }
                        }
                        else if ((m_type == CellType.Div &&
                            (tag.Name.Equals("/div")  ||
                            tag.Name.Equals("/dl") ||
                            tag.Name.Equals("/ul") ||
                            tag.Name.Equals("/ol") ||
                            tag.Name.Equals("/center")
                            )) 
                            ||(m_type == CellType.Body &&
                            tag.Name.Equals("/body"))
                            || (m_type == CellType.Paragraph && (
                            tag.Name.Equals("/p") || 
                            tag.Name.Equals("/div") || 
                            tag.Name.Equals("/td") || 
                            tag.Name.Equals("/th") || 
                            tag.Name.Equals("/table") || 
                            tag.Name.Equals("/dd") || 
                            tag.Name.Equals("/dt")))
                            || (m_type == CellType.Table &&
                            tag.Name.Equals("/table")) 
                            || (m_type == CellType.TableCell  && 
                            ( tag.Name.Equals("/td") || tag.Name.Equals("/th") )))
                        {
                            if (m_type == CellType.Paragraph && !tag.Name.Equals("/p"))
                            {
                                leftToProcessTag = tag;
                            }
                            break;
                        }
                        else if (tag.Name.Equals("img"))
                        {
                            // Width and height come from attributes and then from style, with
                            // style taking precedence. A parse error abandons the remaining
                            // sizing, but the image is still kept if it has a src.
                            newContentSinceLastTag = true;
                            ImageContent current = new ImageContent(this);
                            try
                            {
                                if (tag["width"] != null)
                                {
                                    // Same three width forms as the constructor; '%' is taken from
                                    // this cell's width.
                                    if (tag["width"].Value.IndexOf("p") != -1)
                                        current.setWidth(short.Parse(tag["width"].Value.Substring(0, tag["width"].Value.IndexOf('p'))));
                                    else if (tag["width"].Value.IndexOf("%") != -1)
                                        current.setWidth((short)((short.Parse(tag["width"].Value.Substring(0, tag["width"].Value.IndexOf('%'))) * (getWidth())) / 100));
                                    else if (tag["width"].Value.Trim() != "")
                                        current.setWidth(short.Parse(tag["width"].Value));
                                }
                                if (tag["height"] != null)
                                {
                                    if (tag["height"].Value.IndexOf("p") != -1)
                                        current.setHeight(short.Parse(tag["height"].Value.Substring(0, tag["height"].Value.IndexOf('p'))));
                                    else if (tag["height"].Value.IndexOf("%") != -1)
                                        current.setHeight((short)((short.Parse(tag["height"].Value.Substring(0, tag["height"].Value.IndexOf('%'))) * (m_parent.getHeight())) / 100));
                                    else if (tag["height"].Value.Trim() != "")
                                        current.setHeight(short.Parse(tag["height"].Value));
                                }
                                if (tag["style"] != null)
                                {
                                    char[] charList = new char[1];
                                    charList[0] = ';';
                                    String[] allStyles = tag["style"].Value.Split(charList);
                                    for (int i = 0; i < allStyles.GetLength(0); i++)
                                    {
                                        charList[0] = ':';
                                        String[] styleAttr = allStyles[i].Split(charList);
                                        switch (styleAttr[0].ToLower().Trim())
                                        {
                                            case "width":
                                                short width;
                                                if (styleAttr[1].IndexOf("p") != -1)
                                                    width = short.Parse(styleAttr[1].Substring(0, styleAttr[1].IndexOf('p')));
                                                else if (styleAttr[1].IndexOf("%") != -1)
                                                    width = (short)((short.Parse(styleAttr[1].Substring(0, styleAttr[1].IndexOf('%'))) * (getWidth())) / 100);
                                                else if (styleAttr[1].Trim() != "")
                                                    width = short.Parse(styleAttr[1]);
                                                else
                                                    continue;
                                                current.setWidth(width);
                                                break;
                                            case "height":
                                                short height;
                                                if (styleAttr[1].IndexOf("p") != -1)
                                                   height = short.Parse(styleAttr[1].Remove(styleAttr[1].IndexOf('p'), 2));
                                                else if (styleAttr[1].IndexOf("%") != -1)
                                                    height = (short)((short.Parse(styleAttr[1].Substring(0, styleAttr[1].IndexOf('%'))) * (m_parent.getHeight())) / 100);
                                                else if (styleAttr[1].Trim() != "")
                                                    height = short.Parse(styleAttr[1]);
                                                else
                                                    continue;
                                                current.setHeight(height);
                                                break;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                //ignoramos
                            }
                            // Only images with a src are stored. Their width, plus this cell's
                            // left when specified, can raise the static maxWidth.
                            if (tag["src"] != null)
                            {
                                current.setSrc(tag["src"].Value);                                

                                if (current.getWidth() > maxWidth)
                                {
                                    if (m_leftSpecified)
                                        maxWidth = (short)(current.getWidth() + m_left);
                                    else
                                        maxWidth = current.getWidth();
                                }
                                m_contents.Add(current);
                                
                                m_currentTextContent = new TextContent(this);
                                updateTextContent();
                            }
                        }
                        else if (tag.Name[0].Equals('/'))
                        {
                            m_stateManager.closeTag(tag.Name.Substring(1));
                            m_currentTextContent = new TextContent(this);
                            updateTextContent();
                        }
                        else
                        {
                            // Any other opening tag pushes formatting. A new run is created first,
                            // so text written before the tag keeps its own style.
                            m_currentTextContent = new TextContent(this);
                            m_stateManager.openTag(tag);
                            updateTextContent();
                            switch (tag.Name)
                            {
                                case "span":
                                    // Text in a span is rendered even if the run would otherwise
                                    // count as ignored.
                                    m_currentTextContent.doNotIgnore();
                                    break;
                                case "dt":
                                    // dt starts on a new line unless the last character already
                                    // was one.
                                    if (lastValidChar != '\n') 
                                        addChar('\n');
                                    lastTagName = "dt";
                                    break;
                            }
                        }

                    }
                }
                else
                {
                    if (!m_ignore)
                    {
                        // Entity text is collected up to ';', a space, or a tag. A numeric form
                        // ('#') also stops at the first non-digit. For example "&amp;" yields '&'.
                        if (ch == '&')
                        {
                            string special = "";
                            ch = parser.Parse();
                            Boolean number = false;
                            while (ch != ' ' && ch != ';' && ((!number && ch != 0) || (number && char.IsDigit(ch))))
                            {
                                if (ch == '#')
                                    number = true;
                                special += ch;
                                ch = parser.Parse();
                            }
                            if (ch.Equals(';'))
                            {
                                addChar(getSpecialChar(special));
                                lastTagName = "special";
                            }
                            else
                            {
                                // The entity ran into a tag, so the '&' and the collected text are
                                // written literally. The already-read tag is kept for the next
                                // pass through m_skipTag.
                                if (ch == 0)
                                {
                                    addChar('&');
                                    foreach (char c in special)
                                        addChar(c);
                                    tag = parser.GetTag();
                                    m_currentTextContent.doNotIgnore();
                                    m_skipTag = true;
                                    continue;
                                }
                                else if (special.Length == 0)
                                {
                                    addChar('&');
                                }
                                else
                                {
                                    addChar(getSpecialChar(special));
                                    lastTagName = "special";
                                }
                            }
                            m_currentTextContent.doNotIgnore();
                        }
                        else
                        {
                            addChar(ch);
                        }
                    }
                }
            }

            // After the cell closes, its width plus left, or whichever of the two was specified,
            // can raise the static maxWidth.
            if (m_widthSpecified && m_leftSpecified)
            {
                if (maxWidth < m_width + m_left)
                    maxWidth = (short)(m_width + m_left);
            }
            else if (m_widthSpecified)
            {
                if (maxWidth < m_width)
                    maxWidth = m_width;
            }
            else if (m_leftSpecified)
            {
                if (maxWidth < m_left)
                    maxWidth = m_left;
            }
            // All items collected by this cell are added to the shared CellContentCount.
            CellContentCount += m_contents.Count;
        }

        public short getInitialCursorX()
        {
            return m_initialCursorX;
        }

        /// <summary>
        /// "#digits" is read as a decimal character code. Names are looked up in the table below.
        /// An unknown name, or "#" with no digits, gives a space.
        /// </summary>
        private char getSpecialChar(string special)
        {
            char value = ' ';
            if (special[0] == '#')
            {
                special = special.Substring(1);
                if (special.Length > 0)
                {
                    value = (char)int.Parse(special, System.Globalization.NumberStyles.Integer);
                }
            }
            else
            {
                switch (special)
                {
                    case "amp": value = '&'; break; //&
                    case "quot": value = '\"'; break; //"
                    case "lt": value = '<'; break; //<
                    case "gt": value = '>'; break; //>
                    case "nbsp": value = ' '; break; //space
                    case "iexcl": value = '¡'; break; //upside down !
                    case "cent": value = '¢'; break; //cent
                    case "pound": value = '£'; break; //pound
                    case "curren": value = '¤'; break; //currency symbol
                    case "yen": value = '¥'; break; //Yen
                    case "brvbar": case "brkbar": value = '¦'; break; //vertical line
                    case "sect": value = '§'; break; //section symbol
                    case "um": case "die": value = '¨'; break; //diacritic mark
                    case "copy": value = '©'; break; //copy
                    case "ordf": value = 'ª'; break; //feminine ordinal scriptA
                    case "laquo": value = '«'; break; //oppening <<	
                    case "not": value = '¬'; break; //not
                    case "shy": value = '­'; break; //soft hyphen
                    case "reg": value = '®'; break; //registered trademark (R)
                    case "macr": case "hibar": value = '¯'; break; //macron
                    case "deg": value = '°'; break; //degree
                    case "plusmn": value = '±'; break; //plus-minus
                    case "sup2": value = '²'; break; //superscript 2
                    case "sup3": value = '³'; break; //superscript 3
                    case "acute": value = '´'; break; //accute accent 
                    case "micro": value = 'µ'; break; //Greek letter mu
                    case "para": value = '¶'; break; //paragraph with zigzag
                    case "middot": value = '·'; break; //centered dot
                    case "cedil": value = '¸'; break; //cedilla diacritic
                    case "sup1": value = '¹'; break; //superscript 1
                    case "ordm": value = 'º'; break; //maculine ordinal scriptO
                    case "raquo": value = '»'; break; //closing >>
                    case "frac14": value = '¼'; break; //1/4 fraction
                    case "frac12": value = '½'; break; //1/2 fraction
                    case "frac34": value = '¾'; break; //3/4 fraction
                    case "iquest": value = '¿'; break; //upside down ?
                    case "times": value = '×'; break; //multiplication symbol
                    case "Oslash": value = 'Ø'; break; //slash-o (looks Theta)
                    case "divide": value = '÷'; break; //division symbol
                    case "oslash": value = 'ø'; break; //small slash-o
                    case "fnof": value = 'ƒ'; break; //script small f
                    case "circ": value = 'ˆ'; break; //modifier letter circumflex accent
                    case "tilde": value = '˜'; break; //no ascii equiv!
                    case "ndash": value = '–'; break; //n-dash
                    case "mdash": value = '—'; break; //m-dash
                    case "lsquo": value = '‘'; break; //open ' (single-6)
                    case "rsquo": value = '’'; break; //close mark (single-9)
                    case "sbquo": value = '‚'; break; //opening ' (low-9)
                    case "ldquo": value = '“'; break; //open " (")
                    case "rdquo": value = '”'; break; //close " (")
                    case "bdquo": value = '„'; break; //opening " (low-9)
                    case "dagger": value = '†'; break; //"dagger"
                    case "Dagger": value = '‡'; break; //"double dagger"
                    case "bull": value = '•'; break; //black bullet
                    case "hellip": value = '…'; break; //ellipsis
                    case "permil": value = '‰'; break; //% with second zero
                    case "lsaquo": value = '‹'; break; //open < 
                    case "rsaquo": value = '›'; break; //close >
                    case "euro": value = '€'; break; //EURO
                    case "trade": value = '™'; break; //TM symbol
                    case "Agrave": value = 'À'; break; //`cap-a, accent!
                    case "Aacute": value = 'Á'; break; //´cap-a, accent!
                    case "Acirc": value = 'Â'; break; //^cap-a!
                    case "Atilde": value = 'Ã'; break; //~cap-a!
                    case "Auml": value = 'Ä'; break; //"cap-a!
                    case "Aring": value = 'Å'; break; //ring-A
                    case "AElig": value = 'Æ'; break; //AE ligature
                    case "Ccedil": value = 'Ç'; break; //,cap-c!
                    case "Egrave": value = 'È'; break; //cap-e, accent!
                    case "Eacute": value = 'É'; break; //cap-e, accent!
                    case "Ecirc": value = 'Ê'; break; //cap-e, accent!
                    case "Euml": value = 'Ë'; break; //cap-e, accent!
                    case "Igrave": value = 'Ì'; break; //cap-i, accent!
                    case "Iacute": value = 'Í'; break; //cap-i, accent!
                    case "Icirc": value = 'Î'; break; //cap-i, accent!
                    case "Iuml": value = 'Ï'; break; //cap-i, accent!
                    case "ETH": value = 'Ð'; break; //cap-eth, Icelandic
                    case "Ntilde": value = 'Ñ'; break; //~cap-n!
                    case "Ograve": value = 'Ò'; break; //cap-o, accent!
                    case "Oacute": value = 'Ó'; break; //cap-0, accent!
                    case "Ocirc": value = 'Ô'; break; //^cap-o!
                    case "Otilde": value = 'Õ'; break; //~cap-o!
                    case "Ouml": value = 'Ö'; break; //"cap-o!
                    case "Ugrave": value = 'Ù'; break; //cap-u, accent!
                    case "Uacute": value = 'Ú'; break; //cap-u, accent!
                    case "Ucirc": value = 'Û'; break; //^cap-u!
                    case "Uuml": value = 'Ü'; break; //"cap-u!
                    case "Yacute": value = 'Ý'; break; //cap-y, accent!
                    case "THORN": value = 'Þ'; break; //Icelandic
                    case "szlig": value = 'ß'; break; //small sz ligature
                    case "agrave": value = 'à'; break; //`small-a, accent!
                    case "aacute": value = 'á'; break; //´small-a, accent!
                    case "acirc": value = 'â'; break; //^small-a!
                    case "atilde": value = 'ã'; break; //~small-a!
                    case "auml": value = 'ä'; break; //"small-a!
                    case "aring": value = 'å'; break; //wee-a ring
                    case "aelig": value = 'æ'; break; //ae ligature
                    case "ccedil": value = 'ç'; break; //,small-c!
                    case "egrave": value = 'è'; break; //small-e, accent!
                    case "eacute": value = 'é'; break; //small-e, accent!
                    case "ecirc": value = 'ê'; break; //small-e, accent!
                    case "euml": value = 'ë'; break; //small-e, accent!
                    case "igrave": value = 'ì'; break; //small-i, accent!
                    case "iacute": value = 'í'; break; //small-i, accent!
                    case "icirc": value = 'î'; break; //small-i, accent!
                    case "iuml": value = 'ï'; break; //small-i, accent!
                    case "eth": value = 'ð'; break; //small-eth, Icelandic
                    case "ntilde": value = 'ñ'; break; //~small-n!
                    case "ograve": value = 'ò'; break; //small-o, accent!
                    case "oacute": value = 'ó'; break; //small-o, accent!
                    case "ocirc": value = 'ô'; break; //^small-o!
                    case "otilde": value = 'õ'; break; //~small-o!
                    case "ouml": value = 'ö'; break; //"small-o!
                    case "ugrave": value = 'ù'; break; //small-u, accent!
                    case "uacute": value = 'ú'; break; //small-u, accent!
                    case "ucirc": value = 'û'; break; //^small-u!
                    case "uuml": value = 'ü'; break; //"small-u!
                    case "yacute": value = 'ý'; break; //small-y, accent!
                    case "thorn": value = 'þ'; break; //Icelandic
                    case "yuml": value = 'ÿ'; break;
                    //Extended latin
                    case "OElig": value = 'Œ'; break;
                    case "oelig": value = 'œ'; break;
                    case "Scaron": value = 'Š'; break;
                    case "scaron": value = 'š'; break;
                    case "Yuml": value = 'Ÿ'; break;

                }
            }
            return value;
        }

        /// <summary>
        /// Control characters other than '\n' are dropped. The first character appended to a run
        /// adds that run to m_contents.
        /// </summary>
        protected void addChar(char ch)
        {
            if (Char.IsControl(ch) && ch != '\n')
                return;

            if (m_currentTextContent.getText() == null)
                m_contents.Add(m_currentTextContent);
            else
                if ((!HTMLStateManager.isStyleTag(lastTagName) && 
                    lastTagName != "special") && ch != ' ' )
                {
                    string text = m_currentTextContent.getText();
                    if (text[text.Length - 1] == ' ') 
                        m_currentTextContent.removeLastChar();
                }
            
            m_currentTextContent.appendChar(ch);
            // A space counts as content only right after an entity or a style tag. Counted
            // characters mark the run visible, update lastValidChar and clear lastTagName.
            if (ch != ' ' || lastTagName == "special" || HTMLStateManager.isStyleTag(lastTagName) )
            {
                newContentSinceLastTag = true;
                m_currentTextContent.doNotIgnore();
                lastValidChar = ch;
                lastTagName = "";
            }
        }

        /// <summary>
        /// Inserts the line breaks and indents that block-level tags imply, testing lastValidChar
        /// to avoid doubled breaks. It is virtual, so subclasses can replace the rules.
        /// </summary>
        protected virtual void processTag(AttributeList tag)
        {
            switch (tag.Name)
            {
                case "li":
                case "div":
                case "center":
                case "table":
                case "ul":
                case "ol":
                case "dl":
                    if (lastValidChar != '\n')
                        addChar('\n');
                    break;
                case "/li":
                case "/ul":
                case "/ol":
                case "/dd":
                case "/dl":
                case "/div":
                case "/table":
                case "/center":
                    // Closing a block adds a blank line (two breaks), but only when this cell
                    // already holds items.
                    if (m_contents.Count > 0 && lastValidChar != '\n')
                    {
                        addChar('\n');
                        addChar('\n');
                    }
                    newContentSinceLastTag = false;
                    break;
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                case "/h1":
                case "/h2":
                case "/h3":
                case "/h4":
                case "/h5":
                case "/h6":
                    // Headings get a single break before and after, only while breaks are enabled
                    // in the current state.
                    if (m_stateManager.getCurrentState().breaksEnabled && lastValidChar != '\n')
                       addChar('\n');
                    newContentSinceLastTag = false;
                    break;
                case "hr":
                case "br":
                case "br/":
                    // br and hr add a break each time, even after another break.
                    if (m_stateManager.getCurrentState().breaksEnabled)
                        addChar('\n');
                    newContentSinceLastTag = false;
                    break;
                case "p":
                case "p/":
                case "/p":
                    if (m_stateManager.getCurrentState().breaksEnabled && lastValidChar != '\n')
                    {
                        addChar('\n');
                        addChar('\n');
                    }
                    break;
                // A definition indents by three spaces. Marking the run not ignored keeps it, even
                // though spaces alone wouldn't.
                case "dd":
                    addChar(' ');
                    addChar(' ');
                    addChar(' ');
                    m_currentTextContent.doNotIgnore();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies one "name:value" style item. A missing value or a number that fails to parse
        /// raises an exception, which is swallowed, so only that item is skipped. Percentages use
        /// the parent's width for left and width, and the parent's height for top and height.
        /// </summary>
        private void processSubAtt(string att)
        {
            try
            {
                char[] charList = new char[1];
                charList[0] = ':';
                String[] allStyles = att.Split(charList);
                switch (allStyles[0].ToLower().Trim())
                {
                    case "top":
                        short top;
                        if (allStyles[1].IndexOf("p") != -1)
                            top = short.Parse(allStyles[1].Substring(0, allStyles[1].IndexOf('p')));
                        else if (allStyles[1].IndexOf("%") != -1)
                            top = (short)((short.Parse(allStyles[1].Substring(0, allStyles[1].IndexOf('%'))) * (m_parent.getHeight())) / 100);
                        else if (allStyles[1].Trim() != "")
                            top = short.Parse(allStyles[1]);
                        else
                            break;

                        m_top = top;
                        // Top and left also preset the running cursor. The positions that count
                        // are set later by the parent through setCursorX/setCursorY, using initial
                        // cursor plus top or left.
                        m_cursorY = top;
                        m_topSpecified = true;
                        break;
                    case "left":
                        short left;
                        if (allStyles[1].IndexOf("p") != -1)
                            left = short.Parse(allStyles[1].Remove(allStyles[1].IndexOf('p'), 2));
                        else if (allStyles[1].IndexOf("%") != -1)
                            left = (short)((short.Parse(allStyles[1].Substring(0, allStyles[1].IndexOf('%'))) * (m_parent.getWidth())) / 100);
                        else if (allStyles[1].Trim() != "")
                            left = short.Parse(allStyles[1]);
                        else
                            break;

                        m_left = left;
                        m_cursorX = left;
                        m_leftSpecified = true;
                        break;
                    case "width":
                        short width;
                        if (allStyles[1].IndexOf("p") != -1)
                            width = short.Parse(allStyles[1].Substring(0, allStyles[1].IndexOf('p')));
                        else if (allStyles[1].IndexOf("%") != -1)
                            width = (short)((short.Parse(allStyles[1].Substring(0, allStyles[1].IndexOf('%'))) * (m_parent.getWidth())) / 100);
                        else if (allStyles[1].Trim() != "")
                        {
                            width = short.Parse(allStyles[1]);
                            // As in the constructor, a bare 100 means the full parent width when
                            // HTML2PDF.ProcessPercents is set.
                            if (width == 100 && HTML2PDF.ProcessPercents)
                                 width = (short) (width * m_parent.getWidth() / 100);
                        }
                        else
                            break;

                        m_width = width;
                        m_widthSpecified = true;
                        break;
                    case "height":
                        short height;
                        if (allStyles[1].IndexOf("p") != -1)
                            height = short.Parse(allStyles[1].Substring(0, allStyles[1].IndexOf('p')));
                        else if (allStyles[1].IndexOf("%") != -1)
                            height = (short)((short.Parse(allStyles[1].Substring(0, allStyles[1].IndexOf('%'))) * (m_parent.getHeight())) / 100);
                        else if (allStyles[1].Trim() != "")
                            height = short.Parse(allStyles[1]);
                        else
                            break;

                        m_height = height;
                        m_heightSpecified = true;
                        break;
                    // Same rule as the align attribute: center or right, otherwise neither, and
                    // alignment is marked specified.
                    case "text-align":
                        if (allStyles[1].ToLower().Trim() == "center")
                        {
                            m_centerAlign = true;
                            m_rightAlign = false;
                        }
                        else if (allStyles[1].ToLower().Trim() == "right")
                        {
                            m_centerAlign = false;
                            m_rightAlign = true;
                        }
                        else
                        {
                            m_centerAlign = false;
                            m_rightAlign = false;
                        }
                        m_alignSpecified = true;
                        break;
                }
            }
            catch (Exception)
            {
                //ignoramos
            }
        }
    }
}
