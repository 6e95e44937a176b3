using System;
using System.IO;
using System.Net;
using REFluidPDF2Lib;

namespace ObreZa
{
    /// <summary>
    /// An image in a cell. Its src is fetched to a local file, which Render places on the page at
    /// the width and height the cell laid out.
    /// </summary>
    class ImageContent : CellContent
    {
        /// <summary>
        /// The folder or web address that relative image references of the current document
        /// resolve against. HTML2PDF sets it for each document.
        /// </summary>
        private static string baseLocation = "";

        private short m_width;
        private short m_height;
        private string m_src;
        private string m_local;

        public ImageContent(Cell parent)
        {
            m_parent = parent;
            m_width = 0;
            m_height = 0;
            m_src = "";
            m_local = "";
        }

        public static void setBaseLocation(string location)
        {
            baseLocation = location == null ? "" : location;
        }

        public short getWidth()
        {
            return m_width;
        }

        public void setWidth(short width)
        {
            m_width = width;
        }

        public short getHeight()
        {
            return m_height;
        }

        public void setHeight(short height)
        {
            m_height = height;
        }

        public string getSrc()
        {
            return m_src;
        }

        /// <summary>
        /// When the width or height was not given, the image is fetched now and its own pixel size
        /// fills in the missing one, since the cell lays images out before rendering.
        /// </summary>
        public void setSrc(string src)
        {
            m_src = src;
            if (m_width > 0 && m_height > 0)
                return;
            try
            {
                m_local = getFile(src);
                ISystemUtility util = new SystemUtilityClass();
                if (m_width <= 0)
                    m_width = (short)util.get_ImageWidth(m_local);
                if (m_height <= 0)
                    m_height = (short)util.get_ImageHeight(m_local);
            }
            catch (Exception)
            {
                m_local = "";
            }
        }

        public string getLocal()
        {
            return m_local;
        }

        public void setLocal(string local)
        {
            m_local = local;
        }

        /// <summary>
        /// Gives a local file for an image reference: an absolute path or file: address as it is,
        /// an http or https address downloaded to a temporary file, and anything else resolved
        /// against the base location. Throws when the file can't be had.
        /// </summary>
        public static string getFile(string src)
        {
            Uri uri;
            if (!Path.IsPathRooted(src) && !Uri.TryCreate(src, UriKind.Absolute, out uri))
            {
                if (Uri.TryCreate(baseLocation, UriKind.Absolute, out uri) && !uri.IsFile)
                    src = new Uri(uri, src).AbsoluteUri;
                else
                    src = Path.Combine(uri != null ? uri.LocalPath : baseLocation, src);
            }

            if (Uri.TryCreate(src, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                string tmp = Path.GetTempFileName();
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(uri, tmp);
                }
                return tmp;
            }

            string file = (uri != null && uri.IsFile) ? uri.LocalPath : src;
            if (!File.Exists(file))
                throw new FileNotFoundException("Image not found", file);
            return file;
        }

        /// <summary>
        /// Places the image with its top at the cursor. An image that would cross the top of the
        /// page holding its bottom starts at that page's top margin instead. An image that can't be
        /// fetched is skipped.
        /// </summary>
        public override void Render(PageManager pageMgr)
        {
            base.Render(pageMgr);
            TextContent.forceNewTextPos();

            string file;
            try
            {
                file = m_local.Length > 0 ? m_local : getFile(m_src);
            }
            catch (Exception)
            {
                return;
            }

            IPDFPage page = pageMgr.getPage(m_cursorY + m_height);
            short yRel = pageMgr.getRelativeY(page, m_cursorY);
            if (yRel < pageMgr.getTopMargin())
            {
                m_cursorY += pageMgr.getTopMargin() - yRel;
                yRel = pageMgr.getTopMargin();
            }

            page.AddImage(file, m_cursorX, page.PageHeight - (yRel + m_height), m_width, m_height, 0, 300);

            m_cursorX += m_width;
            m_cursorY += m_height;
        }
    }
}
