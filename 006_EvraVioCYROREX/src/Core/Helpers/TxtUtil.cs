using System.Text;
using System.IO;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class TxtUtil
    {
        /// <summary>
        /// Determines a text file's encoding by analyzing its byte order mark (BOM).
        /// Defaults to ASCII when detection of the text file's endianness fails.
        /// </summary>
        /// <param name="filename">The text file to analyze.</param>
        /// <returns>The detected encoding.</returns>
        public static Encoding GetEncoding(string filename)
        {
            var bom = new byte[4];
            // Only the first four bytes are read; a shorter file leaves the remaining entries
            // zero, which the checks below treat as no mark.
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                _ = file.Read(bom, 0, 4);
            }

            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76)
            { return Encoding.UTF7; }
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf)
            { return Encoding.UTF8; }
            // The four-byte UTF-32 little-endian mark begins with the UTF-16 little-endian mark,
            // so it must be tested before the two-byte check below.
            if (bom[0] == 0xff && bom[1] == 0xfe && bom[2] == 0 && bom[3] == 0)
            { return Encoding.UTF32; }
            if (bom[0] == 0xff && bom[1] == 0xfe)
            { return Encoding.Unicode; }
            if (bom[0] == 0xfe && bom[1] == 0xff)
            { return Encoding.BigEndianUnicode; }
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff)
            { return new UTF32Encoding(true, true); }
            // Files without a recognised mark, including UTF-8 without one, fall through to ASCII.
            return Encoding.ASCII;
        }
    }

}
