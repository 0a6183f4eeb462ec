/*
 * Reads and writes single-byte, zero-terminated strings. Each char is stored as its low byte, so
 * only characters below 256 round-trip, and an embedded '\0' ends the string early on read.
 */
using System.IO;

public class F2UBinaryUtils{
    public const byte MAGIC_BINARY_BYTE = 137;
    public  static string ReadNullTerminatedString (BinaryReader binaryReader)
    {
        string result = string.Empty;
 
        byte curByte = binaryReader.ReadByte();
        while(curByte != 0)
        {
            result += (char)curByte;
            curByte = binaryReader.ReadByte();
        }
 
        return result;
    }
 
    public static void WriteNullTerminatedString (string value, BinaryWriter binaryWriter)
    {
        for (int i = 0; i < value.Length; i++){
            binaryWriter.Write((byte)value[i]);
        }        
        binaryWriter.Write((byte)0);
    }
}
