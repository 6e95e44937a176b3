namespace ObreZa
{
    /// <summary>
    /// Carries the progress of a conversion, in percent, from the converter to whoever listens.
    /// </summary>
    public class ConvProgressEventArgs
    {
        private int m_progress;

        public ConvProgressEventArgs(int progress)
        {
            m_progress = progress;
        }

        public int Progress
        {
            get { return m_progress; }
        }
    }

    /// <summary>
    /// The one progress event of a conversion. RTF2HTML and CellContent.Render raise it, and
    /// Conv2PDF.Main listens to move the progress bar.
    /// </summary>
    static class ConvProgressEvent
    {
        public static event ConvProgressHandler ConvProgress;

        public static void OnConvProgressEvent(ConvProgressEventArgs e)
        {
            ConvProgressHandler handler = ConvProgress;
            if (handler != null)
            {
                handler(e);
            }
        }
    }
}
