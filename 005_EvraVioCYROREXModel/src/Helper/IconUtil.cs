/*
 * Turns an image location into a base64 PNG data URI for display, with a built-in icon as
 * fallback.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvraVio.CYROREX.Model.Utilities;

namespace EvraVio.CYROREX.Model.Helper
{
    public class IconUtil
    {
        /// <summary>
        /// Any exception from the download or encoding is caught here and replaced by a fixed
        /// embedded PNG data URI, so the caller always gets an image string.
        /// </summary>
        public static async Task<string> ChangeLayoutTypeIcon(string filePath)
        {
            string imgBase64;
            try
            {
                imgBase64 = await ConvertImageToBase64Async(filePath);
            }
            catch (Exception)
            {
                imgBase64 = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAADgAAAA7CAYAAAAuEkmwAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAFtSURBVGhD7ddBTsMwFIRhrkV6D1iw6T2KxIIl0JSovVAFR4mUC2Rt5IUl62mwXT8nyoNZfBLIzcT/AonezfPs/jIGWsdA6xhoHQOtMxN4PTy4r5cneJZiKtBDZykMnKbJdd19MbTRwmKBKCIFbbSweCA6W0qIKfH9uocbgfnA6/Mj3Ag2GYiEIHSWwkAGruRfBC7yr9pWAms1D+z7d3c8vqmh7RpNA0+nD3jZGmi/RjawVByHznPiuNoNpElgqzjtDqIObPU35+P8XvhdvqeWOjC+pIbci9+h0SwQnZWQz2v3JAbmaC8kn9fuSQzM0V5IPq/dkxiYo72QfF67JzEwR3uh+Pnws2ZP2kxgDH2uVjYw93VJe6k4bBh6+JnYLV/fvGaBWpfLAPclk4Hn8yfcRlYPXBsDBQYycGUMFBgYBkuhjRJoKwVtINnAcRzdbtfBlyBoowTaQvxd0PO/yQZax0DrGGgdA61joG2z+wFdYaaTsvvC0QAAAABJRU5ErkJggg==";
            }

            return imgBase64;
        }

        /// <summary>
        /// Downloads the bytes at uri with a new HttpClient, which is disposed when the method
        /// ends. The base64 text gets a PNG data URI header whatever the actual image format.
        /// Failures are logged and rethrown so ChangeLayoutTypeIcon can substitute its default.
        /// </summary>
        private static async Task<string> ConvertImageToBase64Async(string uri)
        {
            try
            {
                using var client = new HttpClient();
                
                var imageBytes = await client.GetByteArrayAsync(uri);
                string base64String = Convert.ToBase64String(imageBytes);

                return "data:image/png;base64," + base64String;
            }
            catch (Exception e)
            {
                DebugLogger.Log(e);
                throw;
            }
        }
    }


}
