/*
 * Extension methods write fixed-width numbers as raw BitConverter bytes in the machine's byte
 * order, and read them back the same way. Text is written with a 4-byte length prefix. Every
 * reader goes through ReadBytes, which fills a buffer of exactly the requested size. A value
 * written by a Write method is read back correctly by the matching Read method only when both
 * sides share a byte order and read in the order written.
 */
using System;
using System.IO;
using System.Text;

namespace Ixvotor.Core.Common
{
    public static class StreamExtensionMethods
    {
        /// <summary>
        /// These widths match the sizes of short, int, long and float; DOUBLE_FIELD_LENGTH below
        /// gives a double's 8.
        /// </summary>
        private const int INT16_FIELD_LENGTH = 2;
        private const int INT32_FIELD_LENGTH = 4;
        private const int INT64_FIELD_LENGTH = 8;
        private const int SINGLE_FIELD_LENGTH = 4;

        #region Read

        public static short ReadInt16(this Stream stream)
        {
            byte[] int16 = stream.ReadBytes(INT16_FIELD_LENGTH);
            return BitConverter.ToInt16(int16, 0);
        }

        public static ushort ReadUInt16(this Stream stream)
        {
            byte[] int16 = stream.ReadBytes(INT16_FIELD_LENGTH);
            return BitConverter.ToUInt16(int16, 0);
        }

        public static uint ReadUInt32(this Stream stream)
        {
            byte[] int32 = stream.ReadBytes(INT32_FIELD_LENGTH);
            return BitConverter.ToUInt32(int32, 0);
        }

        public static int ReadInt32(this Stream stream)
        {
            byte[] int32 = stream.ReadBytes(INT32_FIELD_LENGTH);
            return BitConverter.ToInt32(int32, 0);
        }

        public static ulong ReadUInt64(this Stream stream)
        {
            byte[] int64 = stream.ReadBytes(INT64_FIELD_LENGTH);
            return BitConverter.ToUInt64(int64, 0);
        }

        public static long ReadInt64(this Stream stream)
        {
            byte[] int64 = stream.ReadBytes(INT64_FIELD_LENGTH);
            return BitConverter.ToInt64(int64, 0);
        }

        public static float ReadSingle(this Stream stream)
        {
            byte[] s = stream.ReadBytes(SINGLE_FIELD_LENGTH);
            return BitConverter.ToSingle(s, 0);
        }

        private const int DOUBLE_FIELD_LENGTH = 8;
        public static double ReadDouble(this Stream stream)
        {
            byte[] d = stream.ReadBytes(DOUBLE_FIELD_LENGTH);
            return BitConverter.ToDouble(d, 0);
        }

        public static byte[] ReadBytes(this Stream stream)
        {
            // Takes every byte from the current position to the end. This needs a stream that
            // reports Length and Position, and the difference is cast to int, so it must fit in an
            // int.
            return ReadBytes(stream, (int)(stream.Length - stream.Position));
        }

        public static byte[] ReadBytes(this Stream stream, int length)
        {
            // A length of zero gives an empty array, and a negative length throws when the array
            // is created.
            byte[] bytes = new byte[length];
            // Reads until all bytes arrive; the end of the stream before that throws
            // EndOfStreamException.
            stream.ReadExactly(bytes, 0, length);
            return bytes;
        }

        public static string ReadText(this Stream stream, Encoding encoding)
        {
            int length = stream.ReadInt32();
            // The prefix is checked before anything is allocated. A negative length always fails,
            // and on seekable streams a length longer than the remaining bytes fails too; a prefix
            // of 10 with 6 bytes left throws InvalidDataException.
            if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
                throw new InvalidDataException("Invalid text length: " + length);

            byte[] bytes = stream.ReadBytes(length);
            // The encoding must match the one used by WriteText, because the prefix counts bytes,
            // not characters.
            return encoding.GetString(bytes);
        }

        #endregion Read

        public static void WriteUInt16(this Stream stream, ushort value)
        {
            byte[] uint16 = BitConverter.GetBytes(value);
            stream.Write(uint16, 0, INT16_FIELD_LENGTH);
        }

        public static void WriteInt16(this Stream stream, Int16 value)
        {
            byte[] int16 = BitConverter.GetBytes(value);
            stream.Write(int16, 0, INT16_FIELD_LENGTH);
        }

        public static void WriteUInt32(this Stream stream, UInt32 value)
        {
            byte[] int32 = BitConverter.GetBytes(value);
            stream.Write(int32, 0, INT32_FIELD_LENGTH);
        }

        public static void WriteInt32(this Stream stream, Int32 value)
        {
            byte[] int32 = BitConverter.GetBytes(value);
            stream.Write(int32, 0, INT32_FIELD_LENGTH);
        }

        public static void WriteUInt64(this Stream stream, UInt64 value)
        {
            byte[] int64 = BitConverter.GetBytes(value);
            stream.Write(int64, 0, INT64_FIELD_LENGTH);
        }

        public static void WriteInt64(this Stream stream, Int64 value)
        {
            byte[] int64 = BitConverter.GetBytes(value);
            stream.Write(int64, 0, INT64_FIELD_LENGTH);
        }

        public static void WriteSingle(this Stream stream, float value)
        {
            byte[] s = BitConverter.GetBytes(value);
            stream.Write(s, 0, SINGLE_FIELD_LENGTH);
        }

        public static void WriteDouble(this Stream stream, double value)
        {
            byte[] d = BitConverter.GetBytes(value);
            // Writes all 8 bytes that GetBytes returns for a double, the same count that
            // ReadDouble reads back.
            stream.Write(d, 0, DOUBLE_FIELD_LENGTH);
        }

        public static void WriteText(this Stream stream, String value, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(value);
            int length = bytes.Length;
            // The prefix is the encoded byte count: "abc" in UTF-8 writes 3 as four bytes, then
            // three bytes, seven bytes in all.
            stream.WriteInt32(length);
            stream.Write(bytes, 0, bytes.Length);
        }

    }
}
