// This file stands in for the REFluidPDF2Lib COM library, which can no longer be had. It hands the
// PDF work to PDFsharp. Here are the helpers the renderer uses to wrap and measure text and to read
// the size of image files. Text is measured with the same fonts that draw it.
using System;
using System.Drawing;
using PdfSharp.Drawing;

namespace REFluidPDF2Lib
{
    public interface ISystemUtility
    {
        int get_ImageWidth(string file);
        int get_ImageHeight(string file);
    }

    public class SystemUtility
    {
        /// <summary>
        /// An id of this machine, taken from its name.
        /// </summary>
        public string DeviceId
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// The unit in which widths are measured and wrapped: the renderer reads a width from this
        /// library as the drawn width in points times this factor, its TextContent.scale.
        /// </summary>
        private const double Unit = 1.05;

        /// <summary>
        /// Turns the space at each line break into \n, so that no line is wider than width, in the
        /// library's unit of 1.05 times the drawn width in points. Existing \n are kept and a single
        /// word wider than width stays whole on its own line. The text keeps its length. All fonts
        /// are the Liberation fonts, so useStandardFonts changes nothing.
        /// </summary>
        public void WordWrap(ref string text, int size, tagFont font, tagFontStyle style, int useStandardFonts, int width)
        {
            if (string.IsNullOrEmpty(text) || size <= 0)
            {
                return;
            }

            XFont xfont = FontManager.GetFont(font, style, size);
            char[] chars = text.ToCharArray();
            int lineStart = 0;
            int lastSpace = -1;

            for (int i = 0; i <= chars.Length; i++)
            {
                bool lineEnd = i == chars.Length || chars[i] == '\n';
                if (lineEnd || chars[i] == ' ')
                {
                    // The line up to here, without this space, is too wide: break at the space
                    // before the last word. The last word alone stays, even when it is too wide.
                    if (lastSpace >= lineStart && FontManager.Measure(new string(chars, lineStart, i - lineStart), xfont) * Unit > width)
                    {
                        chars[lastSpace] = '\n';
                        lineStart = lastSpace + 1;
                    }
                    lastSpace = i;
                }
                if (lineEnd)
                {
                    lineStart = i + 1;
                }
            }

            text = new string(chars);
        }

        /// <summary>
        /// Width of the widest line of text in the library's unit, 1.05 times the drawn width in
        /// points, to the nearest whole unit.
        /// </summary>
        public int get_MaxWidth(string text, tagFont font, tagFontStyle style, int size, int useStandardFonts)
        {
            if (string.IsNullOrEmpty(text) || size <= 0)
            {
                return 0;
            }

            XFont xfont = FontManager.GetFont(font, style, size);
            double max = 0;
            foreach (string line in text.Split('\n'))
            {
                max = Math.Max(max, FontManager.Measure(line.Replace("\r", ""), xfont) * Unit);
            }
            return (int)Math.Round(max);
        }
    }

    public class SystemUtilityClass : SystemUtility, ISystemUtility
    {
        /// <summary>
        /// Width in pixels of the image file.
        /// </summary>
        public int get_ImageWidth(string file)
        {
            using (Image image = Image.FromFile(file))
            {
                return image.Width;
            }
        }

        /// <summary>
        /// Height in pixels of the image file.
        /// </summary>
        public int get_ImageHeight(string file)
        {
            using (Image image = Image.FromFile(file))
            {
                return image.Height;
            }
        }
    }
}
