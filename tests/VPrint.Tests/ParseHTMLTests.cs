/*
 * Checks the ParseHTML tokenizer through Tokens, which flattens its output into one string. Parse
 * returns each text character, or 0 when a tag is ready for GetTag, and Eof ends the loop.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace ObreZa.Tests
{
    /// <summary>
    /// The tokenizer rules that Cell relies on.
    /// </summary>
    public class ParseHTMLTests
    {
        /// <summary>
        /// Text as it comes, each tag as [name a=v ...].
        /// </summary>
        private static string Tokens(string html)
        {
            ParseHTML parser = new ParseHTML(html);
            string result = "";
            while (!parser.Eof())
            {
                char ch = parser.Parse();
                if (ch != 0)
                {
                    result += ch;
                    continue;
                }
                AttributeList tag = parser.GetTag();
                result += "[" + tag.Name;
                foreach (Attribute a in tag.List)
                    result += " " + a.Name + "=" + a.Value;
                result += "]";
            }
            return result;
        }

        [Fact]
        public void TagNames()
        {
            // Tag names come lower-cased, and a space before > in an end tag is ignored. A slash
            // stays in the name when no attribute comes before it. A < followed by a space stays
            // plain text.
            Assert.Equal("[td]x[/td]", Tokens("<TD>x</Td >"));
            Assert.Equal("[br/][p/]", Tokens("<br/><P/>"));
            Assert.Equal("[img src=a.png]", Tokens("<img src=\"a.png\" />"));
            Assert.Equal("a < b", Tokens("a < b"));
        }

        [Fact]
        public void AttributeValues()
        {
            // Attribute names are lower-cased. Unquoted, single- and double-quoted values all
            // work, a bare attribute gets an empty value, and spaces around = are allowed.
            Assert.Equal("[p align=center class=x y title=it's nowrap= id=7]",
                Tokens("<p ALIGN=\"center\" class='x y' title=\"it's\" nowrap id = 7>"));
            ParseHTML parser = new ParseHTML("<font size=2 color=red>");
            parser.Parse();
            Assert.Equal("red", parser.GetTag()["color"].Value);
            // GetTag can be read twice for the same tag, and a missing attribute gives null.
            Assert.Null(parser.GetTag()["face"]);
        }

        [Fact]
        public void CommentsAndDeclarationsAreSkipped()
        {
            Assert.Equal("[html]ab", Tokens("<!DOCTYPE html><html>a<!-- <b>not</b> -->b<!-- end -->"));
            Assert.Equal("a b", Tokens("a <!-- x --> b"));
        }

        [Fact]
        public void WhiteSpaceRunsAreOneSpace()
        {
            // Each run of white space, even one after a tag, becomes a single space, and entities
            // stay undecoded.
            Assert.Equal("one two[br] three &amp; four", Tokens("one \t\r\n two<br>\r\n three &amp; four"));
        }
    }
}
