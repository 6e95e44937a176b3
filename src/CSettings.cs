/*
 * Holds shared static lookup tables, each mapping a string name to an integer code, and declares
 * the delegate used for conversion progress callbacks carrying a ConvProgressEventArgs.
 */
using System.Collections.Generic;


namespace ObreZa
{
    static class Settings
    {
       
        internal static Dictionary<string, int> m_sModes;
        internal static Dictionary<string, int> m_smpOrientations;
        internal static Dictionary<string, int> m_smpCompressModes;
        internal static Dictionary<string, int> m_sptoEmbedModes;
        internal static Dictionary<string, int> m_sttoEmbedModes;
        internal static Dictionary<string, int> m_scompressModes;
        internal static Dictionary<string, int> m_sfontModes;
        

        
    }

    public delegate void  ConvProgressHandler (ConvProgressEventArgs e);
}
