using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace ObreZa.Tests
{
    /// <summary>
    /// The rules the conversion jobs rest on: units, code sections, missing images, and where and
    /// in which font the text lands.
    /// </summary>
    public class RenderingRulesTests
    {
        [Fact]
        public void MillimetresAreTurnedIntoPoints()
        {
            string dir = Program.NewFolder();
            string page = Path.Combine(dir, "a4.html");
            File.WriteAllText(page, "<p>A4 page</p>");
            string pdf = Path.Combine(dir, "a4.pdf");

            Assert.Equal(DialogResult.OK, Program.Run(pdf, new string[] { "html", page, dir }, "", false, 210, 297, 10));
            Assert.Matches(@"Page size:\s+595 x 842 pts", Program.Tool("pdfinfo", "\"" + pdf + "\""));
            // A 10 mm margin is 28 points.
            Assert.Contains("xMin=\"28.", Program.Text(pdf, "-bbox"));
        }

        [Fact]
        public void CodeSectionsAreLeftOutUnlessAsked()
        {
            string dir = Program.NewFolder();
            string page = Path.Combine(dir, "code.html");
            File.WriteAllText(page, "<p>Call <code>run(<b>1</b>)</code> now</p>");

            Program.Run(Path.Combine(dir, "without.pdf"), new string[] { "file", page, dir });
            Assert.Equal("Call now", Program.Squash(Program.Text(Path.Combine(dir, "without.pdf"))));

            Program.Run(Path.Combine(dir, "with.pdf"), new string[] { "file", page, dir, "1" });
            Assert.Equal("Call run(1) now", Program.Squash(Program.Text(Path.Combine(dir, "with.pdf"))));
            Assert.Contains("+Liberation Mono ", Program.Tool("pdffonts", "\"" + Path.Combine(dir, "with.pdf") + "\""));
        }

        [Fact]
        public void MissingImageIsSkipped()
        {
            string pdf = Program.Html("<p>Before</p><img src=\"gone.png\" width=\"50\" height=\"50\"><p>After</p>");
            Assert.Equal("Before After", Program.Squash(Program.Text(pdf)));
        }

        [Fact]
        public void FontsFollowTheMarkup()
        {
            string pdf = Program.Html("<p>Plain <b>bold</b> <i>italic</i> <font face=\"Arial\">sans</font> <tt>mono</tt></p>");
            string fonts = Program.Tool("pdffonts", "\"" + pdf + "\"");
            Assert.Contains("+Liberation Serif ", fonts);
            Assert.Contains("+Liberation Serif,Bold ", fonts);
            Assert.Contains("+Liberation Serif,Italic ", fonts);
            Assert.Contains("+Liberation Sans ", fonts);
            Assert.Contains("+Liberation Mono ", fonts);
        }

        [Fact]
        public void LinesStartAtTheMarginOneLineApart()
        {
            string pdf = Program.Html("First words<br>second line");
            MatchCollection words = Regex.Matches(Program.Text(pdf, "-bbox"),
                "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\" yMax=\"[0-9.]+\">(\\w+)<");
            Assert.Equal(4, words.Count);
            Func<int, int, double> at = (w, g) => Double.Parse(words[w].Groups[g].Value, System.Globalization.CultureInfo.InvariantCulture);

            // Both lines begin at the left margin, the first below the top margin; words of a
            // line share it, and the next line is 1.2 times the 12 point size lower.
            Assert.InRange(at(0, 1), 35.5, 37);
            Assert.InRange(at(2, 1), 35.5, 37);
            Assert.InRange(at(0, 2), 36, 48);
            Assert.Equal(at(0, 2), at(1, 2), 1);
            Assert.True(at(1, 1) > at(0, 3));
            Assert.Equal(14.4, at(2, 2) - at(0, 2), 0);
        }

        [Fact]
        public void TextStaysInsideTheMarginsAndRightAlignedLinesEndAtTheRight()
        {
            string pdf = Program.Html("<p>" + String.Concat(System.Linq.Enumerable.Repeat("lorem ipsum dolor ", 40)) +
                "</p><p align=\"right\">Short right line</p>");
            MatchCollection words = Regex.Matches(Program.Text(pdf, "-bbox"), "xMax=\"([0-9.]+)\" yMax=\"[0-9.]+\">(\\w+)<");
            Func<int, double> end = w => Double.Parse(words[w].Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

            Assert.Equal(123, words.Count);
            for (int w = 0; w < words.Count; w++)
                Assert.True(end(w) <= 576, words[w].Groups[2].Value + " ends at " + end(w));
            // The right-aligned line ends within the 6 points of the "_" that keeps it off the edge,
            // and a point of rounding.
            Assert.InRange(end(words.Count - 1), 569, 576);
        }
    }
}
