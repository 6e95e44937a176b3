// This file stands in for the REFluidPDF2Lib COM library, which can no longer be had. It hands the
// PDF work to PDFsharp. Here are the font enums the renderer uses, and the mapping of those fonts to
// the Liberation fonts of Debian's fonts-liberation package, shared by measuring and drawing.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace REFluidPDF2Lib
{
    public enum tagFont
    {
        fncTimes,
        fncCourier,
        fncArial
    }

    [Flags]
    public enum tagFontStyle
    {
        fsNormal = 0,
        fsBold = 1,
        fsItalic = 2
    }

    /// <summary>
    /// Makes and caches the XFonts for a font, style and size, and measures text with them. The
    /// font resolver is set here once, before the first XFont is made.
    /// </summary>
    internal static class FontManager
    {
        private static readonly Dictionary<string, XFont> m_fonts = new Dictionary<string, XFont>();
        private static readonly XGraphics m_measure;
        private static readonly object m_lock = new object();

        static FontManager()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new LiberationFontResolver();
            }
            m_measure = XGraphics.CreateMeasureContext(new XSize(10000, 10000), XGraphicsUnit.Point, XPageDirection.Downwards);
        }

        public static XFont GetFont(tagFont font, tagFontStyle style, double size)
        {
            string key = font + "|" + (int)style + "|" + size;
            lock (m_lock)
            {
                XFont result;
                if (!m_fonts.TryGetValue(key, out result))
                {
                    XFontStyleEx xstyle = XFontStyleEx.Regular;
                    if ((style & tagFontStyle.fsBold) != 0)
                    {
                        xstyle |= XFontStyleEx.Bold;
                    }
                    if ((style & tagFontStyle.fsItalic) != 0)
                    {
                        xstyle |= XFontStyleEx.Italic;
                    }
                    result = new XFont(FamilyName(font), size, xstyle);
                    m_fonts[key] = result;
                }
                return result;
            }
        }

        /// <summary>
        /// Width in points of the text drawn in the given font, spaces included.
        /// </summary>
        public static double Measure(string text, XFont font)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            lock (m_lock)
            {
                return m_measure.MeasureString(text, font).Width;
            }
        }

        private static string FamilyName(tagFont font)
        {
            switch (font)
            {
                case tagFont.fncCourier:
                    return "Liberation Mono";
                case tagFont.fncArial:
                    return "Liberation Sans";
                default:
                    return "Liberation Serif";
            }
        }
    }

    /// <summary>
    /// Finds the Liberation font files for PDFsharp. Bold and italic come from their own files, so
    /// PDFsharp never has to simulate them. Unknown families get Liberation Sans.
    /// </summary>
    internal class LiberationFontResolver : IFontResolver
    {
        private const string FontFolder = "/usr/share/fonts/truetype/liberation/";

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string family = "LiberationSans";
            if (string.Equals(familyName, "Liberation Serif", StringComparison.OrdinalIgnoreCase))
            {
                family = "LiberationSerif";
            }
            else if (string.Equals(familyName, "Liberation Mono", StringComparison.OrdinalIgnoreCase))
            {
                family = "LiberationMono";
            }

            string face = bold ? (italic ? "BoldItalic" : "Bold") : (italic ? "Italic" : "Regular");
            return new FontResolverInfo(family + "-" + face);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(FontFolder + faceName + ".ttf");
        }
    }
}
