/*
 * Reads and writes the plain values of the binary save formats over a stream: the transaction log,
 * the database files and the local settings. Every value is read back exactly as it was written;
 * a string is its UTF-8 length (-1 for null) followed by its bytes.
 */
using System;
using System.IO;
using System.Text;

namespace aldetor.util
{
    public class DataStream
    {
        private readonly BinaryWriter writer;
        private readonly BinaryReader reader;

        /// <summary>
        /// A writer is made only for a writable stream and a reader only for a readable one; the
        /// Write methods need the first, the Read methods the second. Both leave the stream open
        /// when disposed (last argument true), so the caller keeps ownership of it.
        /// </summary>
        public DataStream(Stream _stream)
        {
            if (_stream.CanWrite)
            {
                writer = new BinaryWriter(_stream, Encoding.UTF8, true);
            }
            if (_stream.CanRead)
            {
                reader = new BinaryReader(_stream, Encoding.UTF8, true);
            }
        }

        public void Write(int _value) { writer.Write(_value); }
        public void Write(ulong _value) { writer.Write(_value); }
        public void Write(long _value) { writer.Write(_value); }
        public void Write(bool _value) { writer.Write(_value); }
        public void Write(float _value) { writer.Write(_value); }
        public void Write(double _value) { writer.Write(_value); }
        /// <summary>
        /// ToBinary keeps the DateTime's Kind through the round trip with ReadDateTime. A TimeSpan
        /// is stored as its tick count.
        /// </summary>
        public void Write(DateTime _value) { writer.Write(_value.ToBinary()); }
        public void Write(TimeSpan _value) { writer.Write(_value.Ticks); }

        public void Write(string _value)
        {
            if (_value == null)
            {
                writer.Write(-1);
                return;
            }
            // The length prefix counts UTF-8 bytes, not chars: "é" is written as length 2 followed
            // by two bytes.
            byte[] bytes = Encoding.UTF8.GetBytes(_value);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        public int ReadInt() { return reader.ReadInt32(); }
        public ulong ReadULong() { return reader.ReadUInt64(); }
        public long ReadLong() { return reader.ReadInt64(); }
        public bool ReadBool() { return reader.ReadBoolean(); }
        public float ReadFloat() { return reader.ReadSingle(); }
        public double ReadDouble() { return reader.ReadDouble(); }
        public DateTime ReadDateTime() { return DateTime.FromBinary(reader.ReadInt64()); }
        public TimeSpan ReadTimeSpan() { return new TimeSpan(reader.ReadInt64()); }

        public string ReadString()
        {
            int length = reader.ReadInt32();
            // Every negative length reads back as null, not only -1.
            if (length < 0)
            {
                return null;
            }
            byte[] bytes = reader.ReadBytes(length);
            // At the end of the stream ReadBytes returns fewer bytes instead of throwing, so a
            // truncated string is turned into an error here.
            if (bytes.Length != length)
            {
                throw new EndOfStreamException();
            }
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
