/*
 * Checks the CMD buffers and CRC32 as a firmware send fills them. CalcFile gives the CRC and size
 * as ASCII hex. SetTargetSet, SetKind, SetTargetVer and SetTargetBand write into
 * CMD_MCU_TARGET_SET, and SetDataSendParam fills CMD_MCU_DATA_SEND. CMD is set up through its
 * type, so settings made in one test remain for the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using VeldaLix.Models;
using Xunit;

namespace VeldaLix.Tests
{
    /// <summary>
    /// The command buffers and the CRC as TcpControl.DoWork fills them for a firmware file.
    /// </summary>
    public class CmdTests : IDisposable
    {
        /// <summary>
        /// The name ends in _001.002.003 so that Right(name, 11) on the name without extension
        /// yields the version.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "VeldaLixTests-" + Guid.NewGuid().ToString("N") + "_001.002.003.bin");

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void RightTakesTheTailOrTheWholeShortString()
        {
            Assert.Equal("001.002.003", CMD.Right("LORVEVEX-R5220_001.002.003", 11));
            Assert.Equal("1.2", CMD.Right("1.2", 11));
        }

        [Fact]
        public void CrcOfTheCheckStringAndItsSizeGoIntoTheTargetSet()
        {
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes("123456789"));
            byte[] crc, size;

            CRC32.GetInstance().CalcFile(file, out crc, out size);
            CMD.SetTargetSet(size, crc);
            CMD.SetKind("im");
            CMD.SetTargetVer(CMD.Right(Path.GetFileNameWithoutExtension(file), 11) + " ");
            CMD.SetTargetBand("DE2 ");

            // "123456789" is the standard CRC-32 check string. Its CRC is CBF43926 and its size 9,
            // and both are written as eight hex digits.
            Assert.Equal("CBF43926", Encoding.ASCII.GetString(crc));
            Assert.Equal("00000009", Encoding.ASCII.GetString(size));
            Assert.Equal("wlfts S 0000 00 NC im,\"001.002.003 \",\"DE2 \",00000009,CBF43926," + new string(' ', 40) + " \r",
                Encoding.ASCII.GetString(CMD.CMD_MCU_TARGET_SET));
        }

        [Fact]
        public void CrcRegisterCanBeRunInPartsBeforeTheFinalInversion()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");

            uint part = CRC32.GetInstance().getMemCRC32(uint.MaxValue, check, 4);
            // The register starts at all ones and runs over the first 4 bytes. It continues from
            // that value over the other 5 and only then is inverted, which matches a single pass
            // over all 9.
            uint whole = CRC32.GetInstance().getMemCRC32(part, check.Skip(4).ToArray(), 5) ^ uint.MaxValue;

            Assert.Equal(0xCBF43926u, whole);
        }

        [Fact]
        public void DataSendCarriesTheChunkAtItsOffset()
        {
            byte[] image = Enumerable.Range(0, 1500).Select(i => (byte)(i * 3)).ToArray();

            CMD.SetDataSendParam(1024, 476, image);

            byte[] buf = CMD.CMD_MCU_DATA_SEND;
            // 476 bytes from offset 1024 reach the end of the 1500-byte image, so the flag is CE.
            // 1024 is written as 00000400 and 476 as 01DC.
            Assert.Equal("wlfds S 0000 00 CE 00000400,01DC,", Encoding.ASCII.GetString(buf, 0, 33));
            Assert.Equal(image.Skip(1024), buf.Skip(33).Take(476));
            Assert.Equal(33 + 476 + 2, buf.Length);
        }

        [Fact]
        public void SetModeKeepsTheUpdateBitOnceSet()
        {
            CMD.SetMode(2);
            Assert.Equal("setmd S 0000 00 NC 2,00 \r", Encoding.ASCII.GetString(CMD.CMD_SETMODE));

            CMD.SetUpdateBit(0x0C);
            CMD.SetMode(0);
            Assert.Equal("setmd S 0000 00 NC 0,0C \r", Encoding.ASCII.GetString(CMD.CMD_SETMODE));
        }
    }
}
