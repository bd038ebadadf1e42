/*
 * Writes firmware containers into a temporary directory and reads them with
 * FWFlData.ReadContainerFile, which fills Header and dicDevData keyed by device kind. MakeCmdList
 * then turns the objects that were read into lsCmdBegin, one command list per device in
 * dicCmdDevData, and lsCmdEnd. GetDevData builds the same kind of object from a bare image. The
 * writer produces both layouts, so the read test runs against either.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VeldaLix.Models;
using Xunit;

namespace VeldaLix.Tests
{
    /// <summary>
    /// Firmware containers read from files, and the command list sent for them.
    /// </summary>
    public class FWFlDataTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a fresh directory, created in the constructor and deleted with
        /// its files in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "VeldaLixTests-" + Guid.NewGuid().ToString("N"));

        public FWFlDataTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// One object of a container: id, payload and, where set, a header size other than the payload's.
        /// </summary>
        private class Obj
        {
            public uint Id;
            public byte[] Data;
            /// <summary>
            /// When Size is null, the header size is the payload length. A larger value makes the
            /// header claim more bytes than the file holds.
            /// </summary>
            public uint? Size;
        }

        /// <summary>
        /// BitConverter gives the machine's own order, little-endian on the usual platforms;
        /// reversing the bytes gives big-endian.
        /// </summary>
        private static byte[] Int(uint value, bool bigEndian)
        {
            byte[] b = BitConverter.GetBytes(value);
            return bigEndian ? b.Reverse().ToArray() : b;
        }

        /// <summary>
        /// The version-string layout stores 12-byte versions and little-endian numbers; the older
        /// one 4-byte versions and big-endian numbers.
        /// </summary>
        private string WriteContainer(string name, bool verString, params Obj[] objs)
        {
            bool big = !verString;
            var bytes = new List<byte>();
            // The container header holds its id, the object count, a version, then 12 and 40 zero
            // bytes.
            bytes.AddRange(Int(0x00000102, big));
            bytes.AddRange(Int((uint)objs.Length, big));
            // The version is 12 ASCII characters in one layout and 4 bytes in the other, so the
            // flag passed to ReadContainerFile has to match the layout written.
            bytes.AddRange(verString ? Encoding.ASCII.GetBytes("001.002.003 ") : new byte[] { 1, 2, 3, 0 });
            bytes.AddRange(new byte[12 + 40]);
            // Each object holds its id, 8 zero bytes, size, CRC, version and 40 spaces of meta,
            // followed by the payload.
            foreach (Obj obj in objs)
            {
                bytes.AddRange(Int(obj.Id, big));
                bytes.AddRange(new byte[8]);
                bytes.AddRange(Int(obj.Size ?? (uint)obj.Data.Length, big));
                // CRC-32 with the register started at all ones and inverted at the end, the same
                // form the read object's crc32 is checked against.
                bytes.AddRange(Int(CRC32.GetInstance().getMemCRC32(uint.MaxValue, obj.Data, (uint)obj.Data.Length) ^ uint.MaxValue, big));
                bytes.AddRange(verString ? Encoding.ASCII.GetBytes("004.005.006 ") : new byte[] { 4, 5, 6, 0 });
                bytes.AddRange(Enumerable.Repeat((byte)' ', 40));
                bytes.AddRange(obj.Data);
            }
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, bytes.ToArray());
            return path;
        }

        private static byte[] Data(int len, int seed)
        {
            return Enumerable.Range(0, len).Select(i => (byte)(i + seed)).ToArray();
        }

        [Fact]
        public void ContainerOfEitherLayoutIsReadAndAnUnknownObjectSkipped()
        {
            foreach (bool verString in new[] { true, false })
            {
                byte[] dsp = Data(300, 1), fpga = Data(40, 9);
                // The middle object has an id with no known kind. It sits between two known
                // objects, so skipping it must still land on the FPGA data after it.
                string path = WriteContainer("pack.bin", verString,
                    new Obj { Id = (uint)FWData.emDevKind.DSP, Data = dsp },
                    new Obj { Id = 0x00990000, Data = Data(17, 5) },
                    new Obj { Id = (uint)FWData.emDevKind.FPGA, Data = fpga });
                var fl = new FWFlData();
                string err;

                Assert.True(fl.ReadContainerFile(path, verString, out err));

                Assert.Equal(string.Empty, err);
                Assert.Equal(0x00000102u, fl.Header.container_id);
                // The count is the header's 3, even though only two objects end up in dicDevData.
                Assert.Equal(3u, fl.Header.obj_num);
                Assert.Equal(new List<FWData.emDevKind> { FWData.emDevKind.DSP, FWData.emDevKind.FPGA }, fl.dicDevData.Keys);
                Assert.Equal(dsp, fl.dicDevData[FWData.emDevKind.DSP].FrmData);
                Assert.Equal(fpga, fl.dicDevData[FWData.emDevKind.FPGA].FrmData);
                FWDataDev dev = fl.dicDevData[FWData.emDevKind.FPGA];
                Assert.Equal(40u, dev.obj_size);
                Assert.Equal(CRC32.GetInstance().getMemCRC32(uint.MaxValue, fpga, 40) ^ uint.MaxValue, dev.crc32);
                Assert.Equal(verString ? Encoding.ASCII.GetBytes("004.005.006 ") : new byte[] { 4, 5, 6, 0 }, dev.obj_ver);
            }
        }

        [Fact]
        public void ContainerWithAnObjectLargerThanTheFileIsRefused()
        {
            // The header claims 5000 bytes, but only 10 follow.
            string path = WriteContainer("big.bin", true,
                new Obj { Id = (uint)FWData.emDevKind.DSP, Data = Data(10, 0), Size = 5000 });
            string err;

            Assert.False(new FWFlData().ReadContainerFile(path, true, out err));
        }

        [Fact]
        public void ContainerWithADuplicateObjectIsRefusedWithAReason()
        {
            // Two DSP objects, so the second would need the same dicDevData key as the first.
            string path = WriteContainer("dup.bin", true,
                new Obj { Id = (uint)FWData.emDevKind.DSP, Data = Data(10, 0) },
                new Obj { Id = (uint)FWData.emDevKind.DSP, Data = Data(10, 3) });
            string err;

            Assert.False(new FWFlData().ReadContainerFile(path, true, out err));
            Assert.NotEqual(string.Empty, err);
        }

        [Fact]
        public void CommandListSendsEachObjectInChunksBetweenStartAndEnd()
        {
            string path = WriteContainer("LORVEVEX-DR3120_001.002.003.bin", true,
                new Obj { Id = (uint)FWData.emDevKind.FPGA, Data = Data(100, 2) },
                new Obj { Id = (uint)FWData.emDevKind.DSP, Data = Data(2500, 1) });
            var fl = new FWFlData();
            string err;
            Assert.True(fl.ReadContainerFile(path, true, out err));

            fl.MakeCmdList();

            Assert.Equal(new List<FWData.emCmdKind> { FWData.emCmdKind.FLASH_W_START, FWData.emCmdKind.GET_MODEL }, fl.lsCmdBegin.Select(c => c.cmdKind));
            // DSP comes before FPGA here, although the file stores FPGA first.
            Assert.Equal(new List<FWData.emDevKind> { FWData.emDevKind.DSP, FWData.emDevKind.FPGA }, fl.dicCmdDevData.Keys);
            List<FWSendData> dsp = fl.dicCmdDevData[FWData.emDevKind.DSP];
            Assert.Equal(new List<FWData.emCmdKind> { FWData.emCmdKind.TARGET_SET, FWData.emCmdKind.DATA_SEND, FWData.emCmdKind.DATA_SEND,
                FWData.emCmdKind.DATA_SEND, FWData.emCmdKind.FLASH_VERIFY }, dsp.Select(c => c.cmdKind));
            // The 2500-byte DSP image goes as chunks of 1024, 1024 and 452 bytes. Each packet adds
            // the 33-byte header and 2 closing bytes, giving 1059, 1059 and 487.
            Assert.Equal(new[] { 1059, 1059, 487 }, dsp.Skip(1).Take(3).Select(c => c.sendDataLen));
            // 100 bytes fit in one chunk, so the list is the target set, one data send and the
            // verify.
            Assert.Equal(3, fl.dicCmdDevData[FWData.emDevKind.FPGA].Count);
            Assert.Equal(new List<FWData.emCmdKind> { FWData.emCmdKind.FLASH_W_END }, fl.lsCmdEnd.Select(c => c.cmdKind));
        }

        [Fact]
        public void CommandListOfAnR3250FpgaFileHasNoEndCommand()
        {
            string path = WriteContainer("LORVEVEX-R3250_FPGA_001.002.003.bin", true,
                new Obj { Id = (uint)FWData.emDevKind.BPFPGA, Data = Data(10, 0) });
            var fl = new FWFlData();
            string err;
            Assert.True(fl.ReadContainerFile(path, true, out err));

            fl.MakeCmdList();

            // With this file name, MakeCmdList adds no FLASH_W_END.
            Assert.Empty(fl.lsCmdEnd);
        }

        [Fact]
        public void BareImageBecomesAnObjectWithItsCrcAndASpaceMeta()
        {
            byte[] image = Data(2500, 4);
            var fl = new FWFlData();
            FWDataDev dev;

            // The version is given as a 12-character string with a trailing space.
            Assert.True(fl.GetDevData(FWData.emDevKind.DSP, image, "001.002.003 ", out dev));

            Assert.Equal(CRC32.GetInstance().getMemCRC32(uint.MaxValue, image, 2500) ^ uint.MaxValue, dev.crc32);
            Assert.Equal(2500u, dev.obj_size);
            Assert.Equal("001.002.003 ", dev.obj_ver_str);
            Assert.Equal(image, dev.FrmData);
            // The target set for a bare image has a blank band, 2500 written as 000009C4, and 40
            // spaces of meta.
            byte[] targetSet = new FWSendData(FWData.emCmdKind.TARGET_SET, 1000, dev).sendData;
            Assert.Equal(string.Format("wlfts S 0000 00 NC ds,\"001.002.003 \",\"    \",000009C4,{0:X8},{1} \r", dev.crc32, new string(' ', 40)),
                FWDataTests.Ascii(targetSet, 0, targetSet.Length));
        }
    }
}
