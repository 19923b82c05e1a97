/*
 * Tests ZLib by round-tripping byte and uint arrays through compression, and checks that
 * uncompressing with a declared length shorter than the data throws a ZLibException carrying error
 * code -5.
 */
using System.Linq;
using NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    public class ZLibTests
    {
        [Fact]
        public void CompressAndUncompress_RoundTripBytesAndUInts()
        {
            byte[] bytes = Enumerable.Range(0, 5000).Select(i => (byte)(i % 7)).ToArray();
            byte[] compressedBytes = ZLib.Compress(bytes);
            Assert.True(compressedBytes.Length < bytes.Length);
            Assert.Equal(bytes, ZLib.Uncompress(compressedBytes, (ulong)bytes.Length));

            uint[] words = Enumerable.Range(0, 3000).Select(i => (uint)(i * 65537)).ToArray();
            byte[] compressedWords = ZLib.Compress(words);
            // The expected length is given in bytes: 3000 words times 4 bytes is 12000.
            Assert.Equal(words, ZLib.UncompressAsUInt32Array(compressedWords, (ulong)words.Length * 4));
        }

        [Fact]
        public void Uncompress_WithTooShortLength_Throws()
        {
            // 1000 zero bytes uncompress to more than the 10 bytes allowed below.
            byte[] compressed = ZLib.Compress(new byte[1000]);
            var exception = Assert.Throws<ZLibException>(() => ZLib.Uncompress(compressed, 10));
            Assert.Equal(-5, exception.ErrorCode);
        }
    }
}
