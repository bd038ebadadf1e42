/*
 * Runs PortModel against a device played by a background task on a loopback listener. Device
 * accepts one connection, records each read as a request and writes back whatever answer returns.
 * SyncSend and SyncSendNoRetry are judged by the reply, ACK or NAK, and by the timeouts left on
 * NetStream. Each test closes the port before awaiting the device, whose read loop only ends on
 * close. Test parallelization is off for the assembly, since CMD buffers are shared here and in
 * CmdTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using VeldaLix.Models;
using VeldaLix.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VeldaLix.Tests
{
    /// <summary>
    /// The command port against a device played by the test on 127.0.0.1.
    /// </summary>
    public class PortModelTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back through Port.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly PortModel port = new PortModel();

        public PortModelTests()
        {
            listener.Start();
        }

        public void Dispose()
        {
            port.Close();
            listener.Stop();
        }

        private int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Accepts one connection and answers each request with answer(request); a null answer
        /// leaves the request unanswered. Returns the requests in order.
        /// </summary>
        private Task<List<byte[]>> Device(Func<byte[], string> answer)
        {
            return Task.Run(() =>
            {
                var requests = new List<byte[]>();
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buf = new byte[2048];
                    int len;
                    // Read returns 0 once the port closes its end, which ends the loop and the
                    // task. Each read is stored as one request.
                    while ((len = stream.Read(buf, 0, buf.Length)) > 0)
                    {
                        byte[] request = buf.Take(len).ToArray();
                        requests.Add(request);
                        string reply = answer(request);
                        if (reply != null)
                        {
                            byte[] bytes = Encoding.ASCII.GetBytes(reply);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return requests;
            });
        }

        [Fact]
        public async Task SyncSendIsTrueOnAnAckAndFalseOnANak()
        {
            // Only a request starting with gvern is acknowledged; anything else gets a NAK.
            Task<List<byte[]>> device = Device(req => Encoding.ASCII.GetString(req, 0, 5) == "gvern" ? "gvern ACK \r" : "wlfws NAK 03 \r");
            Assert.True(port.Open("127.0.0.1", Port, Settings.Default.SockTimeOut));

            Assert.True(port.SyncSend(CMD.CMD_GETMODE));
            // After an ACK, RecvStr holds the reply exactly as received.
            Assert.Equal("gvern ACK \r", port.RecvStr);
            Assert.False(port.SyncSend(Encoding.ASCII.GetBytes("wlfws S 0000 00 NC \r")));

            port.Close();
            Assert.Equal(Encoding.ASCII.GetString(CMD.CMD_GETMODE), Encoding.ASCII.GetString((await device)[0]));
        }

        [Fact]
        public async Task AReplyThatBeginsWithNakIsARejectionForEverySend()
        {
            Task<List<byte[]>> device = Device(req => "NAK 03 \r");
            Assert.True(port.Open("127.0.0.1", Port, Settings.Default.SockTimeOut));

            Assert.False(port.SyncSend(CMD.CMD_GETMODE));
            Assert.False(port.SyncSendNoRetry(CMD.CMD_TXPERCENT, 3000));
            Assert.False(port.SyncSend("gveri O 0000 00 NC \r"));

            port.Close();
            // Three sends give exactly three requests, so a NAK is not retried.
            Assert.Equal(3, (await device).Count);
        }

        [Fact]
        public async Task SyncSendNoRetryThrowsOnATimeoutAndRestoresTheTimeouts()
        {
            // The device never answers, so the read has to time out.
            Task<List<byte[]>> device = Device(req => null);
            Assert.True(port.Open("127.0.0.1", Port, Settings.Default.SockTimeOut));

            // 300 is the timeout for this one send. The throw shows that a timeout is not turned
            // into false.
            Assert.ThrowsAny<Exception>(() => port.SyncSendNoRetry(CMD.CMD_TXPERCENT, 300));

            // After the throw, both stream timeouts are back at SockTimeOut.
            Assert.Equal(Settings.Default.SockTimeOut, port.NetStream.ReadTimeout);
            Assert.Equal(Settings.Default.SockTimeOut, port.NetStream.WriteTimeout);
            port.Close();
            await device;
        }

        [Fact]
        public void OpenOfAClosedPortFails()
        {
            // The port number is taken before the listener stops, so Open aims at a port where
            // nothing listens.
            int closed = Port;
            listener.Stop();

            Assert.False(port.Open("127.0.0.1", closed, Settings.Default.SockTimeOut));
            Assert.False(port.isCon);
        }

        /// <summary>
        /// The firmware transfer as TcpControl.DoWork runs it: CRC and size into the target set,
        /// then the file in 1024-byte chunks, each answered with an ACK.
        /// </summary>
        [Fact]
        public async Task FirmwareFileReachesTheDeviceAsTargetSetAndChunks()
        {
            string file = Path.Combine(Path.GetTempPath(), "LORVEVEX-R5220_MCU_001.002.003.bin");
            byte[] image = Enumerable.Range(0, 2500).Select(i => (byte)(i * 13 + 1)).ToArray();
            File.WriteAllBytes(file, image);
            // Each request is answered with its own first five characters followed by ACK.
            Task<List<byte[]>> device = Device(req => Encoding.ASCII.GetString(req, 0, 5) + " ACK \r");
            Assert.True(port.Open("127.0.0.1", Port, Settings.Default.SockTimeOut));
            try
            {
                byte[] crc, size;
                CRC32.GetInstance().CalcFile(file, out crc, out size);
                CMD.SetTargetSet(size, crc);
                CMD.SetKind("mc");
                // Right(name, 11) yields 001.002.003, which is sent with a trailing space.
                CMD.SetTargetVer(CMD.Right(Path.GetFileNameWithoutExtension(file), 11) + " ");
                Assert.True(port.SyncSend(CMD.CMD_MCU_TARGET_SET));
                byte[] readFile = File.ReadAllBytes(file);
                // 2500 bytes go as chunks of 1024, 1024 and 2500 - 2048 = 452.
                for (int sent = 0; sent < readFile.Length; sent += 1024)
                {
                    CMD.SetDataSendParam(sent, Math.Min(1024, readFile.Length - sent), readFile);
                    Assert.True(port.SyncSend(CMD.CMD_MCU_DATA_SEND));
                }
            }
            finally
            {
                // The temp file is removed even when an assertion inside fails.
                File.Delete(file);
            }
            port.Close();

            List<byte[]> requests = await device;
            string targetSet = Encoding.ASCII.GetString(requests[0]);
            uint expectCrc = CRC32.GetInstance().getMemCRC32(uint.MaxValue, image, 2500) ^ uint.MaxValue;
            Assert.StartsWith("wlfts S 0000 00 NC mc,\"001.002.003 \",", targetSet);
            Assert.Contains(string.Format(",000009C4,{0:X8},", expectCrc), targetSet);
            // Bytes 16 and 17 of each data packet carry the flag: start, middle, end.
            Assert.Equal(new[] { "CS", "CM", "CE" }, requests.Skip(1).Select(r => Encoding.ASCII.GetString(r, 16, 2)));
            // Each packet's payload lies between the 33-byte header and the 2 closing bytes.
            // Joined in order, the payloads give back the whole image.
            Assert.Equal(image, requests.Skip(1).SelectMany(r => r.Skip(33).Take(r.Length - 35)));
        }
    }
}
