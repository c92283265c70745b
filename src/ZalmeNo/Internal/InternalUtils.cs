/*
 * GZip helpers for byte arrays, plus a helper that keeps a given transaction id or makes a new one
 * from a GUID.
 */
using System;
using System.IO;
using System.IO.Compression;
using Google.Protobuf;

namespace ZalmeNo.Internal
{
    public static class InternalUtils
    {
        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // The GZip stream is disposed before ToArray so its last block is written into
                // output; reading it earlier would give truncated data.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }

        public static ByteString CheckAndGetTrx(ByteString trx)
        {
            // A null or empty trx becomes the 16 bytes of a new GUID; any other trx is returned
            // unchanged.
            return trx == null || trx.IsEmpty ? ByteString.CopyFrom(Guid.NewGuid().ToByteArray()) : trx;
        }
    }
}
