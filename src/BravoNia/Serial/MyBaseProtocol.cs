using System;
using System.Net;

namespace BravoNia.Serial
{
    /// <summary>
    /// Frames and downloads that the serial upgrade uses.
    /// </summary>
    public static class MyBaseProtocol
    {
        /// <summary>
        /// The bootloader's version request: read one word of register 0x0100, the register the
        /// bootloader request is written to.
        /// </summary>
        public static readonly byte[] InstructionsReadVersion = { 1, 3, 1, 0, 0, 1 };

        /// <summary>
        /// The instruction with its CRC-16 after it.
        /// </summary>
        public static byte[] ReadSoftVersionData(byte[] instruction)
        {
            byte[] frame = new byte[instruction.Length + 2];
            instruction.CopyTo(frame, 0);
            WriteCrc(frame);
            return frame;
        }

        /// <summary>
        /// Downloads the file into buffer and returns its length. Throws when the download fails
        /// or the file does not fit.
        /// </summary>
        public static int HttpDownloadFile(string url, byte[] buffer)
        {
            using (WebClient client = new WebClient())
            {
                byte[] data = client.DownloadData(url);
                data.CopyTo(buffer, 0);
                return data.Length;
            }
        }

        /// <summary>
        /// Modbus CRC-16 (polynomial 0xA001, start 0xFFFF) of the first length bytes.
        /// </summary>
        public static ushort CalculateCrc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Puts the CRC-16 of all bytes before them into the last two bytes, low byte first.
        /// </summary>
        public static void WriteCrc(byte[] frame)
        {
            ushort crc = CalculateCrc(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)(crc & 0xFF);
            frame[frame.Length - 1] = (byte)(crc >> 8);
        }
    }
}
