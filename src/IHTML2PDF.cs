using System;
using System.Runtime.InteropServices;


namespace ObreZa
{
    /// <summary>
    /// Defines the methods available on the HTML2PDF object
    /// </summary>
    [Guid("E0220AA5-0C48-4e92-9AA8-2ED5A8873CDD")]
    public interface IHTML2PDF
    {
        

        /// <summary>
        /// Defines the margins of each page in pixels
        /// </summary>
        /// <param name="topMargin">Top Margin of each page in pixels</param>
        /// <param name="bottomMargin">Bottom Margin of each page in pixels</param>
        /// <param name="leftMargin">Left Margin of each page in pixels</param>
        /// <param name="rightMargin">Right Margin of each page in pixels</param>
        void setMargins(short topMargin, short bottomMargin, 
            short leftMargin, short rightMargin);

        /// <summary>
        /// Sets page size of the resultant PDF output
        /// </summary>
        /// <param name="width">Width of each page in pixels</param>
        /// <param name="height">Height of each page in pixels</param>
        void setPageSize(short width, short height);
        
        /// <summary>
        /// Adds an HTML string to the end of the output
        /// </summary>
        /// <param name="html">an HTML string to add to the output</param>
        void addHTML(string html, string url);

        /// <summary>
        /// Saves the HTML2PDF object to a PDF file, specifying the consumer of the object for licensing purposes
        /// </summary>
        /// <param name="PDFFileName">An absolute path for the output PDF</param>
        /// <param name="Consumer">a string identifying the consumer of the object for licensing purposes</param>
        void Save(string PDFFileName, string Consumer, string Key);

        
        
        
    }
}
