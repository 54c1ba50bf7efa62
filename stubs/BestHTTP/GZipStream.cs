// Stand-in for BestHTTP's zlib port (BestHTTP.Decompression.Zlib, not shipped): GZipStream hands on to System.IO.Compression.
using System.IO;

namespace BestHTTP.Decompression.Zlib
{
    public enum CompressionMode
    {
        Compress,
        Decompress,
    }

    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Decompress ? System.IO.Compression.CompressionMode.Decompress : System.IO.Compression.CompressionMode.Compress)
        {
        }
    }
}
