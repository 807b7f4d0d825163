// Stand-in for BestHTTP's BestHTTP.Decompression.Zlib (GZipStream, CompressionMode): the gzip format through System.IO.Compression.
using System;
using System.IO;

namespace BestHTTP.Decompression.Zlib
{
    public enum CompressionMode
    {
        Compress = 0,
        Decompress = 1
    }

    /// <summary>Reads (Decompress) or writes (Compress) gzip data over another stream, which it
    /// closes when disposed unless leaveOpen.</summary>
    public class GZipStream : Stream
    {
        readonly System.IO.Compression.GZipStream inner;

        public GZipStream(Stream stream, CompressionMode mode) : this(stream, mode, false) { }

        public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
        {
            inner = new System.IO.Compression.GZipStream(stream,
                mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress,
                leaveOpen);
        }

        public override bool CanRead { get { return inner.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return inner.CanWrite; } }
        public override long Length { get { throw new NotSupportedException(); } }
        /// <summary>
        /// Position throws here when read as well as when set, whereas BestHTTP's GZipStream
        /// returns the count of bytes handled so far when it is read.
        /// </summary>
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
        public override void Flush() { inner.Flush(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
