/*
 * Tracks the stack of currently open HTML tags and turns it into the font colour, face, size,
 * style and line-break setting for text. openTag and closeTag push and pop tag attribute lists and
 * mark the state dirty. getCurrentState then replays every open tag in opening order over a copy
 * of the default state, so inner tags override outer ones, and caches the result until the next
 * change. Tag names, CSS style declarations, font tag attributes and colour names each have their
 * own helper that maps them onto the PDF library's font enums and an integer colour.
 */
using System;
using System.Collections.Generic;
using REFluidPDF2Lib;
using System.Drawing;

namespace ObreZa
{
    class HTMLStateManager
    {
        

        /// <summary>
        /// Open tags in the order they were opened; the last element is the innermost tag.
        /// </summary>
        List<AttributeList> m_tagList;

        /// <summary>
        /// Cached result of the last replay, valid only while m_dirty is false.
        /// </summary>
        HTMLState m_currentState;
        /// <summary>
        /// Starting point for every replay: colour 0, Times, size 12, normal style and breaks
        /// enabled.
        /// </summary>
        HTMLState m_defaultState;

        /// <summary>
        /// Set by every change to m_tagList so that getCurrentState rebuilds the cached state once
        /// per change rather than on every call.
        /// </summary>
        bool m_dirty;

        /// <summary>
        /// Colour applied by an a tag. A replayed tag carrying a link attribute replaces it, and
        /// the value stays even after that tag closes, until another link attribute changes it. A
        /// new manager starts again at blue.
        /// </summary>
        string linkColor = "blue";

        /// <summary>
        /// Starts with no open tags and with dirty set, so the first getCurrentState returns the
        /// default state.
        /// </summary>
        public HTMLStateManager()
        {
            m_tagList = new List<AttributeList>();
            m_dirty = true;

            m_defaultState = new HTMLState();
            m_defaultState.fontColor = 0;
            m_defaultState.fontFace = tagFont.fncTimes;
            m_defaultState.fontSize = 12;
            m_defaultState.fontStyle = tagFontStyle.fsNormal;
            m_defaultState.breaksEnabled = true;

        }

        

        /// <summary>
        /// checks if a tag is one that changes the state but does not act as a container for text
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool isStyleTag(string tag)
        {
            // Both the opening and the closing form of each tag are listed, and the empty name
            // also counts. Names not listed, such as p, table, h1 or nobr, are treated as
            // containers and return false.
            switch (tag)
            {
                case "":
                case "b":
                case "u":
                case "strong":
                case "i":
                case "em":
                case "var":
                case "cite":
                case "tt":
                case "code":
                case "kbd":
                case "samp":
                case "span":
                case "a":
                case "font":
                case "small":
                case "big":
                case "/b":
                case "/u":
                case "/strong":
                case "/i":
                case "/em":
                case "/var":
                case "/cite":
                case "/tt":
                case "/code":
                case "/kbd":
                case "/samp":
                case "/span":
                case "/a":
                case "/font":
                case "/small":
                case "/big":
                    return true;
                
            }

            return false;
        }

        /// <summary>
        /// Builds a manager for a nested context in which only container tags of stateMgr survive.
        /// For an open list of body, b, table the new list holds body and table, so bold from b is
        /// not inherited. linkColor restarts at blue here.
        /// </summary>
        public HTMLStateManager(HTMLStateManager stateMgr)
        {
            
            m_tagList = new List<AttributeList>();
            
            //filter out non-block elements
            foreach (AttributeList tag in stateMgr.m_tagList)
            {
                if (!isStyleTag(tag.Name))
                {
                    m_tagList.Add(tag);
                }
            }            

            m_dirty = true;

            m_defaultState = new HTMLState();
            m_defaultState.fontColor = 0;
            m_defaultState.fontFace = tagFont.fncTimes;
            m_defaultState.fontSize = 12;
            m_defaultState.fontStyle = tagFontStyle.fsNormal;
            m_defaultState.breaksEnabled = true;

        }

        public void openTag(AttributeList tag)
        {
            
            // No checks happen on open; matching is done by name later in closeTag.
            m_tagList.Add(tag);
            m_dirty = true;
        }

        public void closeTag(string tagName)
        {
            // Searching from the end removes the innermost tag with that exact, case-sensitive
            // name, so closing b in the list b, i, b leaves b, i. A name with no open match
            // removes nothing but still marks the state dirty.
            for (int i = m_tagList.Count - 1; i >= 0; i--)
            {
                AttributeList etag = m_tagList[i];
                if (etag.Name.Equals(tagName))
                {
                    m_tagList.Remove(etag);
                    break;
                }
            }
            m_dirty = true;
        }


        public HTMLState getCurrentState()
        {
            if (m_dirty)
            {
                // HTMLState is a struct, so this assignment copies the default and the replay
                // below cannot alter m_defaultState.
                m_currentState = m_defaultState;
                // Replaying from the outermost tag lets inner tags win: with font color=red open
                // and then an a tag, the text takes the link colour.
                for (int i = 0; i < m_tagList.Count; i++)
                {
                    processTag(m_tagList[i]);
                }
                m_dirty = false;
            }
            return m_currentState;
        }

        /// <summary>
        /// Applies one open tag's effect to m_currentState. Bold and italic tags OR their flag into
        /// the style, but headings assign bold outright and clear any italic set by an outer tag,
        /// so an h1 inside i renders bold only.
        /// </summary>
        private void processTag(AttributeList tag)
        {
            
            switch (tag.Name)
            {
                // Only nobr turns breaks off. No case turns them back on, so they stay off for
                // every later tag in the same replay.
                case "nobr":
                    m_currentState.breaksEnabled = false;
                    break;
                case "b":
                case "strong":
                    //bold
                    m_currentState.fontStyle |= tagFontStyle.fsBold;
                    break;
                case "i":
                case "em":
                case "var":
                case "cite":
                    //italic
                    m_currentState.fontStyle |= tagFontStyle.fsItalic;
                    break;
                case "tt":
                case "code":
                case "kbd":
                case "samp":
                    //monospaced
                    m_currentState.fontFace = tagFont.fncCourier;
                    break;
                // small maps to 12 and big to 18 through the keyword table in setFontSize.
                case "small":
                    setFontSize("small");
                    break;
                case "big":
                    setFontSize("large");
                    break;
                case "a":
                    setFontColor(linkColor);
                    break;
                // Headings go through the keyword table from 24 for h1 down to 8 for h6, and h3
                // and h4 give 14 and 12.
                case "h1":
                    setFontSize("x-large");
                    m_currentState.fontStyle = tagFontStyle.fsBold;
                    break;
                case "h2":
                    setFontSize("large");
                    m_currentState.fontStyle = tagFontStyle.fsBold;
                    break;
                case "h3":
                    setFontSize("medium");
                    m_currentState.fontStyle = tagFontStyle.fsBold;
                    break;
                case "h4":
                    setFontSize("small");
                    m_currentState.fontStyle = tagFontStyle.fsBold;
                    break;
                case "h5":
                    setFontSize("x-small");
                    m_currentState.fontStyle = tagFontStyle.fsBold;
                    break;
                case "h6":
                    setFontSize("xx-small");
                    m_currentState.fontStyle = tagFontStyle.fsBold;
                    break;
                case "font":
                    if (tag["face"] != null)
                    {
                        setFont(tag["face"].Value);
                    }
                    if (tag["size"] != null)
                    {
                        // A size containing p, such as 10pt or 12px, is read as a point value.
                        // Anything else, such as 3 or +1, is taken as an HTML font size on the 1
                        // to 7 scale.
                        if (tag["size"].Value.IndexOf("p") != -1)
                        {
                            setFontSize(tag["size"].Value);
                        }
                        else
                        {
                            setOldFontSize(tag["size"].Value);
                        }
                    }
                    if (tag["color"] != null)
                    {
                        setFontColor(tag["color"].Value);
                    }
                    break;
                // Tags not named above, such as p, div, span or body, only have their style and
                // link attributes read. A b or font tag that carries a style attribute has that
                // attribute ignored.
                default:

                    for (int att = 0; att < tag.List.Count; att++)
                    {
                        Attribute attribute = (Attribute)tag.List[att];
                        switch (attribute.Name)
                        {
                            case "style":
                                
                                // A value such as "font-weight: bold; color: red" splits into two
                                // declarations. An empty piece after a trailing semicolon matches
                                // no property and is skipped.
                                string[] subAttList = attribute.Value.Split(';');
                                for (int sub = 0; sub < subAttList.GetLength(0); sub++)
                                {
                                    processSubAtt(subAttList[sub]);
                                }
                                break;
                            case "link":
                                linkColor = attribute.Value;
                                break;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Handles one CSS declaration of the form name: value. The name is lowercased and trimmed
        /// before matching, and only the text between the first and second colon is used as the
        /// value. Unknown properties, and unknown font-style or font-weight values, leave the state
        /// unchanged.
        /// </summary>
        private void processSubAtt(string att)
        {
            
            string[] tokens = att.Split(':');
            string attName = tokens[0];
            switch (attName.ToLower().Trim())
            {
                case "font-style":
                    switch (tokens[1].ToLower().Trim())
                    {
                        case "italic":
                        case "oblique":
                            m_currentState.fontStyle |= tagFontStyle.fsItalic;
                            break;
                        case "normal":
                            // normal clears only the italic flag and keeps any bold.
                            m_currentState.fontStyle &= ~tagFontStyle.fsItalic;
                            break;
                    }
                    break;
                case "font-weight":
                    switch (tokens[1].ToLower().Trim())
                    {
                        case "bold":
                        // Only the keywords bold and bolder set bold; numeric weights such as 700
                        // match nothing.
                        case "bolder":
                            m_currentState.fontStyle |= tagFontStyle.fsBold;
                            break;
                        case "normal":
                            m_currentState.fontStyle &= ~tagFontStyle.fsBold;
                            break;
                    }
                    break;
                case "font-family":
                    setFont(tokens[1]);
                    break;
                case "font-size":
                    setFontSize(tokens[1].Trim());
                    break;
                case "color":
                case "font-color":
                    setFontColor(tokens[1]);
                    break;
            }

        }

        /// <summary>
        /// Turns a colour name or a # hex string into the integer stored in fontColor. The input is
        /// lowercased and trimmed first, so " #FFFFFF" is still caught by the white test below.
        /// </summary>
        private void setFontColor(string color)
        {
            color = color.ToLower().Trim();
            // Only this six-digit spelling of white is caught here. Any other hex string is parsed
            // as it stands, so #ff0000 gives 0xFF0000.
            if (color == "#ffffff")
            {
                //white font sucks
                m_currentState.fontColor = Color.Black.ToArgb();
                
            }
            else if (color.StartsWith("#"))
            {
                // A value that is not hex is taken as black, as an unknown colour name is.
                if (!Int32.TryParse(color.Substring(1), System.Globalization.NumberStyles.HexNumber,
                    null, out m_currentState.fontColor))
                    m_currentState.fontColor = Color.Black.ToArgb();
            }
            else
            {
                // Named colours come from System.Drawing's ToArgb, which includes the alpha byte.
                // The name white is mapped to gray, and any name not listed, including an empty
                // string, falls back to black.
                switch (color)
                {
                    case "black":
                        m_currentState.fontColor = Color.Black.ToArgb();
                        break;
                    case "green":
                        m_currentState.fontColor = Color.Green.ToArgb();
                        break;
                    case "red":
                        m_currentState.fontColor = Color.Red.ToArgb();
                        break;
                    case "blue":
                        m_currentState.fontColor = Color.Blue.ToArgb();
                        break;
                    case "violet":
                        m_currentState.fontColor = Color.Violet.ToArgb();
                        break;
                    case "white":
                        m_currentState.fontColor = Color.Gray.ToArgb();
                        break;
                    case "gray":
                        m_currentState.fontColor = Color.Gray.ToArgb();
                        break;
                    case "gold":
                        m_currentState.fontColor = Color.Gold.ToArgb();
                        break;
                    case "teal":
                        m_currentState.fontColor = Color.Teal.ToArgb();
                        break;
                    case "tan":
                        m_currentState.fontColor = Color.Tan.ToArgb();
                        break;
                    case "thistle":
                        m_currentState.fontColor = Color.Thistle.ToArgb();
                        break;
                    case "steelblue":
                        m_currentState.fontColor = Color.SteelBlue.ToArgb();
                        break;
                    case "yellow":
                        m_currentState.fontColor = Color.Yellow.ToArgb();
                        break;
                    case "turquoise":
                        m_currentState.fontColor = Color.Turquoise.ToArgb();
                        break;
                    case "yellowgreen":
                        m_currentState.fontColor = Color.YellowGreen.ToArgb();
                        break;
                    case "aqua":
                        m_currentState.fontColor = Color.Aqua.ToArgb();
                        break;
                    case "aquamarine":
                        m_currentState.fontColor = Color.Aquamarine.ToArgb();
                        break;
                    case "beige":
                        m_currentState.fontColor = Color.Beige.ToArgb();
                        break;
                    case "blueviolet":
                        m_currentState.fontColor = Color.BlueViolet.ToArgb();
                        break;
                    case "chocolate":
                        m_currentState.fontColor = Color.Chocolate.ToArgb();
                        break;
                    case "cornflowerblue":
                        m_currentState.fontColor = Color.CornflowerBlue.ToArgb();
                        break;
                    case "crimson":
                        m_currentState.fontColor = Color.Crimson.ToArgb();
                        break;
                    case "darkblue":
                        m_currentState.fontColor = Color.DarkBlue.ToArgb();
                        break;
                    case "darkcyan":
                        m_currentState.fontColor = Color.DarkCyan.ToArgb();
                        break;
                    case "darkgray":
                        m_currentState.fontColor = Color.DarkGray.ToArgb();
                        break;
                    case "darkgreen":
                        m_currentState.fontColor = Color.DarkGreen.ToArgb();
                        break;
                    case "darkmagenta":
                        m_currentState.fontColor = Color.DarkMagenta.ToArgb();
                        break;
                    case "darkorange":
                        m_currentState.fontColor = Color.DarkOrange.ToArgb();
                        break;
                    case "orange":
                        m_currentState.fontColor = Color.Orange.ToArgb();
                        break;
                    case "orangered":
                        m_currentState.fontColor = Color.OrangeRed.ToArgb();
                        break;
                   
                    case "olive":
                        m_currentState.fontColor = Color.Olive.ToArgb();
                        break;
                    default:
                        m_currentState.fontColor = Color.Black.ToArgb();
                        break;
                }
            }
        }

        /// <summary>
        /// A number before a p, such as "12pt" or "10.5px", is taken as the size and truncated to a
        /// short, giving 12 and 10; px is not converted. Any other value goes to the keyword table
        /// below.
        /// </summary>
        private void setFontSize(string size)
        {
            
            size = size.ToLower();
            double newSize = 0.0;
            
            // IndexOf > 0 needs at least one character before the p, so a keyword with no p, or a
            // leading p, skips parsing. Text before the p that is not a number makes Double.Parse
            // throw FormatException.
            if (size.IndexOf('p') > 0)
            {
                newSize = Double.Parse(size.Substring(0, size.IndexOf('p')));
            }

            short sizeMe = (short)newSize;
            
            // A zero or negative result, as from "0pt", drops through to the keyword table,
            // matches nothing there and leaves the size unchanged.
            if (sizeMe > 0)
            {
                m_currentState.fontSize = sizeMe;
                
                return;
            }
            
            // larger and smaller are fixed sizes here, 14 and 10, and do not depend on the current
            // size. An unknown keyword leaves fontSize as it was.
            switch (size)
            {
                case "xx-large":
                    m_currentState.fontSize = 36;
                    
                    break;
                case "x-large":
                    m_currentState.fontSize = 24;
                    break;
                case "larger":
                    m_currentState.fontSize = 14;
                    break;
                case "large":
                    m_currentState.fontSize = 18;
                    break;
                case "medium":
                    m_currentState.fontSize = 14;
                    break;
                case "small":
                    m_currentState.fontSize = 12;
                    break;
                case "smaller":
                    m_currentState.fontSize = 10;
                    break;
                case "x-small":
                    m_currentState.fontSize = 10;
                    break;
                case "xx-small":
                    m_currentState.fontSize = 8;
                    break;
            }
        }
        /// <summary>
        /// Maps the HTML font size scale onto the keyword table: 0 gives 8, 1 gives 10, 2 gives 12,
        /// 3 and 4 give 14, 5 gives 18, 6 gives 24 and 7 gives 36. A value that is not a number
        /// makes Double.Parse throw FormatException.
        /// </summary>
        private void setOldFontSize(string size)
        {
            double newSize = Double.Parse(size);
            // A signed size such as +1 or -1 is relative to size 2, whose 12 points are the
            // default text size.
            if (size.Trim().StartsWith("+") || size.Trim().StartsWith("-"))
                newSize += 2;
            // The value is truncated and then clamped. "+1" gives 3 (14), "-1" gives 1 (10), "9"
            // or "+6" gives 7 (36), and 2.9 becomes 2.
            short sizeNum = (short)newSize;
            if (sizeNum > 7)
            {
                sizeNum = 7;
            }

            switch(sizeNum)
            {
                case 7:
                    setFontSize("xx-large");
                    break;
                case 6:
                    setFontSize("x-large");
                    break;
                case 5:
                    setFontSize("large");
                    break;
                case 4:
                    setFontSize("larger");
                    break;
                case 3:
                    setFontSize("medium");
                    break;
                case 2:
                    setFontSize("small");
                    break;
                case 1:
                    setFontSize("x-small");
                    break;
                case 0:
                    setFontSize("xx-small");
                    break;
                // Values below 0, such as "-3" which becomes -1, pass the raw text to setFontSize.
                // That text has no p and matches no keyword, so the size stays unchanged.
                default:
                    setFontSize(size);
                    break;
                    
            }
        }

        /// <summary>
        /// Picks one of three standard faces by substring search in the lowercased family list.
        /// Sans names are checked before serif, so "sans-serif" gives Arial and "monospace" gives
        /// Courier. A family matching none of the names, such as "Georgia", falls back to Times
        /// just as an explicit serif does.
        /// </summary>
        private void setFont(string font)
        {
            font = font.ToLower();
            
            if (font.IndexOf("arial") != -1 || font.IndexOf("helvetica") != -1 ||
                font.IndexOf("sans") != -1 || font.IndexOf("tahoma") != -1 ||
                font.IndexOf("trebuchet") != -1 || font.IndexOf("geneva") != -1 ||
                font.IndexOf("verdana") != -1)
            {
                m_currentState.fontFace = tagFont.fncArial;
            }
            else if (font.IndexOf("mono") != -1 || font.IndexOf("courier") != -1)
            {
                m_currentState.fontFace = tagFont.fncCourier;
            }
            else if (font.IndexOf("times") != -1 || font.IndexOf("serif") != -1)
            {
                m_currentState.fontFace = tagFont.fncTimes;
            }
            else
            {
                m_currentState.fontFace = tagFont.fncTimes;

            }
        }

        /// <summary>
        /// A value type, so each copy made by assignment is independent. fontSize uses the units of
        /// the size tables, with 12 as the default, and breaksEnabled is false only under nobr.
        /// </summary>
        public struct HTMLState
        {
            public int fontColor;
            public short fontSize;
            public tagFont fontFace;
            public tagFontStyle fontStyle;
            public bool breaksEnabled;

            
        }
    }


}
