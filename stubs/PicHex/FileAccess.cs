// Stand-in for the PicHex library (not served by NuGet): reads an Intel HEX file into a memory
// image and writes a part of that image as a binary file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PicHex.PicHexLib
{
    public static class FileAccess
    {
        // Loaded bytes by address.
        private static Dictionary<uint, byte> image = new Dictionary<uint, byte>();

        /// <summary>
        /// Loads the data records of an Intel HEX file, following the extended segment (02) and
        /// extended linear (04) address records up to the end-of-file record (01). A malformed
        /// line, a bad checksum or an unknown record type throws.
        /// </summary>
        public static void ImportP24HEXFile(string path)
        {
            var loaded = new Dictionary<uint, byte>();
            uint baseAddr = 0;
            foreach (string raw in File.ReadLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line[0] != ':' || line.Length < 11 || line.Length % 2 == 0)
                {
                    throw new FormatException("bad HEX record: " + line);
                }
                byte[] rec = new byte[(line.Length - 1) / 2];
                byte sum = 0;
                for (int i = 0; i < rec.Length; i++)
                {
                    rec[i] = byte.Parse(line.Substring(1 + i * 2, 2), NumberStyles.HexNumber);
                    sum += rec[i];
                }
                if (rec.Length != rec[0] + 5)
                {
                    throw new FormatException("bad HEX record length: " + line);
                }
                if (sum != 0)
                {
                    throw new FormatException("bad HEX checksum: " + line);
                }
                uint offset = (uint)((rec[1] << 8) | rec[2]);
                switch (rec[3])
                {
                    case 0x00:
                        for (int i = 0; i < rec[0]; i++)
                        {
                            loaded[baseAddr + offset + (uint)i] = rec[4 + i];
                        }
                        break;
                    case 0x01:
                        image = loaded;
                        return;
                    case 0x02:
                        baseAddr = (uint)((rec[4] << 8) | rec[5]) << 4;
                        break;
                    case 0x04:
                        baseAddr = (uint)((rec[4] << 8) | rec[5]) << 16;
                        break;
                    case 0x03:
                    case 0x05:
                        break;
                    default:
                        throw new FormatException("unknown HEX record type: " + line);
                }
            }
            image = loaded;
        }

        /// <summary>
        /// Writes bytes 0 to size-1 of the loaded image, 0xFF where nothing was loaded.
        /// </summary>
        public static void MakeBinFile(string path, uint size)
        {
            byte[] bin = new byte[size];
            for (uint addr = 0; addr < size; addr++)
            {
                byte value;
                bin[addr] = image.TryGetValue(addr, out value) ? value : (byte)0xFF;
            }
            File.WriteAllBytes(path, bin);
        }
    }
}
