/*
 * Converts byte arrays to and from GZip format entirely in memory.
 */
using System.IO;
using System.IO.Compression;

namespace EVRALIX.Utility
{
  public static class Compression
  {
    public static byte[] CompressGZip(byte[] raw)
    {
      using (MemoryStream output = new MemoryStream())
      {
        // Passing true keeps output open when the GZip stream is disposed; that disposal writes
        // the final compressed block, so ToArray runs only after it.
        using (GZipStream gz = new GZipStream(output, CompressionMode.Compress, true))
        {
          gz.Write(raw, 0, raw.Length);
        }
        return output.ToArray();
      }
    }

    public static byte[] DecompressGZip(byte[] gzipBytes)
    {
      using (var decompressionStream = new GZipStream(new MemoryStream(gzipBytes),
                                                      CompressionMode.Decompress))
      {
        int chunkSize = 4096;
        byte[] buffer = new byte[chunkSize];
        using (MemoryStream output = new MemoryStream())
        {
          int count = 0;
          do
          {
            // Read may return fewer than chunkSize bytes before the end and returns 0 only once
            // all data is read, which ends the loop.
            count = decompressionStream.Read(buffer, 0, chunkSize);
            if (count > 0)
            {
              output.Write(buffer, 0, count);
            }
          }
          while (count > 0);
          return output.ToArray();
        }
      }
    }
  }
}
