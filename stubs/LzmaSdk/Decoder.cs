// Stand-in for the LZMA SDK's C# decoder (SevenZip.Compression.LZMA): BundleManager and LoadBaseState
// unpack LZMA-packed bundles and files with it. The decoding itself is SharpCompress's LZMA decoder.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        private readonly SharpCompress.Compressors.LZMA.Decoder _decoder = new SharpCompress.Compressors.LZMA.Decoder();

        /// <summary>The 5 property bytes at the head of an LZMA stream (lc/lp/pb and dictionary size).</summary>
        public void SetDecoderProperties(byte[] properties)
        {
            _decoder.SetDecoderProperties(properties);
        }

        /// <summary>Unpacks from inStream to outStream until outSize bytes are written.</summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            _decoder.Code(inStream, outStream, inSize, outSize, progress);
        }
    }
}
