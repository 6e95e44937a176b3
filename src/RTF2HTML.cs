using System;
using System.Collections.Generic;

namespace ObreZa
{
    /// <summary>
    /// Converts one RTF string to HTML by rewriting m_rtf in place, one step at a time. Each step
    /// works on the output of the steps before it, so the order of calls in Convert matters. The
    /// font and color tables are filled in the constructor, before Convert cuts away the header
    /// that holds \fonttbl and \colortbl.
    /// </summary>
    class RTF2HTML
    {
        // rtf to convert. 
        private string m_rtf;
        // table of fonts. 
        private Dictionary<int,string> m_fontTable;
        // table of colors. 
        private Dictionary<int,string> m_colorTable;
        // constructor 
        public RTF2HTML(string rtf)
        {
            // set rtf.
            m_rtf = rtf;

            // create font table. 
            m_fontTable = new Dictionary<int, string>();
            // read font table. 
            readFontTable();

            // create color table .
            m_colorTable = new Dictionary<int, string>();
            // set first entry of color table to black. 
            m_colorTable.Add(0, "#000000");
            // read color table. 
            readColorTable();
        }
        // convert method of RTF2HTML class. tile the progress occur here. 
        public string Convert()
        {         
            //replace '<' to "&lt" and '>' to "&gt" in rtf. if rtf has '<' or '>', hmtl viewer confuse when read hmtl. 
            m_rtf = m_rtf.Replace("<", "&lt;");
            // Escaping runs first, so any '<' or '>' in the result comes from tags the converter
            // inserts. Later searches for "<tr>", "<td>" and "<font ..." cannot match document
            // text.
            m_rtf = m_rtf.Replace(">", "&gt;");

            // technical - set progress 2. 
            ConvProgressEventArgs e = new ConvProgressEventArgs(2);
            // generate event(progress change). this event informed the changed progress. 
            ConvProgressEvent.OnConvProgressEvent(e);

            // count of '{' and '}'
            int count = 0;
            // literal array of '{','}' 
            char[] braket = {'{','}'};
            // set index. -> position at '{' or '}' . 
            int index = m_rtf.IndexOfAny(braket);
            // while index is not -1. most of rtf has braket. 
            while (index != -1)
            {
                // set tmp char '{' or '}'. 
                char tmpch = m_rtf[index];
			    // is it '{' 
                if (tmpch == '{')
                {
                    // up count. 
                    count++;
                }
                else
                {
                    // down count. 
                    count--;
                }
                // '{' or '}' prefixed '\' ?  '\' is escape charactor. 
                if(index > 0 && m_rtf[index-1] == '\\')
                {
                    // An escaped brace is a literal character, not a group delimiter, so the
                    // change made to count just above is undone here.
                    if(tmpch == '{')
                        count--;
                    else
                        count++;

                    // remove '\' and the bracket. 
                    m_rtf = m_rtf.Remove(index - 1, 2);
                    // set index to the removed '\', where the entity goes. 
                    index -= 1;
                    // Each escaped brace is replaced by a numeric entity. Example: in "a\{b" the
                    // '{' is at 2, so removing two characters from 1 gives "ab", index becomes 1,
                    // and inserting "&#123;" gives "a&#123;b". Index + 5 then lands on the ';'.
                    // Entities hold no braces, so every later step that counts braces (removepict,
                    // font tags, closeTag, clearAllRTFTags) sees only group braces.
                    if(tmpch == '{')
                    {
                        // replace "&#123;". 
                        m_rtf = m_rtf.Insert(index, "&#123;");
                    }
                    else
                    {
                        // replace "&#125;". 
                        m_rtf = m_rtf.Insert(index, "&#125;");
                    }
                    // set index to the last charactor of the added str(+ 5). 
                    index += 5;
                }
                // Count reaches zero when the group opened by the first '{' closes, and everything
                // after its '}' is cut. For example, "{\rtf1 x} tail" becomes "{\rtf1 x}". If the
                // braces never balance, nothing is cut.
                if(count == 0)
                {
                    // remove anything(char) behind '}'.  
                    m_rtf = m_rtf.Remove(index + 1, m_rtf.Length - index - 1);
                    break;
                }
                // After an entity is inserted, index sits on its ';', so the search resumes just
                // past the entity.
                index = m_rtf.IndexOfAny(braket, index +1);
            }
            // set \pard as front of rtf. 
            // this is to prepare for the \viewkind in SAND data. 
            index = m_rtf.IndexOf("\\viewkind");
            // Everything before \viewkind, or before the first \pard when there is no \viewkind,
            // is dropped, including \fonttbl and \colortbl. The tables therefore have to be read
            // before this cut, as the constructor does.
            if (index == -1)
                // if rtf don't have viewkind, then set position before pard. 
                index = m_rtf.IndexOf("\\pard");

            // remove from pos 0 to index(pos at \viewind or \pard). if rtf has neither, remove nothing. 
            if (index != -1)
                m_rtf = m_rtf.Remove(0, index);

            // technical - set progress 2. 
            e = new ConvProgressEventArgs(2);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // remove \pict(picture in rtf zip). 
            removepict();

            // technical - set progress 5. 
            e = new ConvProgressEventArgs(5);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // preprocess for table. actually preprocess for font. 
            preProcessTableTags();

            // technical - set progress 8. 
            e = new ConvProgressEventArgs(8);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // progress about font tags. 
            // those tags are for color, face, stlye and size of font in hmtl. 
            processFontTags();

            // technical - set progress 12. 
            e = new ConvProgressEventArgs(12);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // replace special charactor to hmtl tag or another charactor. 
            // ex) "\'" to '' (two ') 
            replaceKeywords();

            // technical - set progress 15. 
            e = new ConvProgressEventArgs(15);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // replace "\par" to "<br>" in rtf. 
            replaceTag("par", "<br>");

            // replace "\tab" to "\nbsp"*5 in rtf.
            replaceTag("tab", "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");

            // replace "\n" to "<br>" in rtf.
            replaceTag("\n", "<br>",true);

            // replace "~" to "&nbsp;" in rtf.
            replaceTag("~", "&nbsp;");

            // technical - set progress 17. 
            e = new ConvProgressEventArgs(17);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // post process about table. actually post process about font. 
            postProcessTableTags();

            // technical - set progress 20. 
            e = new ConvProgressEventArgs(20);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // process justification(align) about hmtl tag and rtf tag. 
            processJustification();

            // technical - set progress 23. 
            e = new ConvProgressEventArgs(23);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // remove "\pard\intbl". 
            m_rtf = m_rtf.Replace("\\pard\\intbl" , "");
            // replace "\pard" to "<br>" in rtf. 
            replaceTag("pard", "<br>");

            // clear all rtf tag. cannot remain any rtf tag. 
            clearAllRTFTags();

            // technical - set progress 25. 
            e = new ConvProgressEventArgs(25);
            // generate event(progress change). 
            ConvProgressEvent.OnConvProgressEvent(e);

            // wrap up entire text with hmtl tag. 
            m_rtf = "<html><body>" + m_rtf + "</body></html>";
            return m_rtf;
        }

        // remove to pict tag(picture) in rtf. 
        private void removepict()
        {
            // index about pict. 
            int pindex = 0;
            // index value of '}' about pict tag.  
            int lastindex = 0;
            // find index of pict tag. 
            pindex = m_rtf.IndexOf("{\\pict");
            // while picture found.
            while (pindex != -1)
            {
                // find last '}' about each pic tag, counting the nested groups like {\*\blipuid ...}. 
                int bracketcount = 0;
                // bracketcount starts at 0, and the first character read is the '{' of "{\pict",
                // so the loop stops at the '}' that closes the picture group, past any nested
                // groups inside it. Escaped braces are already entities by now, so every brace
                // here is a group brace. If the group never closes, indexing runs past the end and
                // throws IndexOutOfRangeException.
                for (lastindex = pindex; ; lastindex++)
                {
                    if (m_rtf[lastindex] == '{')
                        bracketcount++;
                    else if (m_rtf[lastindex] == '}' && --bracketcount == 0)
                        break;
                }
                // remove pict tag. 
                m_rtf = m_rtf.Remove(pindex, lastindex - pindex + 1);
                // find next pict. 
                pindex = m_rtf.IndexOf("{\\pict");
            }
        }
        // preprocess about table. mainly replace tag. 
        private void preProcessTableTags()
        {
            // replace "\row" to "</td></tr>" in rtf. 
            replaceTag("row", "</td></tr>");
            // replace "\trowd" to "<tr><td>" in rtf. 
            replaceTag("trowd", "<tr><td>");
            // replace "\cell" to "&nbsp</td><td>" in rtf. 
            replaceTag("cell", "&nbsp;</td><td>");
        }
        // postprocess about table. 
        private void postProcessTableTags()
        {
            // set index of "<tr>" in rtf. 
            int index = m_rtf.IndexOf("<tr>");
            // infomation about cell. 
            List<short> CellWidths;
            // end position of td. 
            int endtd;
            // index about cellx. 
            int cellindex;
            // string about cell. 
            string celxval;
            // index about end position of tr.
            int endtr;
            // index about start position of td.
            int tdpos;
            // temporary value. 
            int width;
            // index of current cell. 
            int cellcount;
            // while index is not -1. it means while cell exist. 
            while (index != -1)
            {
                // rtf's database about cell is differ.  
                // once cell situation is that two tr and td in rtf. 
                // so, it adjust to resemble other situation . 
                if ((index - m_rtf.LastIndexOf("</tr>",index)) > 8)
                {
                    // A "<tr>" starts a new table when the last "</tr>" before it is more than 8
                    // characters back. When there is no earlier "</tr>", this holds once the row
                    // is at position 8 or later. Rows written as "</tr><tr>" are 5 apart, so they
                    // stay in one table.
                    m_rtf = m_rtf.Insert(index, "<table>");
                    // Adding 7, the length of "<table>", puts index back on the same "<tr>" for
                    // the width pass. The \cellx words still exist here because replaceTag("cell")
                    // skips words followed by a letter. \cellxN is the cell's right edge in twips;
                    // dividing by 20 gives points, and each td width is its edge minus the
                    // previous edge. So \cellx1440\cellx4320 gives widths 72 and 144.
                    index += 7;
                }
                // generate cell information(database of cell). 
                CellWidths = new List<short>();

                // find </td> in rtf. 
                endtd = m_rtf.IndexOf("</td>",index);
                // find "\cellx" in rtf. 
                cellindex = m_rtf.IndexOf("\\cellx",index);
                // while cellindex is smaller than endtd. other words, cell is exist. 
                while(cellindex < endtd && cellindex != -1)
                {
                    // clear "" as temporary value. 
                    celxval = "";
                    // while value at (cellindex +6) is digit(number).
                    for (;char.IsDigit(m_rtf[cellindex +6]);cellindex++)
                    {
                        // add m_rtf[cellindex +6] in celxval. (number) 
                        celxval += m_rtf[cellindex +6];
                    }
                    // add value into cell(database) 
                    CellWidths.Add((short)(int.Parse(celxval, System.Globalization.NumberFormatInfo.InvariantInfo) /20));
                    // find next "\cellx" begin at cellindex. 
                    cellindex = m_rtf.IndexOf("\\cellx",cellindex);
                }
                // if CellWidths is bigger than 0.  
                if (CellWidths.Count > 0)
                {
                    // find "</tr>" begin at index. 
                    endtr = m_rtf.IndexOf("</tr>",index);
                    // find "<td>" begin at index. 
                    tdpos = m_rtf.IndexOf("<td>", index);
                    // clear cell count. 
                    cellcount = 0;
                    // while tdpos exist in right range. 
                    while (tdpos < endtr && tdpos != -1)
                    {
                        // width of first cell is its right edge, others are the difference to the previous edge.  
                        width = cellcount == 0 ? CellWidths[cellcount] : CellWidths[cellcount] - CellWidths[cellcount-1];
                        // insert " width=\"" + width + "\"". (ex : "<td width=\"300\">") 
                        m_rtf = m_rtf.Insert(tdpos + 3, " width=\"" + width + "\"");
                        // increase cell count. 
                        cellcount++;
                        // if cell count reaches celwidths.count. break. 
                        if (cellcount >= CellWidths.Count)
                            break;
                        // find next tdpos begin next position of previous tdpos. 
                        tdpos = m_rtf.IndexOf("<td>", tdpos + 1);
                    }
                }
                // find next index begin next position of previous index. 
                index = m_rtf.IndexOf("<tr>", index+1);
            }
            // a little diffrence from behind genaration. 
            // when generate beginning, variable name is index. 
            // this is workd same. but difference variable naming. 
            int htmlIndex = m_rtf.IndexOf("</tr>");
            // while exist to "</tr>". 
            while (htmlIndex != -1)
            {
                // adjust the database of cell. plus (m_str.indexOf("<tr>") - htmlIndex) is abs value over  8.  
                if (System.Math.Abs(m_rtf.IndexOf("<tr>", htmlIndex) - htmlIndex) > 8)
                {
                    // insert text - insert(htmlIndex +5(length of "</tr>"), "</table>");
                    m_rtf = m_rtf.Insert(htmlIndex + 5, "</table>");
                    // increase index - (+5 + 8). 
                    htmlIndex += 13;
                   
                    // index s about font tag. 
                    int tindex;
                    // if exist "font color" begin at htmlIndex. 
                    tindex = m_rtf.LastIndexOf("<font color=", htmlIndex);
                    // exist "font color". 
                    if (tindex != -1)
                    {
                        // insert m_rtf.IndexOf(">", tindex) - tindex + 1 - to match grammar of hmtl. 
                        m_rtf = m_rtf.Insert(htmlIndex, m_rtf.Substring(tindex, m_rtf.IndexOf(">", tindex) - tindex + 1));
                        // insert "</font>" begin at htmlIndex. - to match grammar of hmtl. 
                        m_rtf = m_rtf.Insert(m_rtf.LastIndexOf("<table>", htmlIndex), "</font>");
                        // plus length of "</font>" - 7. 
                        htmlIndex += 7;
                    }
                    // if "font size" is exist find begin at htmlIndex. 
                    tindex = m_rtf.LastIndexOf("<font size=", htmlIndex);
                    // exist "font size". 
                    if (tindex != -1)
                    {
                        // insert m_rtf.IndexOf(">", tindex) - tindex + 1 - to match grammar of hmtl. 
                        m_rtf = m_rtf.Insert(htmlIndex, m_rtf.Substring(tindex, m_rtf.IndexOf(">", tindex) - tindex + 1));
                        // insert "</font>" begin at htmlIndex. - to match grammar of hmtl. 
                        m_rtf = m_rtf.Insert(m_rtf.LastIndexOf("<table>", htmlIndex), "</font>");
                        // plus length of "</font>" - 7. 
                        htmlIndex += 7;
                    }
                    // if "font face" is exist find begin at htmlIndex. 
                    tindex = m_rtf.LastIndexOf("<font face=", htmlIndex);
                    // exist "font face". 
                    if (tindex != -1)
                    {
                        // insert m_rtf.IndexOf(">", tindex) - tindex + 1 - to match grammar of hmtl. 
                        m_rtf = m_rtf.Insert(htmlIndex, m_rtf.Substring(tindex, m_rtf.IndexOf(">", tindex) - tindex + 1));
                        // insert "</font>" begin at htmlIndex. - to match grammar of hmtl. 
                        m_rtf = m_rtf.Insert(m_rtf.LastIndexOf("<table>", htmlIndex), "</font>");
                        // plus length of "</font>" - 7. 
                        htmlIndex += 7;
                    }
                }
                // next htmlIndex is next position of previous htmlIndex. (find end tr) 
                htmlIndex = m_rtf.IndexOf("</tr>", htmlIndex + 1);
            }
            // tdIndex is in the td tag. find begin "<td"; 
            int tdIndex = m_rtf.IndexOf("<td");
            // while tdIndex is not -1 
            while (tdIndex != -1)
            {
                // add tdIndex position. - find ">" and tdIndex set to ">" posiotn + 1. 
                tdIndex = m_rtf.IndexOf(">", tdIndex) + 1;
                // index s about font tag. 
                int tindex;
                // find begin "<font color=" at tdIndex. 
                tindex = m_rtf.LastIndexOf("<font color=", tdIndex);
                // exist. 
                if (tindex != -1)
                {
                    // insert m_rtf.IndexOf(">", tindex) - tindex + 1 - to match grammar of hmtl. 
                    m_rtf = m_rtf.Insert(tdIndex, m_rtf.Substring(tindex, m_rtf.IndexOf(">", tindex) - tindex + 1));
                    // insert "</font>" begin at htmlIndex. - to match grammar of hmtl. 
                    m_rtf = m_rtf.Insert(m_rtf.IndexOf("</td>", tdIndex), "</font>");
                }
                // find begin "<font size=" at tdIndex.
                tindex = m_rtf.LastIndexOf("<font size=", tdIndex);
                // exist.
                if (tindex != -1)
                {
                    // insert m_rtf.IndexOf(">", tindex) - tindex + 1 - to match grammar of hmtl. 
                    m_rtf = m_rtf.Insert(tdIndex, m_rtf.Substring(tindex, m_rtf.IndexOf(">", tindex) - tindex + 1));
                    // insert "</font>" begin at htmlIndex. - to match grammar of hmtl. 
                    m_rtf = m_rtf.Insert(m_rtf.IndexOf("</td>", tdIndex), "</font>");
                }
                // find begin "<font face=" at tdIndex.
                tindex = m_rtf.LastIndexOf("<font face=", tdIndex);
                // exist.
                if (tindex != -1)
                {
                    // insert m_rtf.IndexOf(">", tindex) - tindex + 1 - to match grammar of hmtl. 
                    m_rtf = m_rtf.Insert(tdIndex, m_rtf.Substring(tindex, m_rtf.IndexOf(">", tindex) - tindex + 1));
                    // insert "</font>" begin at htmlIndex. - to match grammar of hmtl. 
                    m_rtf = m_rtf.Insert(m_rtf.IndexOf("</td>", tdIndex), "</font>");
                }
                // tdIndex begin behind former tdIndex  
                tdIndex = m_rtf.IndexOf("<td", tdIndex + 1);
            }
        }

        // read the color table in the rtf data. 
        private void readColorTable()
        {
            // first position of /colortbl. 
            int tindex = m_rtf.IndexOf("\\colortbl");
            // index value of table. default value is 0.
            int table = 0;
            // if /colortbl is exist in the rtf. 
            if (tindex != -1)
            {
                // find "\red" begin from rtf+tindex position. 
                int objindex = m_rtf.IndexOf("\\red", tindex);
                // while value of objindex is not -1. 
                while (objindex != -1)
                {
                    // red to "00"(default). 
                    string red = "00";
                    // green to "00"(default). 
                    string green = "00";
                    // blue to "00"(default). 
                    string blue = "00";
                    // table = table + 1; 
                    table++;
                    // length of \red is 4. set 4.
                    int tmpindex = 4;
                    // while chracter begin (objindex + tmpindex) is digit(number). 
                    for (; char.IsNumber(m_rtf.Substring(objindex + tmpindex, 1)[0]); tmpindex++) { }
                    // greater than default index(4). now tmpindex is the position of non-digit character. 
                    if (tmpindex > 4)
                    {
                        // get color in rtf begin at position (objindex + 4) to (tmpindex - 4). format x2(two charactor for 1byte. ex) 00, AA, 0F ..... 
                        red = string.Format("{0:X2}", int.Parse(m_rtf.Substring(objindex + 4, tmpindex - 4)));
                    }
                    // find "\green" begin at objindex. 
                    objindex = m_rtf.IndexOf("\\green", objindex);
                    // if not -1.  
                    if (objindex != -1)
                    {
                        // same as red set to tmpindex 6 that length of "\green  
                        tmpindex = 6;
                        // while value at (objindex + tmpindex) is number. 
                        for (; char.IsNumber(m_rtf.Substring(objindex + tmpindex, 1)[0]); tmpindex++) { }
                        // greater than default index(6). now tmpindex is the position of non-digit character. 
                        if (tmpindex > 6)
                            // get color in rtf begin at position (objindex + 6) to (tmpindex - 6). format x2(two charactor for 1byte. ex) 00, AA, 0F ..... 
                            green = string.Format("{0:X2}", int.Parse(m_rtf.Substring(objindex + 6, tmpindex - 6)));
                    }
                    // find "\blue" begin at objindex. 
                    objindex = m_rtf.IndexOf("\\blue", objindex);
                    // if not -1.  
                    if (objindex != -1)
                    {
                        // same as red set to tmpindex 5 that length of "\blue 
                        tmpindex = 5;
                        // while value at (objindex + tmpindex) is number. 
                        for (; char.IsNumber(m_rtf.Substring(objindex + tmpindex, 1)[0]); tmpindex++) { }
                        // greater than default index(5). now tmpindex is the position of non-digit character. 
                        if (tmpindex > 5)
                            // get color in rtf begin at position (objindex + 5) to (tmpindex - 5). format x2(two charactor for 1byte. ex) 00, AA, 0F ..... 
                            blue = string.Format("{0:X2}", int.Parse(m_rtf.Substring(objindex + 5, tmpindex - 5)));
                    }
                    // add info about color in the rtf to m_colorTable.  
                    m_colorTable.Add(table, "#" + red + green + blue);

                    // find "\red" begin at posiiton of objindex + 1. 
                    objindex = m_rtf.IndexOf("\\red", objindex + 1);
                }
            }
        }

        // reas font in the rtf data. 
        private void readFontTable()
        {
            // first position of /fonttbl. 
            int findex = m_rtf.IndexOf("\\fonttbl");
            // if /fonttbl exists in the rtf. 
            if (findex != -1)
            {
                // set last braket as index of '{'
                int lastbraket = findex;
                // set bracket like above. 
                int bracketcount = 0;
                // literal array '}', '{', '\' 
                char[] tokens = { '{', '}', '\\' };
                // find index of '}', '{', '\' in rtf. 
                findex = m_rtf.IndexOfAny(tokens, findex);
                // while index is not -1. 
                while (findex != -1)
                {
                    // if charactor is '{' or '\' 
                    if (m_rtf[findex] == '{' || m_rtf[findex] == '\\')
                    {
                        // if charactor is '{'. 
                        if (m_rtf[findex] == '{')
                        {
                            // up bracket count. 
                            bracketcount++;
                        }
                        // set lastbracket to start position of \f tag 
                        lastbraket = m_rtf.IndexOf("\\f", findex);
                        // if value of index is not -1. 
                        if (lastbraket != -1)
                        {
                            // calculate the length of number string behind \fxx. 
                            int tmpindex = 2;
                            // while value in the position of \fxx is number. 
                            for (; char.IsNumber(m_rtf.Substring(lastbraket + tmpindex, 1)[0]); tmpindex++) { }
                            // if length of number is bigger than 2 that of "\fx" 
                            if (tmpindex > 2)
                            {
                                // get number from behind "\f". 
                                int findex1 = int.Parse(m_rtf.Substring(lastbraket+2, tmpindex-2));
                                // set lastbraket to blank pos(" "). it means end position of \fx tag. 
                                lastbraket = m_rtf.IndexOf(" ",lastbraket);
                                // set position of '}'. 
                                int tmpindex1 = m_rtf.IndexOf("}", lastbraket);
                                // set findex. other words, find ';' begin in the lastbracket position. 
                                findex = m_rtf.IndexOf(";", lastbraket);
                                // location for parsing. 
                                if (tmpindex1 != -1 && tmpindex1 > lastbraket && tmpindex1 < findex)
                                {
                                    // The name runs from just after the first space past \fN up to
                                    // ';'. If a '}' sits between that space and the ';', as after
                                    // a nested group like {\*\panose ...}, the name starts after
                                    // that '}' instead and keeps any space that follows it. For
                                    // "{\f0\fnil Arial;}" the name is "Arial". A font number that
                                    // appears twice makes Dictionary.Add throw ArgumentException.
                                    lastbraket = tmpindex1;
                                }
                                // get string of font tag in rtf. (begin lastbraket +1 to findex - lastbraket -1 ) 
                                string font = m_rtf.Substring(lastbraket+1, findex - lastbraket-1);
                                // add number and font name in m_fontTable.  
                                m_fontTable.Add(findex1, font);
                            }
                        }
                    }
                    else
                    {
                        // if charactor is not '{' (charactor is '}') 
                        bracketcount--;
                    }
                    // Match the number of brackets. mehanisms. 
                    if (bracketcount < 0)
                    {
                        // The scan starts inside the \fonttbl group, whose '{' lies before the
                        // start position. The '}' that closes that group drives the count below
                        // zero, and the scan ends there, so later \fN words in the body are not
                        // read as font entries.
                        return;
                    }
                    // find. 
                    findex = m_rtf.IndexOfAny(tokens, findex + 1);
                }
            }
        }

        // replace special character tag in rtf.
        private void replaceKeywords()
        {
            // improve keyword and replace tag. 
            // replace "\bullet " to "&#149;" because "\bullet " in rtf is "*" in htmml. 
            replaceTag("bullet", "&#149;", true);
            // replace "\endash " to "&#150;" because "\endash " in rtf is "-" in html. 
            replaceTag("endash", "&#150;", true);
            // replace "\emdash " to "&#151;" because "\emdash " in rtf is "--" in html. 
            replaceTag("emdash", "&#151;", true);
            // replace "\lquote " to "&#145;" because "\lquote " in rtf is "'" in html. 
            replaceTag("lquote", "&#145;", true);
            // replace "\rquote " to "&#146;" because "\rquote " in rtf is "'" in html. 
            replaceTag("rquote", "&#146;", true);
            // replace "\ldblquote " to "&#147;" because "\ldblquote " in rtf is "'" in html. 
            replaceTag("ldblquote", "&#147;", true);
            // replace "\rdblquote " to "&#148;" because "\rdblquote " in rtf is "'" in html. 
            replaceTag("rdblquote", "&#148;", true);
            // index of "\u" in rtf. 
            int index = m_rtf.IndexOf("\\u");
            // while value of index is not -1. 
            while (index != -1)
            {
                // length of "\u" is 2. 
                int tindex = 2;
                // if value of position of \u is number. 
                for (; char.IsNumber(m_rtf.Substring(index + tindex, 1)[0]); tindex++) { }
                // if tindex is greater than 2. 
                if (tindex > 2)
                {
                    // parse integer from number begin position of index + "\u" to tindex -2. 
                    int digit = int.Parse(m_rtf.Substring(index+2,tindex-2));
                    // replace index +1 to tindex -1 in rtf to index + 1 to tindex -1 + 1. 
                    replaceTag(m_rtf.Substring(index+1,tindex-1),"&#" + digit + ";",true);
                }
                // get next "\u" in rtf to index + tindex. 
                index = m_rtf.IndexOf("\\u",index+tindex);
            }
            
            // get "\'" in rtf to index.  
            index = m_rtf.IndexOf("\\'");
            // while value of index is not -1. 
            while (index != -1)
            {
                // get value from position of index +2 to +2 get only 2 charactor. ex) 00, 1F, AA ..... 
                // format NumberStyles.AllowHexSpecifier mean represent that the charactor is hex style. 
                int digit = int.Parse(m_rtf.Substring(index + 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                // replace index +1 to tindex -1 in rtf to index + 1 to +3. 
                replaceTag(m_rtf.Substring(index + 1, 3), "&#" + digit + ";", true);
                // get next "\'" in rtf to index. 
                index = m_rtf.IndexOf("\\'");
            }
        }
        // replace the tag given as parameter.  
        private void replaceTag(string org, string rep)
        {
            // The original method is that don't have forcibly option and closeTag option. 
            // to overload this method. 
            replaceTag(org, rep, false, "");
        }
        // replace the tag given as parameter.  
        private void replaceTag(string org, string rep,bool force)
        {
            // related replaceTag above. 
            replaceTag(org, rep, force, "");
        }
        // realy replace method. 
        private void replaceTag(string org, string rep, bool force, string closeTag)
        {
            // if user selected forcibly option as true. 
            // this option mean that setting cannot select whether condition. former setting is no whether situation. 
            if (force)
            {
                // replace. 
                m_rtf = m_rtf.Replace("\\" + org + " ", rep);
                // The spaced form is replaced first, so a space that only ends the control word is
                // removed along with it; in the reverse order the bare form would match first and
                // leave that space behind. The next character is not checked, so any control word
                // that begins with org is rewritten too. For org "\n", the match is a backslash
                // followed by a line break.
                m_rtf = m_rtf.Replace("\\" + org, rep);
            }
            else
            {
                // first index in \org 
                int index = m_rtf.IndexOf("\\" + org);
                // while index is not -1. 
                while (index != -1)
                {
                    // the character right after org. 
                    char nextChar = m_rtf[index + org.Length + 1];
                    // if last charactor is not character. 
                    if (!char.IsLetterOrDigit(nextChar))
                    {
                        // remove org to past character (length(org) + "\\" + last charactor). 
                        m_rtf = m_rtf.Remove(index, org.Length + 2);
                        // insert rep tag. 
                        m_rtf = m_rtf.Insert(index, rep + nextChar);
                        // if closeTag is not blank. 
                        if (closeTag != "")
                        {
                            // set literal array of '}', '{'. 
                            char[] braket = { '{', '}' };
                            // set brakcetcount to matching for compare bracket. 
                            int bracketcount = 1;
                            // set tmpos posiotn of rtf end + 1
                            int tmpindex = index + 1;
                            // find index about "{" or "}" begin as tmpindex in rtf. 
                            tmpindex = m_rtf.IndexOfAny(braket,tmpindex);
                            // while tmpindex is not -1. 
                            while (tmpindex != -1)
                            {
                                // if value in the tmpindex is '}'. 
                                if (m_rtf[tmpindex] == '}')
                                {
                                       // decrease. 
                                    bracketcount--;
                                }
                                else
                                {
                                    // increase. 
                                    bracketcount++;
                                }
                                // if bracketcount is 0, insert closeTag. 
                                if (bracketcount == 0)
                                {
                                    // In the non-forced path, the character after org must not be
                                    // a letter or digit, and that character is put back after rep.
                                    // So "\par x" becomes "<br> x", while "\pard" is left alone
                                    // for org "par". closeTag goes before the '}' that ends the
                                    // group holding the word. The count starts at 1 because
                                    // scanning begins inside that group, so "{\b bold} x" becomes
                                    // "{<b> bold</b>} x". With no closing brace, no closeTag is
                                    // added.
                                    m_rtf = m_rtf.Insert(tmpindex, closeTag);
                                    break;
                                }
                                // next tmpindex for next token. other words find ("{" or "}"). 
                                tmpindex = m_rtf.IndexOfAny(braket, tmpindex + 1);
                            }
                        }
                    }
                    // next index of tag tag. 
                    index = m_rtf.IndexOf("\\" + org, index + 1);
                }
            }
        }
        // Remains in part that cannot change tag in rtf is removed. 
        private void clearAllRTFTags()
        {
            // set index. 
            int index = 0;
            // RemoveFirstindex meas "{\*". 
            int RemoveFirstindex = 0;
            // Removelastindex meas "{\*". plus value "{" count plus value "}" count. 
            int Removelastindex = 0;
            // set Bracket count to 1. 
            int bracketcount = 1;
            // literal array of '}', '{'. 
            char[] tokens = {'{','}'};
            // about "{\*" RemoveFirstindex. 
            RemoveFirstindex = m_rtf.IndexOf("{\\*");
            // set index.  
            index = RemoveFirstindex;
            // while index is not -1. 
            while (index != -1)
            {
                // find there is '}' or '{' from index +1. 
                index = m_rtf.IndexOfAny(tokens, index + 1);
                // if there isn't find '{' or '}'. 
                if (index == -1)
                {
                    // A {\* group that never closes is left in place. The brace pass below still
                    // removes its braces, and the backslash pass removes its control words, so
                    // only its plain text remains.
                    break;
                }
                // if "{" or "}" is "{" 
                if (m_rtf[index] == '{')
                {
                    bracketcount++;
                }
                else
                {
                    bracketcount--;
                }
                // bracketcount == 0 mean the "{" stop index. this mean closing "{\*   }  " set.  
                if (bracketcount == 0)
                {
                    // set Removelastindex to index. 
                    Removelastindex = index;
                    // remove literal that define by closing "{\*     }"  set. 
                    m_rtf = m_rtf.Remove(RemoveFirstindex, Removelastindex - RemoveFirstindex + 1);
                    // set next RemoveFirstindex position of "{\*". 
                    RemoveFirstindex = m_rtf.IndexOf("{\\*");
                    // index set to RemoveFirstindex. 
                    index = RemoveFirstindex;
                    // set Removelastindex 0 for next Removelastindex. 
                    Removelastindex = 0;
                    // set bracket count to 1 for next bracket count. 
                    bracketcount = 1;
                }
                else
                {
                    // set index to last index of match '}' and '{' for resume. 
                    index = m_rtf.IndexOfAny(tokens,index);
                }
            }
            // set previous index to index double check. 
            index = m_rtf.IndexOfAny(tokens);
            // Match bracket to '\'. 
            while (index != -1)
            {
                // if correct '{' or '}'. remove difference bracket that have '\' of front. (escape char of rtf) 
                if (index > 1 && m_rtf[index - 1] != '\\')
                {
                    // remove literal that is ('{' or '}'. 
                    m_rtf = m_rtf.Remove(index, 1);
                    // index is index - 1 for the position of  the currect '{' or '}'. 
                    index--;
                }
                // if incorrect '{' or '}'. remove difference bracket that do not have '\' of front. (escape char of rtf) 
                else if (index > 1 && m_rtf[index - 1] == '\\')
                {
                    // this is the characore that cannot appear in rtf. 
                    // last index is index in '{' or '}'.
                    m_rtf = m_rtf.Remove(index - 1, 1);
                    // index is index + 1 for the position of  the currect '{' or '}'. 
                    index ++;
                }
                // A brace at position 0 falls outside both branches above, so it is removed here.
                if (index < 1)
                    m_rtf = m_rtf.Remove(index, 1);
                // find next index to index + 1, begin the position of '{' or '}' . 
                index = m_rtf.IndexOfAny(tokens, index + 1);
            }
            // set 0 to index and Removelastindex. 
            index = 0;
            // This last pass removes each remaining backslash together with the control word after
            // it. Letters, digits and '-' count as part of the word, and the delimiter is kept, so
            // "\li-360 x" becomes " x". A backslash at the very end of the text is treated as if a
            // blank follows it.
            Removelastindex = 0;
            // not work this method. catch execption. 
            try
            {
                // first index of '\' in rtf. 
                index = m_rtf.IndexOf('\\');
                // set tmpindex 1 as length of '\'. 
                int tmpindex = 1;
                // while previous index is not -1. 
                while (index != -1)
                {
                    // get literal behind by '\'. the end of rtf ends the tag word like a blank. 
                    char tempchar = index + tmpindex < m_rtf.Length ? m_rtf[index+tmpindex] : ' ';
                    // until meet not a character. 
                    if (!(char.IsLetterOrDigit(tempchar)) && tempchar != '-')
                    {
                        // remove '\' and the tag word. 
                        m_rtf = m_rtf.Remove(index, tmpindex);
                        // find next '\' begin in index to next position of index. 
                        index = m_rtf.IndexOf('\\', index);
                        // reset tmpindex 1 
                        tmpindex = 1;
                    }
                    else
                    {
                        // if behind charactor is idigit or character, up length of tag. 
                        tmpindex++;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        // process font tags as re-set font size, style, face and color. 
        private void processFontTags()
        {
            // process rtf's font size tag. 
            processFontSizes();
            // process rtf's font face tag. 
            processFontFaces();
            // process rtf's font color tag. 
            processFontColors();
            // process rtf's font style tag. 
            processFontStyles();
        }
        // process rtf's font align tag. 
        private void processJustification()
        {
            // find "\qc" index. 
            int tempindex = m_rtf.IndexOf("\\qc");
            // temporary index for "</td>" 
            int tempindexEdTd = 0;
            // while value of tempindex is not -1. 
            while (tempindex != -1)
            {
                // remove "\qc" from rtf. 
                m_rtf = m_rtf.Remove(tempindex, ("\\qc").Length);
                // insert "<div align=\"center\">" is same hmtl. 
                m_rtf = m_rtf.Insert(tempindex, "<div align=\"center\">");
                // set start index value to tempindex.  
                int startindex = tempindex;
                // find "\\pard" index begin as tempindex. 
                tempindex = m_rtf.IndexOf("\\pard", tempindex);
                // find "</td>" index begin as startindex( first tempindex). 
                tempindexEdTd = m_rtf.IndexOf("</td>", startindex);
                // find "<table>" index begin as startindex( first tempindex). 
                int tempIndexTable = m_rtf.IndexOf("<table>", startindex);
                // if tempindex is bigger than tempindexEdTd and tempindexEdTd is not -1. 
                if (tempindex > tempindexEdTd && tempindexEdTd != -1)
                {
                    // The div closes at the earliest of the next "\pard", "</td>" and "<table>",
                    // so it does not cross a cell or table boundary. "\pard" is still present at
                    // this point because Convert turns it into "<br>" only after
                    // processJustification. If none of the three is found, tempindex stays -1 and
                    // the loop ends, leaving any later \qc words for clearAllRTFTags.
                    tempindex = tempindexEdTd;
                }
                // if tempindex is bigger than tempIndexTable and tempIndexTable is not -1. 
                if (tempindex > tempIndexTable && tempIndexTable != -1)
                {
                    tempindex = tempIndexTable;
                }
                // if tempindex is not -1. 
                if (tempindex != -1)
                {
                    // fine close "</div>"
                    m_rtf = m_rtf.Insert(tempindex, "</div>");
                    // find "\qc"" begin as startindex(before) +1. for next "\qc". 
                    tempindex = m_rtf.IndexOf("\\qc", startindex + 1);
                }
            }
            // same as above. except direction of align and tag string name. 
            tempindex = m_rtf.IndexOf("\\qr");
            // The \qr loop follows the same rules as the \qc loop above, with right alignment.
            while (tempindex != -1)
            {
                int startindex = tempindex;
                m_rtf = m_rtf.Remove(tempindex, ("\\qr").Length);
                m_rtf = m_rtf.Insert(tempindex, "<div align=\"right\">");
                tempindex = m_rtf.IndexOf("\\pard", tempindex);
                tempindexEdTd = m_rtf.IndexOf("</td>", startindex);
                int tempIndexTable = m_rtf.IndexOf("<table>", startindex);
                if (tempindex > tempindexEdTd && tempindexEdTd != -1)
                {
                    tempindex = tempindexEdTd;
                }
                if (tempindex > tempIndexTable && tempIndexTable != -1)
                {
                    tempindex = tempIndexTable;

                }

                if (tempindex != -1)
                {
                    m_rtf = m_rtf.Insert(tempindex, "</div>");
                    tempindex = m_rtf.IndexOf("\\qr", startindex + 1);
                }

            }
        }
        // process rtf's font tag as re-set font color. 
        private void processFontColors()
        {
            // index of "\cf". 
            int tempindex = m_rtf.IndexOf("\\cf");
            // while value of index is not -1. 
            while (tempindex != -1)
            {
                // temp index is 3 that length of "\cf". 
                int colorindex = 3;
                // while value in position of tempindex +3 is digit(number) 
                for (; char.IsNumber(m_rtf.Substring(tempindex + colorindex, 1)[0]); colorindex++) { }
                // if colorindex is bigger 3. 
                if (colorindex > 3)
                {
                    // get number in rtf. number over 3 integerValue. 
                    int tindex = int.Parse(m_rtf.Substring(tempindex + 3, colorindex - 3));
                    // remove index from position tempindex to colorindex. 
                    m_rtf = m_rtf.Remove(tempindex, colorindex);
                    // insert "<font color=" + m_colorTable[tindex] that index is in m_colorTable. 
                    m_rtf = m_rtf.Insert(tempindex, "<font color=\"" + m_colorTable[tindex] + "\">");
                    // literal array of '{'or '}'.  
                    char[] braket = { '{', '}' };
                    //' matching bracket. 
                    int bracketCount = 1;
                    // find next index of bracket. 
                    int tempindex1 = tempindex + 1;
                    // find calculate index '{' or '}' 
                    tempindex1 = m_rtf.IndexOfAny(braket, tempindex1);
                    // while tempindex1 is not -1. 
                    while (tempindex1 != -1)
                    {
                        // if tempindex is '}' 
                        if (m_rtf[tempindex1] == '}')
                        {
                            bracketCount--;
                        }
                        else
                        {
                            // increase brackeCount variable. 
                            bracketCount++;
                        }
                        // check whether '{' or '}' behind "\cf tag.  same as above for similar text. 
                        if (bracketCount == 0)
                        {
                            // "</font>" goes before the '}' that ends the group holding \cfN. The
                            // number indexes m_colorTable: 0 is the black entry added in the
                            // constructor, and the first \red triple after \colortbl is 1, so
                            // "\cf2" uses the second triple. A number with no entry makes the
                            // lookup above throw KeyNotFoundException.
                            m_rtf = m_rtf.Insert(tempindex1, "</font>");
                            break;
                        }
                        // next index of next position  for "{" or "}". find unit '}'. 
                        tempindex1 = m_rtf.IndexOfAny(braket, tempindex1 + 1);
                    }
                }
                // find next tempindex for ignoring font tag quadually. 
                tempindex = m_rtf.IndexOf("\\cf", tempindex + colorindex);
            }
        }
        // process rtf's font face tag as re-set font face. 
        private void processFontFaces()
        {
            // find "\f" relative with font face as tempindex. 
            int tempindex = m_rtf.IndexOf("\\f");
            // while tempindex is not -1. 
            while (tempindex != -1)
            {
                // var length of "\f". 
                int tindex = 2;
                // while char in index of tempindex+ tindex is digit(number). 
                for (; char.IsNumber(m_rtf.Substring(tempindex + tindex, 1)[0]); tindex++) { }
                // if tindex is greater than 2. 
                if (tindex > 2)
                {
                    // parse number from position of tempindex+ 2 to position of tindex that index. 
                    int tempsplit = int.Parse(m_rtf.Substring(tempindex+2,tindex-2));
                    // remove "\fxx" . get to different in detail by "\f1" or "\f10" or "\f77" is other length. 
                    m_rtf = m_rtf.Remove(tempindex,tindex);
                    // insert font tag in the rtf m_fontTable difent according to "<font face=. 
                    m_rtf = m_rtf.Insert(tempindex, "<font face=\"" + encodeAttributeValue(m_fontTable[tempsplit]) + "\">");
                    // bracket array. 
                    char[] braket = { '{','}'};
                    // bracket count to matching. 
                    int braketCount = 1;
                    // next index begin in tempindex + 1. 
                    int tempindex1 = tempindex+1;
                    // get "{" or "}" defined as braket array. 
                    tempindex1 = m_rtf.IndexOfAny(braket,tempindex1);
                    // while index is not -1. 
                    while(tempindex1 != -1)
                    {
                        // if charactor in the index of tempindex1 is '}'. 
                        if(m_rtf[tempindex1] == '}')
                        {
                            // bracket count is minus 1. 
                            braketCount--;
                        }else{
                            // bracket count is plus 1. 
                            braketCount++;
                        }
                        // if bracket Count is 0. 
                        if(braketCount == 0)
                        {
                            // insert "</font>" in rtf. 
                            m_rtf = m_rtf.Insert(tempindex1, "</font>");
                            // As with colors, "</font>" closes at the end of the group containing
                            // \fN. A number missing from m_fontTable makes the lookup above throw
                            // KeyNotFoundException.
                            break;
                        }
                        // find next index in "{" or "}"  begin in tempindex1+1. 
                        tempindex1 = m_rtf.IndexOfAny(braket, tempindex1 + 1);
                    }
                }
                // find "\f" begin in tempindex+tindex. 
                tempindex = m_rtf.IndexOf("\\f", tempindex + tindex);
            }
        }
        // encode text for use inside a double-quoted html attribute. 
        private static string encodeAttributeValue(string value)
        {
            // The font table is read before Convert escapes '<' and '>', so its names still hold
            // raw characters. '&' must be replaced first; otherwise the '&' of the "&quot;",
            // "&lt;" and "&gt;" added afterwards would be escaped again. Example: A&B "x" becomes
            // A&amp;B &quot;x&quot;.
            return value.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
        // process rtf's font style tag. 
        private void processFontStyles()
        {
            // process bold tag. 
            replaceTag("b", "<b>", false, "</b>");
            // process italic tag. 
            replaceTag("i", "<i>", false, "</i>");
            // proess underline tag. 
            replaceTag("ul", "<u>", false, "</u>");
            replaceTag("b0", "</b>", true);
            replaceTag("i0", "</i>", true);
            replaceTag("ul0", "</u>", true);
            replaceTag("ulnone", "</u>", true);
            // process line break tag in contents. 
            replaceTag("line", "<br>");
        }
        // process font tag as re-set size. 
        private void processFontSizes()
        {
            // find index of "\fs". 
            int tempindex = m_rtf.IndexOf("\\fs");
            // while tempindex is not -1. 
            while (tempindex != -1)
            {
                // tempindex set to begin 3 that length of "\fs". 
                int tindex = 3;
                // index of tempindex +3 is digit(number). 
                for (; char.IsNumber(m_rtf.Substring(tempindex + tindex, 1)[0]); tindex++) { }
                // if tindex is bigger than 3. 
                if (tindex > 3)
                {
                    // number in the rtf. integer value. / 2. because \fs is in half points. 
                    int tempsplit = int.Parse(m_rtf.Substring(tempindex + 3, tindex - 3)) / 2;
                    // remove "\fs32". other words remove size value. 
                    m_rtf = m_rtf.Remove(tempindex, tindex);
                    // insert font tag in rtf to difference font size only through setting size in hmtl. 
                    m_rtf = m_rtf.Insert(tempindex, "<font size=\"" + tempsplit.ToString() + "px\">");
                    // array about bracket. 
                    char[] braket = { '{', '}' };
                    // for match bracket number. 
                    int braketCount = 1;
                    // find next "{" or "}" begin as tempindex + 1. 
                    int tempindex1 = tempindex + 1;
                    // find next "{" or "}" that are defined as array. 
                    tempindex1 = m_rtf.IndexOfAny(braket, tempindex1);
                    // while next index is not -1. 
                    while (tempindex1 != -1)
                    {
                        // if next bracket is '}'. 
                        if (m_rtf[tempindex1] == '}')
                        {
                            // \fs is in half points, so "\fs24" became <font size="12px"> above.
                            // The closing tag follows the same group rule as colors and faces.
                            braketCount--;
                        }
                        else
                        {
                            // Number of represents brackets.  
                            braketCount++;
                        }
                        // if bracketCount is 0. 
                        if (braketCount == 0)
                        {
                            // insert "</font>" in rtf. 
                            m_rtf = m_rtf.Insert(tempindex1, "</font>");
                            break;
                        }
                        // tempindex1 set to next "{" or "}" find position for "{"  next of tempidex1. 
                        tempindex1 = m_rtf.IndexOfAny(braket, tempindex1 + 1);
                    }
                }
                // tempindex is next "\fs" from tempindex + tindex. 
                tempindex = m_rtf.IndexOf("\\fs", tempindex + tindex);
            }
        }
        // convert font size in rtf to font size in hmtl. 
        private int getFontSize(int size)
        {
            // Thresholds are checked from largest down, and the first bound the size reaches
            // decides the result: 12 gives 2, 20 gives 5, 40 gives 7, and anything below 9 gives
            // 0.
            if (size >= 36)
                return 7;
            if (size >= 25)
                return 6;
            if (size >= 19)
                return 5;
            if (size >= 15)
                return 4;
            if (size >= 13)
                return 3;
            if (size >= 11)
                return 2;
            if (size >= 9)
                return 1;

            return 0;
        }
    }

}
