/*
 * Collects file streams so that disposing the list disposes each added stream, in the order the
 * streams were added.
 */
using System.IO;
using System.Collections.Generic;

namespace mitaVex
{
    internal class SelbstLoeschendeFileStreamList : System.IDisposable
    {
        List<FileStream> streams = new List<FileStream>();
        public void Dispose()
        {
            foreach (var stream in streams)
            {
                stream.Dispose();
            }
        }

        internal void Add(FileStream filestream)
        {
            streams.Add(filestream);
        }
    }
}
