using System.IO;
using System.Text;

namespace VeldaLix.Models
{
    /// <summary>
    /// CRC-32 (reflected polynomial 0xEDB88320) of memory and files, reached through GetInstance.
    /// </summary>
    public class CRC32
    {
        private static CRC32 _Instance = new CRC32();
        private readonly uint[] crcTable = new uint[256];

        public static CRC32 GetInstance()
        {
            return _Instance;
        }

        private CRC32()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
                }
                crcTable[n] = c;
            }
        }

        /// <summary>
        /// Runs the CRC register from crc over the first len bytes of data, without the final
        /// inversion; callers seed 0xFFFFFFFF and invert the result.
        /// </summary>
        public uint getMemCRC32(uint crc, byte[] data, uint len)
        {
            for (uint i = 0; i < len; i++)
            {
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        /// <summary>
        /// CRC-32 and length of the file, each as 8 upper-case hex ASCII digits for the target-set
        /// command.
        /// </summary>
        public void CalcFile(string path, out byte[] crc, out byte[] size)
        {
            byte[] data = File.ReadAllBytes(path);
            uint value = getMemCRC32(uint.MaxValue, data, (uint)data.Length) ^ uint.MaxValue;
            crc = Encoding.ASCII.GetBytes(value.ToString("X8"));
            size = Encoding.ASCII.GetBytes(data.Length.ToString("X8"));
        }
    }
}
