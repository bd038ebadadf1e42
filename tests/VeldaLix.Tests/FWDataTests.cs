/*
 * Builds request packets with FWData and checks them byte by byte. A data send is 19 bytes of
 * command and flags, then offset, length and two commas (14 bytes), then the chunk and a closing
 * space and carriage return. A target set quotes the version and band before size, CRC and meta.
 * Also covers the bare request, the byte swap, the byte sum and the device kind read from a file
 * name.
 */
using System.Linq;
using System.Text;
using VeldaLix.Models;
using Xunit;

namespace VeldaLix.Tests
{
    /// <summary>
    /// The request packets of the firmware update protocol and the helpers they rest on.
    /// </summary>
    public class FWDataTests
    {
        /// <summary>
        /// Reads a slice of a packet as ASCII. FWFlDataTests uses it too.
        /// </summary>
        internal static string Ascii(byte[] buf, int idx, int len)
        {
            return Encoding.ASCII.GetString(buf, idx, len);
        }

        [Fact]
        public void DataSendSplitsAnImageIntoStartMiddleAndShortEndChunks()
        {
            byte[] image = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
            var header = new FWDataHeaderDev();
            byte[] first, mid, last;

            // A 2500-byte image sent in 1024-byte chunks at offsets 0, 1024 and 2048. The last
            // chunk is short: 2500 - 2048 = 452, written as 01C4.
            FWData.GetSendData(header, image, image.Length, 0, 1024, out first);
            FWData.GetSendData(header, image, image.Length, 1024, 1024, out mid);
            FWData.GetSendData(header, image, image.Length, 2048, 1024, out last);

            Assert.Equal("wlfds S 0000 00 CS 00000000,0400,", Ascii(first, 0, 33));
            // A full chunk fills the largest packet: 33 + 1024 + 2 bytes.
            Assert.Equal(FWData.TCP_LEN_MAX, first.Length);
            Assert.Equal("wlfds S 0000 00 CM 00000400,0400,", Ascii(mid, 0, 33));
            Assert.Equal(image.Skip(1024).Take(1024), mid.Skip(33).Take(1024));
            Assert.Equal("wlfds S 0000 00 CE 00000800,01C4,", Ascii(last, 0, 33));
            Assert.Equal(19 + 14 + 452 + 2, last.Length);
            Assert.Equal(image.Skip(2048), last.Skip(33).Take(452));
            Assert.Equal(" \r", Ascii(last, last.Length - 2, 2));
        }

        [Fact]
        public void DataSendOfAnImageThatFitsOneChunkIsNotContinued()
        {
            byte[] image = Enumerable.Repeat((byte)0xA5, 100).ToArray();
            byte[] buf;

            FWData.GetSendData(new FWDataHeaderDev(), image, image.Length, 0, 1024, out buf);

            // 100 bytes fit in the first chunk, so the flag is NC rather than CS, and the length
            // is 0064.
            Assert.Equal("wlfds S 0000 00 NC 00000000,0064,", Ascii(buf, 0, 33));
            Assert.Equal(19 + 14 + 100 + 2, buf.Length);
            Assert.Equal(" \r", Ascii(buf, buf.Length - 2, 2));
        }

        [Fact]
        public void TargetSetQuotesTheVersionOfEitherLayoutAndABlankBand()
        {
            var header = new FWDataHeaderDev(true);
            header.object_id = (uint)FWData.emDevKind.DSP;
            header.obj_ver = Encoding.ASCII.GetBytes("001.002.003 ");
            header.obj_size = 2500;
            header.crc32 = 0x1234ABCD;
            header.meta = Enumerable.Repeat((byte)'M', 40).ToArray();
            byte[] buf;

            FWData.GetTargetSet(header, out buf);

            Assert.Equal(FWData.TCP_LEN_TARGET_SET, buf.Length);
            // 2500 is written as 000009C4. The header has no band, so four spaces are quoted. The
            // 40 meta bytes are copied as they are, and the whole packet is 104 bytes.
            Assert.Equal("wlfts S 0000 00 NC ds,\"001.002.003 \",\"    \",000009C4,1234ABCD," + new string('M', 40) + " \r",
                Ascii(buf, 0, buf.Length));

            // A 4-byte version prints its first three bytes as three-digit fields, and the fourth
            // doesn't appear. The quote starts right after the 22 characters up to "ds,".
            header.obj_ver = new byte[] { 1, 2, 3, 4 };
            FWData.GetTargetSet(header, out buf);

            Assert.Equal("\"001.002.003 \"", Ascii(buf, 22, 14));
        }

        [Fact]
        public void RequestWithoutParametersIsHeaderAndCarriageReturn()
        {
            byte[] buf;

            int len = FWData.GetNonParaCmd(FWData.emCmdKind.FLASH_W_START, out buf);

            Assert.Equal(20, len);
            Assert.Equal("wlfws S 0000 00 NC \r", Ascii(buf, 0, buf.Length));
        }

        [Fact]
        public void ReverseIntSwapsTheByteOrder()
        {
            Assert.Equal(0x78563412, FWData.ReverseInt(0x12345678));
            Assert.Equal(unchecked((int)0xEFBEADDE), FWData.ReverseInt(0xDEADBEEF));
        }

        [Fact]
        public void CalcSumInvertsTheByteSumUnlessTheSumIsAskedFor()
        {
            byte[] buf = { 0xFF, 0x80, 0x90, 0x03 };

            // The three bytes after the first add to 0x80 + 0x90 + 0x03 = 0x113, kept to one byte
            // as 0x13. By default the result comes back inverted as 0xEC. The fourth argument is
            // added to the sum, so 1 gives 0x14.
            Assert.Equal(0xEC, FWData.CalcSum(buf, 1, 3));
            Assert.Equal(0x13, FWData.CalcSum(buf, 1, 3, 0, true));
            Assert.Equal(0x14, FWData.CalcSum(buf, 1, 3, 1, true));
        }

        [Theory]
        [InlineData("LORVEVEX-R3250_FPGA_001.000.000.bit", FWData.emDevKind.BPFPGA)]
        [InlineData("LORVEVEX-DR3120_FPGA_001.000.000.bin", FWData.emDevKind.FPGA)]
        [InlineData("LORVEVEX-DR3120_DSP_001.000.000.ais", FWData.emDevKind.DSP)]
        [InlineData("LORVEVEX-R3250_MCU_001.000.000.bin", FWData.emDevKind.RX_MCU)]
        [InlineData("LORVEVEX-T5201_TX_BP_001.000.000.bin", FWData.emDevKind.TX_BP)]
        [InlineData("LORVEVEX-T5202_001.000.000.bin", FWData.emDevKind.TX_HH)]
        public void TargetKindIsTakenFromTheFileNameInOrder(string name, FWData.emDevKind kind)
        {
            // The same FPGA word gives BPFPGA or FPGA depending on what comes before it. A name
            // with none of the words still maps to TX_HH.
            Assert.Equal(kind, FWData.GetTergetKind(name));
        }
    }
}
