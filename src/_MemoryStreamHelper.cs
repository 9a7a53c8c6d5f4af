/*
 * Extension writers for MemoryStream. A ushort or int goes out least significant byte first, so
 * ushort 0x1234 is written as 0x34 then 0x12, and a float goes out as BitConverter's four bytes.
 */
using System;
using System.IO;

public static class _MemoryStreamHelper
{
    public static void Write(this MemoryStream _stream, ushort _value)
    {
        _stream.WriteByte((byte)_value);
        _stream.WriteByte((byte)(_value >> 8));
    }

    public static void Write(this MemoryStream _stream, int _value)
    {
        _stream.WriteByte((byte)_value);
        for (int i = 0; i < 3; i++)
            _stream.WriteByte((byte)(_value >>= 8));
    }

    public static void Write(this MemoryStream _stream, float _value)
    {
        _stream.Write(BitConverter.GetBytes(_value), 0, 4);
    }
}
