using System;
using System.Collections;

namespace ObreZa
{
    /// <summary>
    /// One attribute of a tag, such as width="100".
    /// </summary>
    class Attribute
    {
        private string m_name;
        private string m_value;

        public Attribute(string name, string value)
        {
            m_name = name;
            m_value = value;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Value
        {
            get { return m_value; }
        }
    }

    /// <summary>
    /// A tag as the parser read it: its lower-case name, with a leading slash for a closing tag,
    /// and its attributes in order. A new list has the name "".
    /// </summary>
    class AttributeList
    {
        private string m_name = "";
        private ArrayList m_list = new ArrayList();

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public ArrayList List
        {
            get { return m_list; }
        }

        /// <summary>
        /// Gives the attribute of that name, or null when the tag has none.
        /// </summary>
        public Attribute this[string name]
        {
            get
            {
                foreach (Attribute a in m_list)
                {
                    if (a.Name == name)
                        return a;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Reads an HTML string one piece at a time. Parse gives the next text character, with each run
    /// of white space as one space, or 0 when it has just read a tag, which GetTag then gives.
    /// Comments and declarations are skipped whole. Entities are left for the caller to decode.
    /// </summary>
    class ParseHTML
    {
        private string m_html;
        private int m_pos;
        private AttributeList m_tag;

        public ParseHTML(string html)
        {
            m_html = html == null ? "" : html;
            m_pos = 0;
            m_tag = new AttributeList();
        }

        public bool Eof()
        {
            skipMarkup();
            return m_pos >= m_html.Length;
        }

        public AttributeList GetTag()
        {
            return m_tag;
        }

        public char Parse()
        {
            skipMarkup();
            if (m_pos >= m_html.Length)
                return ' ';

            char ch = m_html[m_pos];
            if (ch == '<' && m_pos + 1 < m_html.Length && isTagStart(m_html[m_pos + 1]))
            {
                readTag();
                return (char)0;
            }

            m_pos++;
            if (!isSpace(ch))
                return ch;

            // A run of white space, also one broken by a comment, gives a single space.
            while (true)
            {
                while (m_pos < m_html.Length && isSpace(m_html[m_pos]))
                    m_pos++;
                if (!skipMarkup())
                    break;
            }
            return ' ';
        }

        private static bool isSpace(char ch)
        {
            return ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n' || ch == '\f';
        }

        private static bool isTagStart(char ch)
        {
            return Char.IsLetter(ch) || ch == '/' || ch == '!';
        }

        /// <summary>
        /// Skips the comments and declarations that start at the current position. Returns true
        /// when anything was skipped.
        /// </summary>
        private bool skipMarkup()
        {
            bool skipped = false;
            while (m_pos + 1 < m_html.Length && m_html[m_pos] == '<' && m_html[m_pos + 1] == '!')
            {
                int end;
                if (String.CompareOrdinal(m_html, m_pos, "<!--", 0, 4) == 0)
                {
                    end = m_html.IndexOf("-->", m_pos + 4, StringComparison.Ordinal);
                    m_pos = end == -1 ? m_html.Length : end + 3;
                }
                else
                {
                    end = m_html.IndexOf('>', m_pos);
                    m_pos = end == -1 ? m_html.Length : end + 1;
                }
                skipped = true;
            }
            return skipped;
        }

        private void readTag()
        {
            m_tag = new AttributeList();
            m_pos++;
            int start = m_pos;
            while (m_pos < m_html.Length && !isSpace(m_html[m_pos]) && m_html[m_pos] != '>')
                m_pos++;
            m_tag.Name = m_html.Substring(start, m_pos - start).ToLower();

            while (m_pos < m_html.Length)
            {
                while (m_pos < m_html.Length && isSpace(m_html[m_pos]))
                    m_pos++;
                if (m_pos >= m_html.Length)
                    break;
                char ch = m_html[m_pos];
                if (ch == '>')
                {
                    m_pos++;
                    break;
                }
                if (ch == '/')
                {
                    // A slash standing alone, as in <img src="a.png" />, is dropped.
                    m_pos++;
                    continue;
                }

                start = m_pos;
                while (m_pos < m_html.Length && !isSpace(m_html[m_pos]) && m_html[m_pos] != '='
                    && m_html[m_pos] != '>' && m_html[m_pos] != '/')
                    m_pos++;
                string name = m_html.Substring(start, m_pos - start).ToLower();
                string value = "";

                while (m_pos < m_html.Length && isSpace(m_html[m_pos]))
                    m_pos++;
                if (m_pos < m_html.Length && m_html[m_pos] == '=')
                {
                    m_pos++;
                    while (m_pos < m_html.Length && isSpace(m_html[m_pos]))
                        m_pos++;
                    value = readValue();
                }
                m_tag.List.Add(new Attribute(name, value));
            }
        }

        private string readValue()
        {
            if (m_pos >= m_html.Length)
                return "";
            char quote = m_html[m_pos];
            int start;
            if (quote == '"' || quote == '\'')
            {
                start = m_pos + 1;
                int end = m_html.IndexOf(quote, start);
                if (end == -1)
                    end = m_html.Length;
                m_pos = Math.Min(end + 1, m_html.Length);
                return m_html.Substring(start, end - start);
            }
            start = m_pos;
            while (m_pos < m_html.Length && !isSpace(m_html[m_pos]) && m_html[m_pos] != '>')
                m_pos++;
            return m_html.Substring(start, m_pos - start);
        }
    }
}
