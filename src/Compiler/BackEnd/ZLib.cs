using System;
using System.Runtime.InteropServices;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    /// <summary>
    /// Thin P/Invoke wrapper over zlib's one-shot compress and uncompress in the named native
    /// library. Every buffer is allocated on the managed side, and every native return code goes
    /// through TestForError.
    /// </summary>
    public sealed class ZLib
    {
        private const string DllName = "NationalInstruments.PatternBasedDigital.Zlib.dll";

        [DllImport(DllName, ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern ReturnCode compress(
            byte[] dest,
            ref ulong destLen,
            byte[] source,
            ulong sourceLen
            );

        /// <summary>
        /// This overload passes a UInt32 array as the source, so sourceLen must be given in bytes,
        /// not elements.
        /// </summary>
        [DllImport(DllName, ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern ReturnCode compress(
            byte[] dest,
            ref ulong destLen,
            uint[] source,
            ulong sourceLen
            );

        [DllImport(DllName, ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern ulong compressBound(
            ulong sourceLen
            );

        [DllImport(DllName, ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern ReturnCode uncompress(
            byte[] dest,
            ref ulong destLen,
            byte[] source,
            ulong sourceLen
            );

        [DllImport(DllName, ExactSpelling = true, CharSet = CharSet.Ansi)]
        private static extern ReturnCode uncompress(
            uint[] dest,
            ref ulong destLen,
            byte[] source,
            ulong sourceLen
            );

        public static byte[] Compress(byte[] uncompressedData)
        {
            UInt64 uncompressedDataLength = Convert.ToUInt64(uncompressedData.Length);
            // compressBound gives the worst-case compressed size, so compress always has room.
            // destLen is in/out: it holds the capacity on entry and the size actually written on
            // return.
            UInt64 compressedDataLength = compressBound(uncompressedDataLength);

            var compressedData = new byte[compressedDataLength];
            TestForError(compress(compressedData,
                ref compressedDataLength,
                uncompressedData,
                uncompressedDataLength));

            // Trims the buffer to the real compressed size. Convert.ToInt32 throws
            // OverflowException above Int32.MaxValue.
            Array.Resize(ref compressedData, Convert.ToInt32(compressedDataLength));
            return compressedData;
        }

        public static byte[] Compress(UInt32[] uncompressedData)
        {
            // zlib takes the length in bytes, at 4 bytes per element; for example, 10 elements
            // give 40 bytes. The product is computed as Int32 before conversion.
            UInt64 uncompressedDataLength = Convert.ToUInt64(uncompressedData.Length * 4);
            UInt64 compressedDataLength = compressBound(uncompressedDataLength);

            var compressedData = new byte[compressedDataLength];
            TestForError(compress(compressedData,
                ref compressedDataLength,
                uncompressedData,
                uncompressedDataLength));

            Array.Resize(ref compressedData, Convert.ToInt32(compressedDataLength));
            return compressedData;
        }

        public static byte[] Uncompress(byte[] compressedData, UInt64 uncompressedLength)
        {
            // Documentation for this method is in normal zlib.  Among the much more restrictive things we do here are:
            //      - Use only the default allocator functions
            //      - Allocate only using new.  This means that we are not guaranteed to handle streams compressed
            //        with a hacked-up zlib implementation that emits Z_SYNC_FLUSH points where the uncompressed
            //        size is not TEST_SYNC_INTERVAL.

            UInt64 compressedLength = Convert.ToUInt64(compressedData.Length);
            // uncompress overwrites destLen with the count actually written, so the caller's value
            // is kept for the check below.
            UInt64 localUncompressedLength = uncompressedLength;

            // The caller must pass the exact uncompressed size. If the data would need more room,
            // zlib returns BufferError, which TestForError turns into a ZLibException.
            var uncompressedData = new byte[uncompressedLength];
            TestForError(uncompress(uncompressedData,
                                    ref localUncompressedLength,
                                    compressedData,
                                    compressedLength));

            // Output shorter than expected is treated as a failure, so a partly filled array is
            // never returned.
            if (localUncompressedLength != uncompressedLength)
            {
                // we don't know of any zlib behavior that could cause this, so we choose to throw
                throw new ZLibException(LocalizedStrings.ZLibUncompressFailed);
            }

            return uncompressedData;
        }

        public static UInt32[] UncompressAsUInt32Array(byte[] compressedData, UInt64 uncompressedLengthInBytes)
        {
            // The result is a UInt32 array, so the byte count must be whole elements; for example,
            // 12 bytes give 3 elements, while 10 bytes throw here before any native call.
            if (uncompressedLengthInBytes % 4 != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(uncompressedLengthInBytes));
            }

            // Documentation for this method is in normal zlib.  Among the much more restrictive things we do here are:
            //      - Use only the default allocator functions
            //      - Allocate only using new.  This means that we are not guaranteed to handle streams compressed
            //        with a hacked-up zlib implementation that emits Z_SYNC_FLUSH points where the uncompressed
            //        size is not TEST_SYNC_INTERVAL.

            UInt64 compressedLength = Convert.ToUInt64(compressedData.Length);
            UInt64 localUncompressedLength = uncompressedLengthInBytes;

            var uncompressedData = new UInt32[uncompressedLengthInBytes/4];
            TestForError(uncompress(uncompressedData,
                                    ref localUncompressedLength,
                                    compressedData,
                                    compressedLength));

            if (localUncompressedLength != uncompressedLengthInBytes)
            {
                // we don't know of any zlib behavior that could cause this, so we choose to throw
                throw new ZLibException(LocalizedStrings.ZLibUncompressFailed);
            }

            return uncompressedData;
        }

        /// <summary>
        /// Only Ok passes. StreamEnd and NeedDict are reported as unexpected together with every
        /// other code, and the raw code is kept in ErrorCode.
        /// </summary>
        private static void TestForError(ReturnCode code)
        {
            switch (code)
            {
                case ReturnCode.Ok:
                    break;
                case ReturnCode.MemoryError:
                case ReturnCode.BufferError:
                case ReturnCode.DataError:
                    throw new ZLibException(LocalizedStrings.ZLibCompressionFailed, (Int32)code);
                default:
                    throw new ZLibException(LocalizedStrings.ZLibUnexpectedReturnCode, (Int32)code);
            }
        }

        /// <summary>
        /// Values match zlib's native return codes and are compared directly with what the library
        /// returns, so they must not be renumbered.
        /// </summary>
        private enum ReturnCode
        {
            Ok = 0,
            StreamEnd = 1,
            NeedDict = 2,
            Errno = -1,
            StreamError = -2,
            DataError = -3,
            MemoryError = -4,
            BufferError = -5,
            VersionError = -6
        }
    }

    /// <summary>
    /// Derives from ExternalException so the native return code can travel in ErrorCode.
    /// </summary>
    public class ZLibException : ExternalException
    {
        public ZLibException()
        {
        }

        public ZLibException(string message, int errorCode)
            : base(message, errorCode)
        {
        }

        public ZLibException(string message)
            : base(message)
        {
        }

        public ZLibException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
