/*
 * Reads and edits a Revit shared parameter file as plain text lines. Reading returns every line
 * that starts with "PARAM", which are the parameter definition rows of that format. Deleting
 * rewrites the whole file without the lines that contain a given GUID. The plural form repeats
 * that full read and rewrite once per GUID, so each call reopens the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvraVio.CYROREX.Core.Parameters.Shared
{
    public class SharedParameterFileParser
    {
        public string FilePath { get; }

        public SharedParameterFileParser(string filePath)
        {
            FilePath = filePath;
        }

        public IList<string> ReadSharedParametersFromFile()
        {
            // FileShare.ReadWrite lets this open succeed even while another handle has the file
            // open for reading or writing.
            var fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            IList<string> output = new List<string>();
            using (var streamReader = new StreamReader(fs))
            {
                while (!streamReader.EndOfStream)
                {
                    streamReader.Peek();
                    var line = streamReader.ReadLine();
                    if (line != null && line.StartsWith("PARAM"))
                    {
                        output.Add(line);
                    }
                }
            }

            return output;
        }

        public void DeleteSharedParameterFromFile(string guid)
        {
            var fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            IList<string> output = new List<string>();

            var fileEncoding = System.Text.Encoding.Default;
            using (var streamReader = new StreamReader(fs))
            {
                // Peek makes the reader fill its buffer and detect any byte order mark, so
                // CurrentEncoding is the file's real encoding before it is stored for the rewrite.
                streamReader.Peek();
                fileEncoding = streamReader.CurrentEncoding;
                while (!streamReader.EndOfStream)
                {
                    var line = streamReader.ReadLine();
                    // This is a substring test, so any line that mentions the GUID anywhere is
                    // dropped; the surviving lines keep their original order.
                    if (!line.Contains(guid))
                    {
                        output.Add(line);
                    }
                }
            }

            // FileMode.Create truncates the file, which is why all kept lines are buffered in
            // output first; disposing the reader above has already released the read handle.
            var fsWrite = new FileStream(FilePath, FileMode.Create, FileAccess.Write);
            using (var streamWriter = new StreamWriter(fsWrite, fileEncoding))
            {
                foreach (var line in output)
                {
                    streamWriter.WriteLine(line);
                }

                streamWriter.Close();
            }
        }

        public void DeleteSharedParametersFromFile(IList<string> guids)
        {
            foreach (var guid in guids)
            {
                DeleteSharedParameterFromFile(guid);
            }
        }
    }
}
