/*
 * Keeps one TCP connection to a device and exchanges request and reply messages over it. Open
 * creates the TcpClient, waits up to Settings.Default.ConnectionTimeOut for the connection,
 * applies its own timeout argument to reads and writes, and sets isCon. Every send method writes
 * straight to NetStream, so Open must have succeeded first. The SyncSend variants take a single
 * Read of up to 256 bytes as the reply, store it in RecvBuffer and RecvStr, and return false when
 * it contains "NAK".
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Livet;
using System.Diagnostics;
using System.Threading;
using VeldaLix.Properties;

namespace VeldaLix.Models
{
    public class PortModel : NotificationObject
    {
        /// <summary>
        /// Holds the bytes of the most recent reply, trimmed to the length Read returned, and is
        /// replaced on each synchronous exchange.
        /// </summary>
        public byte[] RecvBuffer;
        public PortModel()
        {
        }

        public TcpClient TcpObj { get; set; }
        public NetworkStream NetStream { get; set; }
        /// <summary>
        /// Backing store for isCon; writing it directly skips the change notification.
        /// </summary>
        public bool _isCon { get; set; }
		public string RecvStr { get; set; }

        /// <summary>
        /// 接続状態
        /// </summary>
        public bool isCon
        {
            get
            {
                return _isCon;
            }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (_isCon == value) return;
                _isCon = value;
                RaisePropertyChanged("isCon");
            }
        }

        private bool _isSendLog;
        /// <summary>
        /// 送信ログ拡張有効
        /// </summary>
        public bool isEnableSendLog
        {
            get
            {
                return _isSendLog;
            }
            set
            {
                // Reset to false by every successful Open; while it is false, Send writes without
                // logging.
                if (_isSendLog == value) return;
                _isSendLog = value;
            }
        }

        /// <summary>
        /// Close
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            try
            {
                // The stream is closed before the socket, and each is nulled after disposal, so a
                // second Close skips both blocks.
                if (NetStream != null)
                {
                    NetStream.Close();
                    NetStream.Dispose();
                    NetStream = null;
                    Log.GetInstance().Out(string.Format("NetStreamを正常にCLOSE"), Log.Level.Debug);
                }
                if (TcpObj != null)
                {
                    TcpObj.Close();
                    TcpObj.Dispose();
                    TcpObj = null;
                    Log.GetInstance().Out(string.Format("TCPソケットを正常にCLOSE"), Log.Level.Debug);
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(ex.Message,Log.Level.Error);
            }
            // Runs even if disposal threw, so Close always returns false.
            isCon = false;
            return isCon;
        }


        /// <summary>
        /// 接続
        /// </summary>
        /// <param name="aIP"></param>
        /// <param name="aPort"></param>
        /// <param name="aTimeOut"></param>
        /// <returns>ture:success , false:fail</returns>
        public bool Open(string aIP, int aPort, int aTimeOut)
        {
            var stw = Stopwatch.StartNew();
            try
            {
                // The TO value logged here is the connect timeout from settings, not aTimeOut.
                Log.GetInstance().Out(string.Format("TCP Open Start [{0}:{1}] TO[{2}]", aIP, aPort, Settings.Default.ConnectionTimeOut),Log.Level.Debug);
                // インスタンスの準備
                TcpObj = new TcpClient();
                // aTimeOut, in milliseconds, governs later sends and reads; the connection attempt
                // itself is bounded by the settings value.
                TcpObj.ReceiveTimeout = aTimeOut;
                TcpObj.SendTimeout = aTimeOut;
                // ストリームの取得
                var result = TcpObj.ConnectAsync(aIP, aPort); // 非同期で接続する
                // 設定時間でタイムアウト判定
                if (false == result.Wait(Settings.Default.ConnectionTimeOut))
                {
                    // The exception thrown on this path has no inner exception, so it takes the
                    // short message branch below.
                    TcpObj.Close();
                    // 通信エラーとか
                    throw new Exception(string.Format("[{0}:{1}] Connection TIMEOUT[{2}]ms", aIP, aPort, Settings.Default.ConnectionTimeOut));
                }
                NetStream = TcpObj.GetStream();
                NetStream.ReadTimeout = aTimeOut;
                NetStream.WriteTimeout = aTimeOut;
                isCon = true;
                isEnableSendLog = false;
                Log.GetInstance().Out(string.Format("TCP Open OK [{0}:{1}]", aIP, aPort),Log.Level.Info);

            }
            catch (Exception ex)
            {
                Close();
                string errBuf;
                // A refused or failed connection surfaces from Wait as an AggregateException with
                // the socket error inside, which takes this detailed branch.
                if (ex.InnerException != null)
                {
                    errBuf = (string.Format("Open() Err [{0}]\n [{1}]\n [{2}] TimeOut[{3}]ms", ex.Message, ex.InnerException.Message, ex.ToString(), Settings.Default.ConnectionTimeOut));
                }
                else
                {
                    errBuf = (string.Format("{0} TimeOut[{1}]ms", ex.Message, Settings.Default.ConnectionTimeOut));
                }
                Log.GetInstance().Out(errBuf, Log.Level.Info);
                isCon = false;
                // タイムアウト前に例外が発生した場合には残り時間を数秒待って呼び出し元に
                // 戻す
                if(stw.ElapsedMilliseconds < Settings.Default.ConnectionTimeOut)
                {
                    // Pads every failed attempt out to the full connect timeout. For example, with
                    // 3000 ms configured and a refusal after 200 ms, the thread sleeps about 2800
                    // ms, so a failed Open takes about as long as a timed-out one.
                    Log.GetInstance().Out(string.Format("タイムアウト前に接続例外になったので[{0}]ms Sleep",(Settings.Default.ConnectionTimeOut-stw.ElapsedMilliseconds)));
                    Thread.Sleep((int)(Settings.Default.ConnectionTimeOut-stw.ElapsedMilliseconds));
                }
            }
            return isCon;
        }
        /// <summary>
        /// Writes without catching, so socket errors reach the caller, and it returns true whenever
        /// Write completes. The stopwatch covers only the write.
        /// </summary>
        public bool Send(byte[] buffer,int offset,int size)
        {
            var stw = Stopwatch.StartNew();

            NetStream.Write(buffer, offset, size); // 送信
            // Only up to the first 5 bytes are shown as text; the sent bytes appear in the hex
            // line.
            string sendStr = System.Text.Encoding.ASCII.GetString(buffer, offset, Math.Min(5, size));
            if (isEnableSendLog)
            {
                Log.GetInstance().Out(string.Format("Send()len[{0}] [{1}]ms [{2}]", size, stw.ElapsedMilliseconds, sendStr),Log.Level.Info);
                // The hex dump starts at offset and covers size bytes, while the text field above
                // shows at most five.
                Log.GetInstance().Out(string.Format("sned:{0}", Util.ToHexString(buffer.Skip(offset).ToArray(),size)),Log.Level.Info);
            }
            return true;
        }

        /// <summary>
        /// 同期送信
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public bool SyncSend(byte[] buffer)
        {
            // Buffers starting with "wlfds" are written silently: both the send log and the reply
            // log are skipped. The check reads buffer[0] through buffer[4], so buffer needs at
            // least five bytes.
            bool isWLFDS = false;
            int size = buffer.Length;
            NetStream.Write(buffer, 0, size); // 送信

            // ログ出力
            {
                var stw = Stopwatch.StartNew();

                if (buffer[0] == 'w' && buffer[1] == 'l' && buffer[2] == 'f' && buffer[3] == 'd' && buffer[4] == 's')
                {
                    isWLFDS = true;
                }
                else
                {
                    string sendStr = System.Text.Encoding.ASCII.GetString(buffer, 0, size);
                    Log.GetInstance().Out(string.Format("Send()len[{0}] [{1}]ms ---\n{2}---", size, stw.ElapsedMilliseconds, sendStr), Log.Level.Info);
                    Log.GetInstance().Out(string.Format("sned:{0}", Util.ToHexString(buffer, size)), Log.Level.Info);
                }
            }

            // 受信
            int len = 0;
            var recvTermMs = Stopwatch.StartNew();
            byte[] recvByte = new byte[256];
            // Up to five reads are attempted. Each failure adds 2000 ms to ReadTimeout before the
            // next try, and the fifth failure (i == 4) throws. Starting at 1000 ms, the tries wait
            // 1000, 3000, 5000, 7000 and 9000 ms, and the raised timeout stays on the stream after
            // this call.
            for (int i = 0; i < 5; i++)
                try {
                    len = NetStream.Read(recvByte, 0, 256);
                    break; // タイムアウト突入で例外出なければループ抜け
                }
                catch (Exception ex)
                {
                    string errBuf = (string.Format("RX SyncSend NG Timeout[{0}]->[{1}] except[{2}]", NetStream.ReadTimeout,NetStream.ReadTimeout + 1000,ex.Message));
                    Log.GetInstance().Out(errBuf, Log.Level.Error);
                    NetStream.ReadTimeout += 2000;
                    if(3 < i)
                    {
                        throw new Exception(errBuf); // 例外で抜ける
                    }
                    // Restarted after each failure, so the logged response time covers only the
                    // last attempt.
                    recvTermMs = Stopwatch.StartNew(); // Restart OK!
                }
            // One Read is taken as the whole reply; a reply split across reads is not joined. A
            // closed connection gives len 0, an empty RecvStr and a true result.
            RecvBuffer = new byte[len];
            Array.Copy(recvByte, RecvBuffer, len);
            RecvStr = System.Text.Encoding.ASCII.GetString(recvByte, 0, len);
            if(!isWLFDS) Log.GetInstance().Out(string.Format("Recv() Renesas responce time [{0}]ms ---\n{1}---",recvTermMs.ElapsedMilliseconds,RecvStr),Log.Level.Info);
            // A "NAK" anywhere in the reply, from position 0 on, counts as rejected.
            if (0 <= RecvStr.IndexOf("NAK"))
            {
                Log.GetInstance().Out(string.Format("NAK recv"), Log.Level.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 同期送信（リトライしない）
        /// MCU Window用途
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public bool SyncSendNoRetry(byte[] buffer,int aTimeOut)
        {
            bool ret = true;
            int size = buffer.Length;

            // Both timeouts are switched to aTimeOut for this exchange and afterwards set to
            // Settings.Default.SockTimeOut, on the failure path before rethrowing and on the
            // normal path at the end, whatever Open had set.
            NetStream.ReadTimeout = aTimeOut;
            NetStream.WriteTimeout = aTimeOut;

            NetStream.Write(buffer, 0, size); // 送信

            // ログ出力
            var stw = Stopwatch.StartNew();
            string sendStr = System.Text.Encoding.ASCII.GetString(buffer, 0, size);
            Log.GetInstance().Out(string.Format("Send()len[{0}] [{1}]ms ---\n{2}---", size, stw.ElapsedMilliseconds, sendStr),Log.Level.Info);
            Log.GetInstance().Out(string.Format("sned:{0}", Util.ToHexString(buffer,size)),Log.Level.Info);

            // 受信
            int len = 0;
            byte[] recvByte = new byte[256];
            // There is no retry: the single Read either returns the reply or throws.
            try
            {
                len = NetStream.Read(recvByte, 0, 256);
            }
            catch (Exception ex)
            {
                string errBuf = (string.Format("RX SyncSendNoRetry NG Timeout[{0}]->[{1}] except[{2}]", NetStream.ReadTimeout, NetStream.ReadTimeout + 1000, ex.Message));
                Log.GetInstance().Out(errBuf, Log.Level.Error);
                Log.GetInstance().Out(string.Format("NAK Timeout"), Log.Level.Error);
                NetStream.ReadTimeout = Settings.Default.SockTimeOut;
                NetStream.WriteTimeout = Settings.Default.SockTimeOut;
                ret = false;
                // The rethrown plain Exception carries only the message, so the original type and
                // stack trace are not passed on.
                throw new Exception(ex.Message); // 例外を上に渡す
            }
            RecvBuffer = new byte[len];
            Array.Copy(recvByte, RecvBuffer, len);
            RecvStr = System.Text.Encoding.ASCII.GetString(recvByte, 0, len);
            Log.GetInstance().Out(string.Format("Recv() Renesas responce time [{0}]ms ---\n{1}---", stw.ElapsedMilliseconds, RecvStr),Log.Level.Info);
            if (0 <= RecvStr.IndexOf("NAK"))
            {
                Log.GetInstance().Out(string.Format("NAK recv"), Log.Level.Error);
                ret = false;
            }

            NetStream.ReadTimeout = Settings.Default.SockTimeOut;
            NetStream.WriteTimeout = Settings.Default.SockTimeOut;

            return ret;
        }



        /// <summary>
        /// ASCII encoding turns characters outside ASCII into '?'. The exchange uses whatever
        /// timeouts are on the stream, and read failures propagate uncaught. The hex dump here is
        /// logged at Debug rather than Info.
        /// </summary>
        public bool SyncSend(string aStr)
        {
            var stw = Stopwatch.StartNew();

            var buffer = System.Text.Encoding.ASCII.GetBytes(aStr);
            int size = buffer.Length;
            NetStream.Write(buffer, 0, size); // 送信
            Log.GetInstance().Out(string.Format("Send()len[{0}] [{1}]ms \n---send---\n{2}", size, stw.ElapsedMilliseconds,aStr),Log.Level.Info);
            Log.GetInstance().Out(string.Format("sned:{0}", Util.ToHexString(buffer,size)),Log.Level.Debug);

            int len = 0;
            byte[] recvByte = new byte[256];

            len = NetStream.Read(recvByte, 0, 256);
            RecvBuffer = new byte[len];
            Array.Copy(recvByte, RecvBuffer, len);
            RecvStr = System.Text.Encoding.ASCII.GetString(recvByte, 0, len);
            Log.GetInstance().Out(string.Format("Recv() Renesas Respons [{0}]ms \n---recv---\n{1}", stw.ElapsedMilliseconds, RecvStr),Log.Level.Info);
            if (0 <= RecvStr.IndexOf("NAK"))
            {
                Log.GetInstance().Out(string.Format("NAK Recv!"), Log.Level.Error);
                return false;
            }
            return true;
        }
    }

    public static class Util
    {
        /// <summary>
        /// Renders the first aLen bytes as uppercase hex, two characters per byte with no
        /// separators; for example, {0x0A, 0xFF} with aLen 2 gives "0AFF". An aLen larger than the
        /// array throws IndexOutOfRangeException.
        /// </summary>
        public static string ToHexString(this byte[] bytes,int aLen)
        {
            if (bytes == null) throw new ArgumentNullException("bytes");
            var c = new char[aLen * 2];

            for (int i = 0; i < aLen; i++)
            {
                // The high nibble comes first: 0xFF >> 4 is 15, which selects 'F'.
                c[i * 2] = "0123456789ABCDEF"[bytes[i] >> 4];
                c[i * 2 + 1] = "0123456789ABCDEF"[bytes[i] & 0x0F];
            }
            return new string(c);
        }

    }


}
