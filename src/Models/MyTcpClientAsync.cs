/*
 * Wraps TcpClient so callers connect synchronously with Nagle's algorithm disabled, then send and
 * receive raw bytes through one NetworkStream field. The stream is fetched lazily and reused, so
 * after connecting, whichever of send, receive or clear runs first creates it. Receive reads into
 * a temporary buffer and falls back to a direct read on error. RcvDataClear discards pending input
 * using short timeouts.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows;

namespace VeldaLix.Models
{
    public class MyTcpClientAsync : TcpClient
    {
        /// <summary>
        /// 接続待機
        /// </summary>
        public static ManualResetEvent connectDone = new ManualResetEvent(false);

        /// <summary>
        /// 接続完了
        /// </summary>
        public delegate void ConnectedEventHandler(object sender, EventArgs e);

        public MyTcpClientAsync()
            : base()
        {
        }
        /// <summary>
        /// 接続処理
        /// </summary>
        /// <param name="host">ホスト名</param>
        /// <param name="port">ポート番号</param>
        public void ConnectAsync2(string host, int port)
        {
            // Set before Connect so small writes go out immediately instead of being batched.
            this.NoDelay = true;    //通信遅延バッファ無し
            Connect(host,port);
        }

        public event ConnectedEventHandler OnConnected;

        /// <summary>
        /// 接続完了処理.
        /// </summary>
        /// <param name="ar"></param>
        private void ConnectCallback(IAsyncResult ar)
        {
            // Expects AsyncState to be the Socket; exceptions from EndConnect or the OnConnected
            // handler are written to the console, not rethrown.
            try
            {
                // 非同期の接続試行情報を取得
                Socket tcpsv = (Socket)ar.AsyncState;
                // 操作の完了
                tcpsv.EndConnect(ar);
                // 完了通知
                OnConnected(this, new EventArgs());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// データ送信
        /// </summary>
        /// <param name="data"></param>
        public void SendData(byte[] data, int datalen)
        {
            if (stream == null) {
                stream = GetStream();
            }

            // Only the first datalen bytes go out, so datalen must not exceed data.Length.
            stream.Write(data, 0, datalen);
        }

        private NetworkStream stream = null;
        private BinaryReader reader = null;

        /// <summary>
        /// データ受信
        /// </summary>
        /// <param name="buff"></param>
        public int ReceiveData(ref byte[] buff,int offset, int  size, int aReadTimeout = 30000) {
            try {
                if (reader == null) {
                    if (stream == null)
                        stream = GetStream();
                    reader = new BinaryReader(stream);
                }
                try {
                    byte[] buff_t = new byte[size];
                    stream.ReadTimeout = aReadTimeout;
                    // Read may return fewer than size bytes; 0 means the peer closed the
                    // connection.
                    int ret = stream.Read(buff_t,0, size);
                    if (ret > 0) {
                        // Copies all of buff_t, not just ret bytes, so buff needs room for
                        // offset+size: with size 100, ret 40 and offset 10, buff[10..109] is
                        // written and its last 60 bytes are zeros.
                        Buffer.BlockCopy(buff_t, 0, buff, offset, buff_t.Length);
                    }
                    return ret;
                }
                catch (Exception ex) {
                    try {
                        // Retries straight into buff with the same ReadTimeout still in force.
                        return stream.Read(buff, offset, size);
                    }
                    catch (Exception ex2) {
                        LogFileEz.writeLog(LogFileEz.emLogKind.EXCP, $"{ex.Message} {ex2.Message}", false);
                    }
                    // Failure returns 0, the same value as a closed connection.
                    return 0;
                }
            }
            catch {
                return 0;
            }
        }

        byte[] clrrcv = new byte[2048];
        public void RcvDataClear() {
            int tmpRcvTimeout = ReceiveTimeout;
            try {
                try {
                    if (reader == null) {
                        if (stream == null)
                            stream = GetStream();
                        reader = new BinaryReader(stream);
                    }
                    // With 10 ms timeouts the drain loop ends through a timeout exception once no
                    // more data arrives.
                    ReceiveTimeout = 10;
                    stream.ReadTimeout = 10;
                    int rec = 1;
                        while (rec > 0) {
                            rec = stream.Read(clrrcv, 0, clrrcv.Length);
                            if (rec <= 0) {
                                break;
                            }
                        }
                    
                }
                catch (Exception ex) {
                    Log.GetInstance().Out(string.Format("RcvDataClear Exception {0}", ex.Message), Log.Level.Debug);
                }
            }
            finally {
                // Restored in finally so the 10 ms timeout does not persist after an exception.
                ReceiveTimeout = tmpRcvTimeout;
            }
        }
    }
}
