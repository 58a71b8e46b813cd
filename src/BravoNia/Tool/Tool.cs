namespace BravoNia.Tool
{
    public static class Tool
    {
        // CRC-8 of the Wi-Fi provisioning frame: polynomial 0x31 (reflected 0x8C), initial value 0.
        public static byte CRC8(byte[] data)
        {
            byte crc = 0;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (byte)((crc >> 1) ^ 0x8C) : (byte)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
