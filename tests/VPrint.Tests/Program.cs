/*
 * Drives the converter from tests by writing its private static settings through reflection,
 * calling its private go method, and then reading the resulting PDF with poppler's command-line
 * tools. Html and Run set up a conversion, and Text, Boxes, Pages and Tool inspect the output. The
 * worker's settings are shared static fields, so every Run overwrites all of them before
 * converting, and the assembly runs its tests one at a time.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObreZa.Tests
{
    /// <summary>
    /// Runs the program's worker, Conv2PDF.go(), as Main would after the page settings, and reads
    /// the PDF it writes with poppler's tools.
    /// </summary>
    static class Program
    {
        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets a fresh, empty
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "vprint-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void Set(string name, object value)
        {
            // Fails with a NullReferenceException if no private static field of that name exists.
            typeof(Conv2PDF).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        public static object Call(string name, params object[] args)
        {
            return typeof(Conv2PDF).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        /// <summary>
        /// Converts with the given arguments into pdf, on US letter pages with half-inch margins
        /// unless said otherwise, and gives the progress dialog's result.
        /// </summary>
        public static DialogResult Run(string pdf, string[] args, string pwd = "", bool points = true,
            short width = 612, short height = 792, short margin = 36)
        {
            // Every field is set on every call, so settings from an earlier test can't leak into
            // this one.
            Set("args", args);
            Set("filename", pdf);
            Set("pageWidth", width);
            Set("pageHeight", height);
            Set("topMargin", margin);
            Set("bottomMargin", margin);
            Set("leftMargin", margin);
            Set("rightMargin", margin);
            Set("isEnglishUnits", points);
            Set("pwd", pwd);
            ProgressForm form = new ProgressForm();
            Set("progForm", form);
            // Converts synchronously, so the dialog's result is read only after go returns.
            Call("go");
            // The result is whatever go left on the form, and Html expects OK.
            return form.DialogResult;
        }

        public static string Tool(string tool, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                // Standard error is drained only so the tool can finish, and its text is
                // discarded.
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                // A nonzero exit gives null rather than partial output.
                return p.ExitCode == 0 ? output : null;
            }
        }

        public static string Text(string pdf, string options = "")
        {
            // The trailing "-" makes pdftotext write to standard output, which Tool returns.
            return Tool("pdftotext", options + " \"" + pdf + "\" -");
        }

        /// <summary>
        /// Converts an HTML file in its own folder, whose other files the callback makes there.
        /// </summary>
        public static string Html(string html, Action<string> files = null)
        {
            string dir = NewFolder();
            // The callback runs before the page is written, so images and other files already
            // exist when the conversion reads the page.
            if (files != null)
                files(dir);
            string page = Path.Combine(dir, "page.html");
            File.WriteAllText(page, html);
            string pdf = Path.Combine(dir, "out.pdf");
            Assert.Equal(DialogResult.OK, Run(pdf, new string[] { "file", page, dir }));
            return pdf;
        }

        public static string Squash(string text)
        {
            // Turns runs of spaces, line breaks and page-break form feeds into single spaces, so
            // "Call\n\fnow" becomes "Call now".
            return String.Join(" ", text.Split(new char[] { ' ', '\n', '\r', '\f' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public static void Image(string file, int width, int height)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.SteelBlue);
                // The Graphics is disposed before saving, so the fill is complete in the PNG.
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        /// <summary>
        /// Gives each word of the PDF with its box: xMin, yMin, xMax and yMax in points.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, double[]> Boxes(string pdf)
        {
            var boxes = new System.Collections.Generic.Dictionary<string, double[]>();
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(Text(pdf, "-bbox"),
                "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\" yMax=\"([0-9.]+)\">([^<]+)<"))
            {
                double[] box = new double[4];
                for (int i = 0; i < 4; i++)
                    box[i] = Double.Parse(m.Groups[i + 1].Value, System.Globalization.CultureInfo.InvariantCulture);
                // Keyed by word text, so a repeated word keeps only the box of its last
                // occurrence.
                boxes[m.Groups[5].Value] = box;
            }
            return boxes;
        }

        public static int Pages(string pdf, string options = "")
        {
            string info = Tool("pdfinfo", options + " \"" + pdf + "\"");
            foreach (string line in info.Split('\n'))
                if (line.StartsWith("Pages:"))
                    return Int32.Parse(line.Substring(6).Trim());
            // -1 means pdfinfo printed no Pages line.
            return -1;
        }
    }
}
