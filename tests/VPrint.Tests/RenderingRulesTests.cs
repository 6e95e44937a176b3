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
            string pdf = Program.Html("<p>Plain <b>bold</b> <i>italic</i> <font face=\"Arial\">sans</font> <tt>mono</tt> " +
                "<font color=\"\">empty</font> <font color=\"#zz\">odd</font> text " +
                "<span style=\"font-style: italic; font-weight: bold\">both</span></p>");
            string fonts = Program.Tool("pdffonts", "\"" + pdf + "\"");
            Assert.Contains("+Liberation Serif ", fonts);
            Assert.Contains("+Liberation Serif,Bold ", fonts);
            Assert.Contains("+Liberation Serif,Italic ", fonts);
            Assert.Contains("+Liberation Sans ", fonts);
            Assert.Contains("+Liberation Mono ", fonts);
            // Style values may follow a space, an empty or non-hex colour is black, and the space
            // after a font tag stays.
            Assert.Contains("+Liberation Serif,BoldItalic ", fonts);
            Assert.Equal("Plain bold italic sans mono empty odd text both", Program.Squash(Program.Text(pdf)));
        }

        [Fact]
        public void ImagesShareALineAndTakeTheirCellsPercent()
        {
            string pdf = Program.Html(
                "<div align=\"center\"><img src=\"pic.png\"><img src=\"pic.png\">beside</div>" +
                "<img src=\"pic.png\" width=\"50%\"><div width=\"200\"><img src=\"pic.png\" width=\"50%\"></div>",
                dir => Program.Image(System.IO.Path.Combine(dir, "pic.png"), 40, 30));

            // Two small images in a centred div share the first line with the text after them.
            Assert.InRange(Program.Boxes(pdf)["beside"][3], 66, 96);
            // A percent width is of the image's own cell: 270 of the body's 540 points, 100 of
            // the div's 200; 40 pixels over them make 11 and 29 pixels an inch.
            string images = Program.Tool("pdfimages", "-list \"" + pdf + "\"");
            Assert.Matches(@"40\s+30\s+rgb.*\s11\s+72\s", images);
            Assert.Matches(@"40\s+30\s+rgb.*\s29\s+72\s", images);
        }

        [Fact]
        public void TableBackgroundsLeaveTheirFileAndLaterTables()
        {
            string table = "top<table><tr><td>cell</td></tr></table>";
            double cellY = Program.Boxes(Program.Html(table))["cell"][1];

            // A cell's background is drawn from a copy, so the page's own image file stays as it was.
            string dir = null;
            string pdf = Program.Html("<table><tr><td background=\"bg.png\">in</td></tr></table>",
                d => Program.Image(System.IO.Path.Combine(dir = d, "bg.png"), 40, 30));
            Assert.Equal(0x89, System.IO.File.ReadAllBytes(System.IO.Path.Combine(dir, "bg.png"))[0]);
            Assert.Equal(1, Regex.Matches(Program.Tool("pdfimages", "-list \"" + pdf + "\""), @"\s40\s+30\s").Count);

            // A table whose background can't be had leaves later tables outermost.
            Program.Html("<table background=\"gone.png\"><tr><td>lost</td></tr></table>");
            Assert.Equal(cellY, Program.Boxes(Program.Html(table))["cell"][1]);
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
