/*
 * Runs each kind of source through a whole conversion and checks the PDF from outside: the text
 * pulled from it, the image list from pdfimages, a page drawn by pdftoppm and the page count.
 * Program.Run takes the output file, then an array with the source kind, the source and, for files
 * and HTML, the folder that relative links resolve against. The Outlook test changes the process's
 * current directory and restores it in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ObreZa.Tests
{
    /// <summary>
    /// One test a job of the program: each source kind through Conv2PDF.go() into a PDF.
    /// </summary>
    public class ConversionTests
    {
        [Fact]
        public void HtmlFileWithTableSpanCommentEntityAndRelativeImage()
        {
            // The callback gets the folder the HTML goes into and writes a 40 by 30 pixel picture
            // there, so the relative src finds it beside the page.
            string pdf = Program.Html(
                "<html><body><h1>Report</h1><!-- left <b>out</b> -->" +
                "<p>Tom &amp; <span style=\"color:red;font-weight:bold\">Jerry</span> ran.</p>" +
                "<table border=1><tr><td>Name</td><td>Value</td></tr><tr><td>Alpha</td><td>42</td></tr></table>" +
                "<img src=\"pic.png\"><p>The end</p></body></html>",
                dir => Program.Image(Path.Combine(dir, "pic.png"), 40, 30));

            // The expected words show the entity decoded to a plain &, the comment and its bold
            // text dropped, and the table read row by row.
            string text = Program.Squash(Program.Text(pdf, "-layout"));
            Assert.Equal("Report Tom & Jerry ran. Name Value Alpha 42 The end", text);
            // pdfimages -list prints width and height in padded columns, so " 40    30 " finds the
            // picture at its own pixel size.
            string images = Program.Tool("pdfimages", "-list \"" + pdf + "\"");
            Assert.Contains(" 40    30 ", images);

            // The span's colour reaches the page.
            Program.Tool("pdftoppm", "-r 72 -png -singlefile \"" + pdf + "\" \"" + pdf + "\"");
            // At 72 dpi one pixel is one point, and the red span is in the paragraph under the
            // heading, so only the top 120 rows are searched for a pixel high in red and low in
            // green.
            bool red = false;
            using (Bitmap page = new Bitmap(pdf + ".png"))
                for (int x = 0; x < page.Width; x++)
                    for (int y = 0; y < 120; y++)
                        red |= page.GetPixel(x, y).R > 200 && page.GetPixel(x, y).G < 80;
            Assert.True(red);
        }

        [Fact]
        public void TextFileKeepsItsLines()
        {
            string dir = Program.NewFolder();
            string txt = Path.Combine(dir, "NOTES.TXT");
            // The file mixes \r\n and \n line ends, but the expected text has plain \n between
            // lines, and Trim drops the last line end.
            File.WriteAllText(txt, "First line\r\nSecond line &yuml;\nThird line\nIf a<b & b>c then <b>a<c</b>\n");
            string pdf = Path.Combine(dir, "notes.pdf");

            // The text shows as written, with its markup characters and entity names kept.
            Assert.Equal(DialogResult.OK, Program.Run(pdf, new string[] { "file", txt, dir }));
            Assert.Equal("First line\nSecond line &yuml;\nThird line\nIf a<b & b>c then <b>a<c</b>", Program.Text(pdf).Trim());
        }

        [Fact]
        public void RtfFileThroughRtf2Html()
        {
            string dir = Program.NewFolder();
            string rtf = Path.Combine(dir, "letter.rtf");
            // In RTF one space after a control word only ends that word, so "\b0 ," gives "Sir,"
            // and "\i0" followed by two spaces leaves one space before "report". \{ and \} are
            // literal braces, and \cf1 picks red from the colour table.
            File.WriteAllText(rtf, "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fnil\\fcharset0 Times New Roman;}}{\\colortbl ;\\red255\\green0\\blue0;}\n" +
                "\\viewkind4\\uc1\\pard\\f0\\fs24 Dear \\b Sir\\b0 ,\\par Please find \\cf1\\i the\\cf0\\i0  report \\{draft\\}.\\par\n" +
                "{\\pict\\pngblip{\\*\\blipuid 0123abcd}\n89504e470d0a}\\par\n}");
            string pdf = Path.Combine(dir, "letter.pdf");

            Assert.Equal(DialogResult.OK, Program.Run(pdf, new string[] { "file", rtf, dir }));
            string text = Program.Text(pdf);
            Assert.Contains("Dear Sir,", text);
            // The escaped braces stay where they are, and the picture's data is left out.
            Assert.Contains("Please find the report {draft}.", text);
            Assert.DoesNotContain("89504e47", text);
        }

        [Fact]
        public void RtfWithoutViewkindOrPard()
        {
            string dir = Program.NewFolder();
            string rtf = Path.Combine(dir, "plain.rtf");
            // The text follows \ansi directly, with no \viewkind or \pard before it.
            File.WriteAllText(rtf, "{\\rtf1\\ansi Hello plain world.\n}");
            string pdf = Path.Combine(dir, "plain.pdf");

            Assert.Equal(DialogResult.OK, Program.Run(pdf, new string[] { "file", rtf, dir }));
            Assert.Equal("Hello plain world.", Program.Text(pdf).Trim());
        }

        [Fact]
        public void ImageFileIsScaledToThePrintableWidth()
        {
            string dir = Program.NewFolder();
            string png = Path.Combine(dir, "photo.png");
            Program.Image(png, 1080, 720);
            string pdf = Path.Combine(dir, "photo.pdf");

            Assert.Equal(DialogResult.OK, Program.Run(pdf, new string[] { "file", png, dir }));
            // 1080 pixels over the 540 points (7.5 inches) between the margins make 144 pixels an inch.
            string images = Program.Tool("pdfimages", "-list \"" + pdf + "\"");
            // At 144 pixels an inch the 720-pixel height is 5 inches, 360 points. The pattern
            // checks the size, the rgb colour and both resolution columns.
            Assert.Matches(@"1080\s+720\s+rgb.*\s144\s+144\s", images);
        }

        [Fact]
        public void LongTextRunsOntoASecondPage()
        {
            string body = "";
            for (int i = 1; i <= 40; i++)
                body += "<p>Paragraph number " + i + "</p>";
            string pdf = Program.Html("<html><body>" + body + "</body></html>");

            Assert.Equal(2, Program.Pages(pdf));
            string text = Program.Squash(Program.Text(pdf));
            // The trailing space keeps this from matching paragraphs 10 to 19, where the 1 is
            // followed by a digit.
            Assert.Contains("Paragraph number 1 ", text);
            Assert.EndsWith("Paragraph number 40", text);
        }

        [Fact]
        public void PasswordEncryptsThePdf()
        {
            string dir = Program.NewFolder();
            string page = Path.Combine(dir, "secret.htm");
            File.WriteAllText(page, "<p>Top secret</p>");
            string pdf = Path.Combine(dir, "secret.pdf");

            // The fourth argument is the password. PDF.Save sets it as both user and owner
            // password, so text cannot be read without it but can be with -upw.
            Assert.Equal(DialogResult.OK, Program.Run(pdf, new string[] { "html", page, dir }, "open sesame"));
            Assert.Null(Program.Text(pdf));
            Assert.Contains("Top secret", Program.Text(pdf, "-upw \"open sesame\""));
        }

        [Fact]
        public void HtmlPageResolvesItsImagesAgainstTheBaseLocation()
        {
            string pageDir = Program.NewFolder();
            string baseDir = Program.NewFolder();
            Directory.CreateDirectory(Path.Combine(baseDir, "sub"));
            Program.Image(Path.Combine(baseDir, "sub", "pic.png"), 48, 24);
            string page = Path.Combine(pageDir, "saved.html");
            File.WriteAllText(page, "<p>Picture</p><img src=\"sub/pic.png\">");
            string pdf = Path.Combine(pageDir, "saved.pdf");

            // The page is in pageDir, but the image is only under baseDir/sub. Finding the 48 by
            // 24 picture shows src was resolved against the third argument.
            Assert.Equal(DialogResult.OK, Program.Run(pdf, new string[] { "html", page, baseDir }));
            Assert.Contains(" 48    24 ", Program.Tool("pdfimages", "-list \"" + pdf + "\""));
        }

        [Fact]
        public void OutlookItemsBecomePdfs()
        {
            string dir = Program.NewFolder();
            string saved = Environment.CurrentDirectory;
            try
            {
                // Only an item id reaches the program, so the item file is written under its plain
                // name into the folder made current, where the relative PDF names also land.
                Environment.CurrentDirectory = dir;
                File.WriteAllText("PocketOutlook.xml",
                    "<PocketOutlook>" +
                    "<Contact ItemId=\"-2147483630\" FirstName=\"Ann\" LastName=\"Lee\" CompanyName=\"Acme\" " +
                    "MobileTelephoneNumber=\"555 0101\" WebPage=\"http://example.com/\" Body=\"Met at the fair.\"/>" +
                    "<Appointment ItemId=\"1073741843\" Subject=\"Review\" Start=\"2026-12-14 10:00\" " +
                    "End=\"2026-12-14 11:00\" Location=\"Room 2\" Body=\"Bring figures.\"/>" +
                    "<Task ItemId=\"-1073741804\" Subject=\"Send report\" StartDate=\"2026-12-14\" " +
                    "DueDate=\"2026-12-18\" Categories=\"Work\" Body=\"Quarterly.\"/>" +
                    "</PocketOutlook>");

                Assert.Equal(DialogResult.OK, Program.Run("contact.pdf", new string[] { "outlook", "-2147483630" }));
                string text = Program.Squash(Program.Text("contact.pdf", "-layout"));
                Assert.Contains("Ann Lee Acme", text);
                Assert.Contains("Mobile tel 555 0101", text);
                Assert.Contains("Web page http://example.com/", text);
                Assert.Contains("Notes Met at the fair.", text);

                Assert.Equal(DialogResult.OK, Program.Run("appt.pdf", new string[] { "outlook", "1073741843" }));
                text = Program.Squash(Program.Text("appt.pdf", "-layout"));
                Assert.Contains("Review", text);
                Assert.Contains("Location Room 2", text);
                // The expected start is built with DateTime's ToString, so it uses the current
                // culture's format.
                Assert.Contains("Start " + new DateTime(2026, 12, 14, 10, 0, 0), text);

                Assert.Equal(DialogResult.OK, Program.Run("task.pdf", new string[] { "outlook", "-1073741804" }));
                text = Program.Squash(Program.Text("task.pdf", "-layout"));
                Assert.Contains("Send report", text);
                Assert.Contains("Categories Work", text);
                Assert.Contains("Notes Quarterly.", text);

                // An id that no item has ends in the program's error path.
                Assert.Equal(DialogResult.Abort, Program.Run("none.pdf", new string[] { "outlook", "-2147483000" }));
            }
            finally
            {
                Environment.CurrentDirectory = saved;
            }
        }
    }
}
