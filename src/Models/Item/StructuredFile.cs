using System;
using System.IO;

namespace VeldaLix.Models.Item
{
    /// <summary>
    /// A file read as fixed-layout structures and raw byte runs, one after the other.
    /// </summary>
    public class StructuredFile : IDisposable
    {
        private FileStream mStream;

        public void Open(string path, FileMode mode)
        {
            mStream = new FileStream(path, mode, FileAccess.Read);
        }

        /// <summary>
        /// Reads Marshal.SizeOf(T) bytes into value; returns the number of bytes read.
        /// </summary>
        public long Read<T>(out T value) where T : struct
        {
            byte[] buf = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(T))];
            int len = Read(buf, 0, buf.Length);
            FWData.CopyByteToStrct(buf, out value);
            return len;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return mStream.Read(buffer, offset, count);
        }

        public void Dispose()
        {
            if (mStream != null)
            {
                mStream.Dispose();
                mStream = null;
            }
        }
    }
}
