/*
 * Writes firmware from a package file to a target over TCP and reports progress and a final
 * status. The constructor reads the package, compares each device image's computed CRC32 with the
 * one in its header, and keeps the parsed command lists. Start connects if needed and runs the
 * transfer on a new thread. That thread sends the begin commands, then each DSP, FPGA and BPFPGA
 * telegram list, then the end commands unless told to skip them. Every telegram goes through
 * SendRcvRetry and SendRcv, which send it, wait under a timer for a complete reply and classify
 * that reply with ChkRcv. The reply buffer, the timeout timer and its flag, the progress counters
 * and Stat are instance fields shared by the worker thread, the timer's thread and callers that
 * poll the getters.
 */
using VeldaLix.Properties;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace VeldaLix.Models
{
    /// <summary>
    /// DSPフラッシュ焼込み処理クラス
    /// </summary>
    public class DspThreadMain : IDisposable
    {

        /// <summary>
        /// Connection used by every send and receive. cli_con replaces it with a new instance when
        /// Start finds no live connection, and ReadCallback disposes the instance it was handed
        /// once the transfer ends.
        /// </summary>
        MyTcpClientAsync tcpClient = new MyTcpClientAsync();
        /// <summary>
        /// Outcome of one send and receive attempt, as classified by SendRcv and ChkRcv. UNKNOWN
        /// also covers a reply that never completed before the timeout.
        /// </summary>
        public enum Chk_Rcv_Result { ACK = 0, MODEL_DATA, NAK, DUMP_DATA, UNKNOWN, CANCEL, DISCONNNECT };
        /// <summary>
        /// Outcome after retries, returned by SendRcvRetry. Callers treat RCV_ACK and RCV_DATA as
        /// success and every other value as failure.
        /// </summary>
        public enum Send_Rcv_Result { RCV_ACK = 0, RCV_DATA, RETRY_OVER, CANCEL, DISCONNNECT, EXCPTION_ERR, NAK_ERR }
        /// <summary>
        /// 送受信の種類
        /// </summary>
        public enum cmd_list
        {
            E_FL_WRITE_START = 0,
            E_FL_WRITE_END,
            E_GET_MODEL,
            E_TARGET_SET,
            E_DATA_SEND,
            E_FL_VERIFY_SET,
            E_FL_ENTER_RESET,
        };
        /// <summary>
        /// 電文最大送信容量
        /// </summary>
        public const int DEFAULT_SEND_DATA_SIZE = 1024;

        /// <summary>
        /// フラッシュ焼き込み状態　開始
        /// </summary>
        public const int BIN_ST_START = 0;

        /// <summary>
        /// フラッシュ焼き込み状態　途中
        /// </summary>
        public const int BIN_ST_MID = 1;

        /// <summary>
        /// フラッシュ焼き込み状態　終了
        /// </summary>
        public const int BIN_ST_END = 2;

        /// <summary>
        /// フラッシュ焼き込み状態　フルデータ（終了含め）
        /// </summary>
        public const int BIN_ST_FULL = 3;

        /// <summary>
        /// FlashWriteによるCRCチェック指定　DSP
        /// </summary>
        public const uint OBJ_ID_DSP = 0x10000;

        /// <summary>
        /// FlashWriteによるCRCチェック指定　FPGA
        /// </summary>
        public const uint OBJ_ID_FPGA = 0x20000;

        /// <summary>
        /// FlashWriteによるCRCチェック指定　TX(HH)
        /// </summary>
        public const uint OBJ_ID_TX_HH = 0x30000;

        /// <summary>
        /// FlashWriteによるCRCチェック指定　TX(BP)
        /// </summary>
        public const uint OBJ_ID_TX_BP = 0x40000;

        /// <summary>
        /// FlashWriteによるCRCチェック指定　MCU
        /// </summary>
        public const uint OBJ_ID_MCU = 0x50000;

        /// <summary>
        /// Worker thread that runs ReadCallback; Start creates a new one on each call.
        /// </summary>
        System.Threading.Thread threadComm = null;
        /// <summary>
        /// Must be non-null before a transfer runs, because SetProgressVal and AddProgressVal call
        /// Report on it directly; Start assigns it from its argument.
        /// </summary>
        private System.IProgress<int> _Progress;
        /// <summary>状態変更をReportするハンドラ</summary>
        public System.IProgress<int> Progress
        {
            get { return _Progress; }
            set { _Progress = value; }
        }

        /// <summary>
        /// Status that callers poll. It is IDEL after construction, RUNNING once Start begins, and
        /// OK_DONE or NG_DONE when the worker thread ends or Start fails.
        /// </summary>
        private eStat _Stat;

        public eStat Stat
        {
            get { return _Stat; }
            set { _Stat = value; }
        }
        /// <summary>
        /// Progress numerator and denominator, read through GetBunshi and GetBunbo. Both count
        /// telegram bytes, and the pair is reset for each device.
        /// </summary>
        long m_bunshi;
        long m_bunbo;

        /// <summary>
        /// 終了処理を送信する/しないを指定
        /// </summary>
        private bool m_IsSkipFinishSend;

        /// <summary>
        /// コンテナ内データのCRC不一致有無
        /// </summary>
        private bool m_IsCrcMismatch = false;

        /// <summary>
        /// Whether the package was read; Start() refuses to run when it was not.
        /// </summary>
        private bool m_IsReadOk = false;

        /// <summary>
        /// Reply buffer. Each SendRcv call replaces it with a new 2048-byte array before sending,
        /// and hands the same array out as rcv_data.
        /// </summary>
        public byte[] readbuf = new byte[2048];
        public byte[] writebuf = new byte[DEFAULT_SEND_DATA_SIZE];

        /// <summary>
        /// Parsed package: device images plus the begin, per-device and end command lists that
        /// TcpCommFunc walks.
        /// </summary>
        FWFlData fwFlData = new FWFlData();
        /// <summary>
        /// Per-command reply timeout. SendRcv sets its interval in milliseconds and restarts it,
        /// and timerRcvTo_Tick raises blFlgRcvTO when it fires.
        /// </summary>
        System.Timers.Timer timerRcvTO = new System.Timers.Timer();
        /// <summary>
        /// Set by the timer's thread and cleared at the start of each SendRcv; the receive loops
        /// exit when it is true.
        /// </summary>
        bool blFlgRcvTO = false;
        /// <summary>
        /// Time the current command's timer was started, used to discard ticks that belong to an
        /// earlier command.
        /// </summary>
        DateTime dtRcvTOStart;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="aZipFile"></param>
        public DspThreadMain(string aZipFile, bool a_IsSkipFinishSend = false)
        {
            // Any failure while reading the package is only logged. The instance is still created,
            // with empty command lists, and Start() then ends as NG_DONE.
            try
            {
                // Stat is set before the read, so a failed read still leaves IDEL for callers to
                // see.
                Stat = eStat.IDEL;
                // The read sets m_IsReadOk and m_IsCrcMismatch, which Start checks before it
                // connects.
                read_zipcontainer(aZipFile);
                m_IsSkipFinishSend = a_IsSkipFinishSend;
                // The handler is attached once here; each SendRcv only stops and restarts this
                // same timer.
                this.timerRcvTO.Elapsed += new System.Timers.ElapsedEventHandler(this.timerRcvTo_Tick);
                Log.GetInstance().Out(string.Format("DspThreadMain({0} {1})", aZipFile, a_IsSkipFinishSend), Log.Level.Error);
            }
            catch (Exception e)
            {
                Log.GetInstance().Out(string.Format("DspThreadMain Exception[{0}]", e.Message), Log.Level.Error);
            }
        }


        /// <summary>
        /// プログレスバー分母取得
        /// </summary>
        /// <returns></returns>
        public long GetBunbo()
        {
            // Denominator: the package file size until a device transfer starts, then that
            // device's total telegram bytes.
            return m_bunbo;
        }

        /// <summary>
        /// プログレスバー分子取得
        /// </summary>
        /// <returns></returns>
        public long GetBunshi()
        {
            // Numerator: bytes of telegrams already handled in the current phase, counting failed
            // ones as well.
            return m_bunshi;
        }

        /// <summary>
        /// Loads the package and compares each device image with its header CRC. A failed read
        /// leaves m_IsReadOk false, and a mismatch only sets m_IsCrcMismatch, so Start reports both
        /// cases rather than this method.
        /// </summary>
        private void read_zipcontainer(string file)
        {
            try
            {
                string msg = string.Empty;

                if (fwFlData.ReadContainerFile(file, out msg))
                {
                    Log.GetInstance().Out(string.Format("read_zipcontainer({0})",
                        Path.GetFileName(fwFlData.FilePath)), Log.Level.Debug);
                    fwFlData.MakeCmdList();
                    // For each device, index 0 holds the CRC computed over the image and index 1
                    // holds the CRC stored in its header.
                    Dictionary<FWData.emDevKind, List<UInt32>> dictchkCrc = new Dictionary<FWData.emDevKind, List<UInt32>>();
                    foreach (KeyValuePair<FWData.emDevKind, FWDataDev> pair in fwFlData.dicDevData)
                    {
                        dictchkCrc.Add(pair.Key, new List<UInt32>());
                        // The CRC32 is seeded with 0xffffffff and the result XORed with
                        // 0xffffffff, the usual final inversion, so it compares directly with the
                        // header value.
                        dictchkCrc[pair.Key].Add(CRC32.GetInstance().getMemCRC32(0xffffffff, pair.Value.FrmData, (uint)pair.Value.FrmData.Length) ^ 0xffffffff);
                        dictchkCrc[pair.Key].Add(pair.Value.Header.crc32);
                    }
                    foreach (KeyValuePair<FWData.emDevKind, List<UInt32>> pair in dictchkCrc)
                    {
                        // Every mismatching device is logged, and a single mismatch is enough to
                        // make Start fail.
                        if (pair.Value[0] != pair.Value[1])
                        {
                            Log.GetInstance().Out(string.Format("CRC不一致 算出[{0}][{1}]", pair.Value[0], pair.Value[1]), Log.Level.Error);
                            m_IsCrcMismatch = true;
                        }
                    }
                    FileInfo f = new FileInfo(file);
                    // The progress denominator starts as the size of the package file in bytes.
                    // Each device's transfer then sets it to the sum of that device's telegram
                    // lengths, the scale its numerator counts in.
                    SetProgressMinMax(0, (int)f.Length);
                    // Set only after the read and the CRC comparison finished without an
                    // exception.
                    m_IsReadOk = true;
                    return;
                }
                else
                {
                    Log.GetInstance().Out(string.Format("read_zipcontainer() 失敗 理由[{0}]", msg), Log.Level.Error);
                }
            }
            catch (Exception e)
            {
                Log.GetInstance().Out(string.Format("read_zipcontainer() Except[{0}]", e.Message), Log.Level.Error);
            }
        }
        

        /// <summary>
        /// Closes the connection if it is still open; a call on an already closed connection only
        /// writes a log line.
        /// </summary>
        private void DisConCli()
        {
            if (!tcpClient.Connected)
            {
                Log.GetInstance().Out(string.Format("既に切断済"), Log.Level.Debug);
                return;
            }
            tcpClient.Close();
            Log.GetInstance().Out(string.Format("切断"), Log.Level.Debug);
        }

        /// <summary>
        /// プログレスバーを設定する
        /// </summary>
        /// <param name="val"></param>
        private void SetProgressVal(int val)
        {
            // Replaces the numerator and reports it. Report receives the raw byte count, not a
            // percentage, so a ratio needs GetBunbo.
            this.m_bunshi = val;
            this.Progress.Report((int)this.m_bunshi);
        }

        /// <summary>
        /// プログレスバーを追加する
        /// </summary>
        /// <param name="val"></param>
        private void AddProgressVal(int val)
        {
            // Example: after telegrams of 1024 and 1024 bytes the numerator is 2048, and a third
            // telegram of 200 bytes brings it to 2248.
            this.m_bunshi += val;
            this.Progress.Report((int)this.m_bunshi);
        }

        /// <summary>
        /// プログレスバーのmax/minを設定する
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        private void SetProgressMinMax(int min, int max)
        {
            // Only max is stored; the numerator is always counted from zero.
            this.m_bunbo = max;
        }

        /// <summary>
        /// スレッド開始
        /// </summary>
        public void Start(IProgress<int> aProgress)
        {
            // Every failure in this block is thrown into the catch below, which sets NG_DONE
            // without starting a thread.
            try
            {
                // The sink is assigned before the worker thread starts, because the transfer
                // reports progress from its first telegram.
                this.Progress = aProgress;
                Stat = eStat.RUNNING;
                // The CRC check comes first, so a package with a mismatched image never opens a
                // connection.
                if (m_IsCrcMismatch)
                {
                    throw new Exception("Firmware CRC mismatch");
                }
                if (!m_IsReadOk)
                {
                    // The package could not be read in the constructor, so there is nothing to
                    // write.
                    throw new Exception("Firmware package read error");
                }
                // A live connection is reused. Otherwise a new one is made to the configured
                // address and port, and cli_con shows its own error dialog when that fails.
                if (tcpClient.Client == null || !tcpClient.Connected)
                {
                    var result = cli_con(Gloval.GetInstance().IpAddress, Settings.Default.Port);
                    if (!result)
                    {
                        throw new Exception("TCP Connection Fail");
                    }
                }

                var stream = tcpClient.GetStream();
                stream.Flush();
                // The transfer runs on its own thread, so Start returns at once with Stat RUNNING
                // and callers learn the result by polling Stat.
                threadComm = new Thread(new ParameterizedThreadStart(ReadCallback));
                // The client object itself is the thread argument; ReadCallback disposes it when
                // the transfer is done.
                threadComm.Start(tcpClient);
            }
            catch (Exception exp)
            {
                Log.GetInstance().Out(string.Format("DSP::Start() Exception[{0}]", exp.Message), Log.Level.Debug);
                Stat = eStat.NG_DONE;
            }
        }

        private void NoticeTcpCommEnd()
        {
            // Closes the connection only if it is still open.
            if (tcpClient.Connected)
            {
                tcpClient.Close();
            }
        }

        private void ReadCallback(object obj)
        {
            try
            {
                // The using blocks dispose the client and its stream whether the transfer returns
                // or throws, so the connection is not kept after a transfer.
                using (TcpClient client = (TcpClient)obj)
                {
                    using (NetworkStream stream = client.GetStream())
                    {
                        Log.GetInstance().Out(string.Format("ReadCallback [{0}]", obj.ToString()), Log.Level.Debug);
                        // TcpCommFunc's boolean decides OK_DONE or NG_DONE, and an exception
                        // anywhere in this method also ends as NG_DONE.
                        if (TcpCommFunc(stream))
                        {
                            Stat = eStat.OK_DONE;
                        }
                        else
                        {
                            Stat = eStat.NG_DONE;
                        }
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetInstance().Out(string.Format("ReadCallback() Exception{0}", e.Message), Log.Level.Debug);
                Stat = eStat.NG_DONE;
            }
        }


        /// <summary>
        /// TCP通信本体
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private bool TcpCommFunc(NetworkStream stream)
        {
            // Runs three phases in a fixed order: begin commands, device telegrams, then end
            // commands. A failed begin telegram returns at once; later failures only clear blSndOk
            // so the remaining telegrams are still sent.
            try
            {
                Send_Rcv_Result flg_TcpTranResult = Send_Rcv_Result.RCV_ACK;
                // Stays true unless a device or end telegram fails. With empty lists nothing is
                // sent and the result is true.
                var blSndOk = true;

                int total = 0;
                Log.GetInstance().Out(string.Format("TcpCommFunc() 送信リスト[{0}]件",
                    fwFlData.dicCmdDevData.Count), Log.Level.Debug);

                foreach (KeyValuePair<FWData.emDevKind, List<FWSendData>> pair in fwFlData.dicCmdDevData)
                {
                    Log.GetInstance().Out(string.Format("key[{0}], value[{1}]",
                        pair.Key, pair.Value), Log.Level.Debug);
                    // Only DSP, FPGA and BPFPGA lists are counted here and sent below; other
                    // device kinds in the package are skipped.
                    if (pair.Key == FWData.emDevKind.DSP
                     || pair.Key == FWData.emDevKind.FPGA
                     || pair.Key == FWData.emDevKind.BPFPGA)
                    {
                        total += pair.Value.Count;
                    }
                    else
                    {
                        continue;
                    }
                }

                Log.GetInstance().Out(string.Format("フラッシュ書き込み開始"), Log.Level.Debug);

                /////////////////////////////////////////////////////////////////////////////////////////

                int idx_cmdList_Beg_Max = fwFlData.lsCmdBegin.Count - 1;
                Log.GetInstance().Out(string.Format("フラッシュ書き込み準備送受信開始 電文数＝{0}",
                    idx_cmdList_Beg_Max), Log.Level.Debug);
                // Begin commands go first, in list order, so the target is prepared before any
                // image data arrives.
                for (int idx_cmdList_Beg = 0; idx_cmdList_Beg < fwFlData.lsCmdBegin.Count; idx_cmdList_Beg++)
                {
                    FWSendData sndData = fwFlData.lsCmdBegin[idx_cmdList_Beg];

                    if (sndData.cmdKind == FWData.emCmdKind.ZIP_FILE_VER_SET)
                    {
                        continue;   // ZIP_FILE_VER_SETは省略
                    }

                    flg_TcpTranResult = SendRcvRetry(sndData, out byte[] rcv_data, out string err_msg);
                    // Progress advances before the result is checked, so a failed telegram is
                    // counted too. In this phase the denominator is still the package file size.
                    AddProgressVal(sndData.sendDataLen);

                    // Any failure here aborts the transfer before image data is sent. Closing the
                    // connection is then left to ReadCallback's using block.
                    if (flg_TcpTranResult != Send_Rcv_Result.RCV_ACK && flg_TcpTranResult != Send_Rcv_Result.RCV_DATA)
                    {
                        Log.GetInstance().Out(string.Format("TcpCommFunc()書き込み準備  {0}の為中断{1}",
                            toString(flg_TcpTranResult), ""), Log.Level.Error);
                        return false;
                    }
                }


                /////////////////////////////////////////////////////////////////////////////////////////

                foreach (KeyValuePair<FWData.emDevKind, List<FWSendData>> pair in fwFlData.dicCmdDevData)
                {
                    // Same device filter as the counting loop above, so the two stay in step.
                    if (pair.Key == FWData.emDevKind.DSP
                     || pair.Key == FWData.emDevKind.FPGA
                     || pair.Key == FWData.emDevKind.BPFPGA)
                    {
                    }
                    else
                    {
                        continue;
                    }

                    // Progress restarts at zero for each device, out of that device's telegram
                    // lengths, so the bar shows per-device progress.
                    SetProgressMinMax(0, pair.Value.Sum(d => d.sendDataLen));
                    SetProgressVal(0);
                    Log.GetInstance().Out(string.Format("TcpCommFunc() {0}フラッシュデータ送受信開始 電文数＝{1}",
                        FWData.GetTargetName(pair.Key), pair.Value.Count), Log.Level.Debug);


                    // Telegrams in a device list are sent in order. Unlike the begin phase, a
                    // failure does not stop the loop: the remaining telegrams and devices are
                    // still sent and the run is only marked failed.
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        FWSendData sndData = pair.Value[i];

                        // The last telegram in each device list is treated as the CRC check, both
                        // in this log line and in the dialog below.
                        if (i == pair.Value.Count - 1)
                        {
                            Log.GetInstance().Out(string.Format("CRCチェック送信開始"), Log.Level.Debug);
                        }

                        flg_TcpTranResult = SendRcvRetry(sndData, out byte[] rcv_data, out string err_msg);
                        // A non-empty error text marks failure even when the result is ACK. For
                        // example, a receive that threw before a later ACK arrived leaves its text
                        // in err_msg.
                        if (!string.IsNullOrEmpty(err_msg))
                        {
                            Log.GetInstance().Out(string.Format("SendRcvRetry() {0}/{1} {2}",
                                i, pair.Value.Count, err_msg), Log.Level.Error);

                            // Only a failure on the final, CRC-check telegram raises a modal error
                            // that names the device.
                            if (i == pair.Value.Count - 1)
                            {
                                var msg = string.Format("CRC failure [{0}]",
                                    FWData.GetTargetName(pair.Key));
                                Gloval.GetInstance().MsgModalErr(msg);
                            }
                            blSndOk = false;
                        }
                        AddProgressVal(sndData.sendDataLen);

                        // A non-success result also clears blSndOk, covering results that arrive
                        // without error text.
                        if (flg_TcpTranResult != Send_Rcv_Result.RCV_ACK && flg_TcpTranResult != Send_Rcv_Result.RCV_DATA)
                        {
                            Log.GetInstance().Out(string.Format("TcpCommFunc()本体 {0}の為中断{1}",
                                toString(flg_TcpTranResult), ""), Log.Level.Debug);
                            blSndOk = false;
                        }
                    }
                }
                /////////////////////////////////////////////////////////////////////////////////////////
                if (!m_IsSkipFinishSend)
                {
                    Log.GetInstance().Out(string.Format("フラッシュ書き込み終了処理開始 電文数＝{0}",
                      fwFlData.lsCmdEnd.Count), Log.Level.Debug);

                    // Every end command is sent even after an earlier failure; each failure only
                    // clears blSndOk.
                    for (int i = 0; i < fwFlData.lsCmdEnd.Count; i++)
                    {
                        FWSendData sndData = fwFlData.lsCmdEnd[i];

                        flg_TcpTranResult = SendRcvRetry(sndData, out byte[] rcv_data, out string err_msg);
                        if (flg_TcpTranResult != Send_Rcv_Result.RCV_ACK && flg_TcpTranResult != Send_Rcv_Result.RCV_DATA)
                        {
                            Log.GetInstance().Out(string.Format("TcpCommFunc()終了処理 {0}の為中断{1}",
                                toString(flg_TcpTranResult), ""), Log.Level.Debug);
                            blSndOk = false;
                        }
                    }
                }
                else
                {
                    Log.GetInstance().Out(string.Format("フラッシュ書き込み終了処理はSKIP(後にFPGA転送あり)"), Log.Level.Debug);
                }
                // Reached only when no begin telegram failed.
                DisConCli();
                Log.GetInstance().Out(string.Format("TcpCommFunc()終了 [{0}]", blSndOk), Log.Level.Debug);
                return blSndOk;
            }
            catch (Exception e)
            {
                // An exception is logged and the method falls through to return false.
                Log.GetInstance().Out(string.Format("TcpCommFunc() Exception{0}", e.Message), Log.Level.Debug);
            }

            return false;

        }


        /// <summary>
        /// コマンド転送リトライフレーム
        /// </summary>
        /// <returns></returns>
        private Send_Rcv_Result SendRcvRetry(FWSendData snd_data, out byte[] rcv_data, out string err_msg)
        {
            // Both outputs are reset first, so every return path leaves them defined.
            err_msg = string.Empty;
            rcv_data = null;

            Chk_Rcv_Result chk_TcpRcvResult = Chk_Rcv_Result.ACK;
            int retryCnt = 0;
            // Up to three attempts. ACK, model or dump data, disconnection and NAK end the loop at
            // once; any other result, such as UNKNOWN after a reply timeout, resends the telegram.
            while (retryCnt < 3)
            {
                chk_TcpRcvResult = SendRcv(snd_data, out rcv_data, out err_msg);
                if (chk_TcpRcvResult == Chk_Rcv_Result.ACK)
                {
                    return Send_Rcv_Result.RCV_ACK;
                }
                else if (chk_TcpRcvResult == Chk_Rcv_Result.MODEL_DATA || chk_TcpRcvResult == Chk_Rcv_Result.DUMP_DATA)
                {
                    return Send_Rcv_Result.RCV_DATA;
                }
                else if (chk_TcpRcvResult == Chk_Rcv_Result.DISCONNNECT)
                {
                    err_msg = "tcp connection failre";
                    return Send_Rcv_Result.DISCONNNECT;
                }
                else if (chk_TcpRcvResult == Chk_Rcv_Result.NAK)
                {
                    err_msg = "NAK";
                    return Send_Rcv_Result.NAK_ERR;
                }

                retryCnt++;
            }
            // After three unanswered attempts the last attempt's error text is replaced by Time
            // Out.
            err_msg = "Time Out";
            return Send_Rcv_Result.RETRY_OVER;
        }

        /// <summary>
        /// コマンド送受信フレーム
        /// </summary>
        /// <returns></returns>
        private Chk_Rcv_Result SendRcv(FWSendData snd_data, out byte[] rcv_data, out string err_msg)
        {
            err_msg = string.Empty;
            rcv_data = null;
            try
            {
                //受信バッファクリア
                readbuf = new byte[2048];
                blFlgRcvTO = false;
                this.timerRcvTO.Stop();
                // The timeout comes from the telegram's resTOTime, in milliseconds for
                // System.Timers.Timer. Stopping before the change and recording the start time
                // before restarting lets timerRcvTo_Tick ignore a tick left from the previous
                // command.
                this.timerRcvTO.Interval = snd_data.resTOTime;
                dtRcvTOStart = DateTime.Now;

                // Only intervals over 5000 ms are logged.
                if (5000 < this.timerRcvTO.Interval)
                {
                    Log.GetInstance().Out(string.Format("SendRcv1:タイムアウトタイマ[{0}]", this.timerRcvTO.Interval), Log.Level.Debug);
                }

                this.timerRcvTO.Start();

                //切断したら処理しない
                if (!tcpClient.Connected)
                {
                    blFlgRcvTO = false;
                    this.timerRcvTO.Stop();
                    err_msg = string.Format("コマンド送信前に切断");
                    return Chk_Rcv_Result.DISCONNNECT;
                }

                //送信処理
                tcpClient.SendData(snd_data.sendData, snd_data.sendDataLen);
                string sendLogStr = LogFileEz.GetSndRcvlogStr(snd_data.sendData, snd_data.sendDataLen, 0);
                LogFileEz.writeLog(LogFileEz.emLogKind.SND, sendLogStr);

                //受信処理
                int rbuf_idx = 0;
                // Reply size limit: a dump reply is read until TCP_LEN_ANS_DUMP bytes. Other
                // replies normally end earlier at the terminator byte, with 1000 bytes as the cap.
                int rbuf_siz = 1000;//受信予定バイトサイズ
                if (snd_data.cmdKind == FWData.emCmdKind.DEBUG_DUMP_FLASH)
                {
                    rbuf_siz = FWData.TCP_LEN_ANS_DUMP;
                }
                Chk_Rcv_Result ret = Chk_Rcv_Result.UNKNOWN;

                // Loops until a recognised reply arrives or the timer raises blFlgRcvTO, and
                // checks for disconnection on every pass.
                while (!blFlgRcvTO)
                {
                    //切断したら処理しない
                    if (!tcpClient.Connected)
                    {
                        blFlgRcvTO = false;
                        this.timerRcvTO.Stop();
                        err_msg = string.Format("応答受信前に切断");
                        Log.GetInstance().Out(string.Format("SendRcv1:応答受信前に切断"), Log.Level.Debug);
                        return Chk_Rcv_Result.DISCONNNECT;
                    }

                    try
                    {
                        // Reads append at rbuf_idx, so partial reads accumulate. Example: reads of
                        // 10 and then 6 bytes leave rbuf_idx at 16, and the next read starts at
                        // offset 16.
                        rbuf_idx += tcpClient.ReceiveData(ref readbuf, rbuf_idx, rbuf_siz, 30000);
                    }
                    catch (Exception e)
                    {
                        err_msg = string.Format("ReceiveData Err{0}", e.Message);
                        Log.GetInstance().Out(string.Format("SendRcv1: except[{0}]", e.Message), Log.Level.Debug);
                        // A failed read keeps its error text and goes on polling until the timeout
                        // instead of returning.
                        continue;
                    }

                    // A reply is judged once the size limit is reached or, for any command but the
                    // dump, once the last byte read is TCP_TERMINATOR. A dump payload may contain
                    // that byte, so only its length ends a dump reply.
                    if (rbuf_idx >= rbuf_siz || (rbuf_idx > 0 && snd_data.cmdKind != FWData.emCmdKind.DEBUG_DUMP_FLASH && readbuf[rbuf_idx - 1] == FWData.TCP_TERMINATOR))
                    {
                        byte nak_code;
                        //処理結果判定
                        ret = ChkRcv(snd_data.cmdKind, readbuf, rbuf_idx, out nak_code);
                        // An unrecognised reply is logged and discarded by resetting rbuf_idx to
                        // zero. The next reply then overwrites the buffer from offset 0 within the
                        // same timeout window.
                        if (ret == Chk_Rcv_Result.UNKNOWN)
                        {
                            LogFileEz.writeLog(LogFileEz.emLogKind.RCV, LogFileEz.GetSndRcvlogStr(readbuf, rbuf_idx, 0));
                            rbuf_idx = 0;
                        }
                        else
                        {
                            this.timerRcvTO.Stop();
                            break;
                        }
                    }
                }

                // On timeout ret is still UNKNOWN. rcv_data is the shared buffer itself, which the
                // next call replaces.
                rcv_data = readbuf;
                if (rbuf_idx > 0)
                    LogFileEz.writeLog(LogFileEz.emLogKind.RCV, LogFileEz.GetSndRcvlogStr(readbuf, rbuf_idx, 0));

                return ret;
            }
            catch (Exception e)
            {
                err_msg = string.Format("{0}＞＞{1}", e.Message, MethodBase.GetCurrentMethod().Name);
            }

            // An exception in sending or receiving is reported as UNKNOWN, which SendRcvRetry
            // retries.
            return Chk_Rcv_Result.UNKNOWN;
        }

        /// <summary>
        /// コマンド送受信フレーム_ByteArray版
        /// </summary>
        /// <returns></returns>
        private Chk_Rcv_Result SendRcv(byte[] snd_data, out byte[] rcv_data, out string err_msg)
        {
            err_msg = string.Empty;
            rcv_data = null;
            try
            {
                //受信バッファクリア
                readbuf = new byte[2048];
                blFlgRcvTO = false;
                this.timerRcvTO.Stop();
                // This variant always waits 1000 ms, whatever command is sent.
                this.timerRcvTO.Interval = 1000;
                dtRcvTOStart = DateTime.Now;
                this.timerRcvTO.Start();
                Log.GetInstance().Out(string.Format("SendRcv2: Timer[{0}]", this.timerRcvTO.Interval), Log.Level.Debug);

                //切断したら処理しない
                if (!tcpClient.Connected)
                {
                    blFlgRcvTO = false;
                    this.timerRcvTO.Stop();
                    err_msg = string.Format("コマンド送信前に切断");
                    Log.GetInstance().Out(string.Format("SendRcv2:コマンド送信前に切断"), Log.Level.Debug);
                    return Chk_Rcv_Result.DISCONNNECT;
                }

                //送信処理
                tcpClient.SendData(snd_data, snd_data.Length);
                // The send log shows the telegram as ASCII without its final byte.
                string str = Encoding.ASCII.GetString(snd_data.Take(snd_data.Length - 1).ToArray());
                LogFileEz.writeLog(LogFileEz.emLogKind.SND, str);

                //受信処理
                int rbuf_idx = 0;
                Chk_Rcv_Result ret = Chk_Rcv_Result.UNKNOWN;

                while (!blFlgRcvTO)
                {
                    //切断したら処理しない
                    if (!tcpClient.Connected)
                    {
                        blFlgRcvTO = false;
                        this.timerRcvTO.Stop();
                        err_msg = string.Format("応答受信前に切断");
                        Log.GetInstance().Out(string.Format("SendRcv2:応答受信前に切断"), Log.Level.Debug);
                        return Chk_Rcv_Result.DISCONNNECT;
                    }

                    try
                    {
                        // Reads one byte per call, so the terminator check below sees each byte as
                        // it arrives.
                        rbuf_idx += tcpClient.ReceiveData(ref readbuf, rbuf_idx, 1, 30000);
                    }
                    catch (Exception e)
                    {
                        err_msg = string.Format("{0}＞＞{1}", e.Message, MethodBase.GetCurrentMethod().Name);
                        continue;
                    }

                    if (rbuf_idx > 0 && readbuf[rbuf_idx - 1] == FWData.TCP_TERMINATOR)
                    {
                        // A reply counts only if its first five bytes equal the first five bytes
                        // sent; any other reply is logged and discarded, and the wait goes on.
                        if (!readbuf.Take(5).SequenceEqual(snd_data.Take(5)))
                        {
                            ret = Chk_Rcv_Result.UNKNOWN;
                            LogFileEz.writeLog(LogFileEz.emLogKind.RCV, LogFileEz.GetSndRcvlogStr(readbuf, rbuf_idx, 0));
                            rbuf_idx = 0;
                            continue;
                        }

                        // Bytes 6 to 8 hold the reply kind, compared case-insensitively. ACK and
                        // NAK map directly, and anything else is returned as DUMP_DATA.
                        if (Encoding.ASCII.GetString(readbuf.Skip(6).Take(3).ToArray()).ToUpper() == "ACK")
                        {
                            ret = Chk_Rcv_Result.ACK;
                        }
                        else if (Encoding.ASCII.GetString(readbuf.Skip(6).Take(3).ToArray()).ToUpper() == "NAK")
                        {
                            ret = Chk_Rcv_Result.NAK;
                        }
                        else
                        {
                            ret = Chk_Rcv_Result.DUMP_DATA;
                        }

                        this.timerRcvTO.Stop();
                        break;
                    }
                }

                rcv_data = readbuf;
                if (rbuf_idx > 0)
                    LogFileEz.writeLog(LogFileEz.emLogKind.RCV, LogFileEz.GetSndRcvlogStr(readbuf, rbuf_idx, 0));

                return ret;
            }
            catch (Exception e)
            {
                err_msg = string.Format("{0}＞＞{1}", e.Message, MethodBase.GetCurrentMethod().Name);
            }

            return Chk_Rcv_Result.UNKNOWN;
        }

        /// <summary>
        /// 応答の判定
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private Chk_Rcv_Result ChkRcv(FWData.emCmdKind cmd_kind, byte[] buf, int len, out byte nak_code)
        {
            //nakの場合のコード取得
            nak_code = 0;

            try
            {
                // The whole buffer is decoded, not just len bytes. The part past len is zero bytes
                // from the fresh allocation in SendRcv, unless a discarded reply left data there.
                string str = System.Text.Encoding.UTF8.GetString(buf);
                // Double spaces are removed only from the logged text.
                Log.GetInstance().Out(string.Format("ChkRcv(){0}", str.Replace("  ","")), Log.Level.Debug);

                // "ACK" or "NAK" anywhere in the text decides the result before any structural
                // check. A model or dump reply carries any bytes in its payload, so there only
                // the reply kind at bytes 6 to 8 counts.
                string kind = (cmd_kind == FWData.emCmdKind.GET_MODEL || cmd_kind == FWData.emCmdKind.DEBUG_DUMP_FLASH) ? str.Substring(6, 3) : str;
                if (kind.IndexOf("ACK") >= 0)
                {
                    return Chk_Rcv_Result.ACK;
                }
                else if (kind.IndexOf("NAK") >= 0)
                {
                    Log.GetInstance().Out(string.Format("ChkRcv()NAK0"), Log.Level.Debug);
                    return Chk_Rcv_Result.NAK;
                }
                else if (cmd_kind != FWData.emCmdKind.GET_MODEL && cmd_kind != FWData.emCmdKind.DEBUG_DUMP_FLASH)
                {
                    Log.GetInstance().Out(string.Format("ChkRcv()UNKNOWN1"), Log.Level.Debug);
                    return Chk_Rcv_Result.UNKNOWN;
                }

                FWData.TcpAck obj_ack;
                // The reply header is copied into a TcpAck structure so its command field can be
                // compared with the code of the command sent. A reply for another command is
                // UNKNOWN.
                FWData.CopyByteToStrct(buf, out obj_ack, 0);
                byte[] cmd = Encoding.UTF8.GetBytes(FWData.GetCmdKind(cmd_kind));

                if (!cmd.SequenceEqual(obj_ack.hed.cmd))
                {
                    Log.GetInstance().Out(string.Format("ChkRcv()UNKNOWN2"), Log.Level.Debug);
                    return Chk_Rcv_Result.UNKNOWN;
                }

                if (cmd_kind != FWData.emCmdKind.GET_MODEL && cmd_kind != FWData.emCmdKind.DEBUG_DUMP_FLASH && str.IndexOf("ACK") >= 0)
                {
                    Log.GetInstance().Out(string.Format("ChkRcv()ACK"), Log.Level.Debug);
                    return Chk_Rcv_Result.ACK;
                }

                // The NAK structure is read only when the reply is long enough to hold it. Its
                // error code is parsed as a decimal byte and stays 0 if parsing fails.
                if (len >= FWData.TCP_LEN_NAK)
                {
                    FWData.TcpNak obj_nak;
                    FWData.CopyByteToStrct(buf, out obj_nak, 0);
                    if (obj_nak.hed.reskind.SequenceEqual(FWData.TCP_NAK_ALY))
                    {
                        byte.TryParse(Encoding.ASCII.GetString(obj_nak.errcode), out nak_code);
                        Log.GetInstance().Out(string.Format("ChkRcv()NAK"), Log.Level.Debug);
                        return Chk_Rcv_Result.NAK;
                    }
                }

                // Model and dump replies are accepted only at or above their full lengths. A
                // shorter reply falls through to UNKNOWN, and SendRcv keeps waiting.
                if (cmd_kind == FWData.emCmdKind.GET_MODEL && len >= FWData.TCP_LEN_ANS_MODEL)
                {
                    Log.GetInstance().Out(string.Format("ChkRcv()MODEL_DATA"), Log.Level.Debug);
                    return Chk_Rcv_Result.MODEL_DATA;
                }

                if (cmd_kind == FWData.emCmdKind.DEBUG_DUMP_FLASH && len >= FWData.TCP_LEN_ANS_DUMP)
                {
                    Log.GetInstance().Out(string.Format("ChkRcv()DEBUG_DUMP_FLASH"), Log.Level.Debug);
                    return Chk_Rcv_Result.DUMP_DATA;
                }

                Log.GetInstance().Out(string.Format("ChkRcv()UNKNOWN3"), Log.Level.Debug);
                return Chk_Rcv_Result.UNKNOWN;
            }
            catch (Exception e)
            {
                // Any exception is logged and the reply is classified as UNKNOWN.
                Log.GetInstance().Out(string.Format("ChkRcv() Exception {0}", e.Message), Log.Level.Debug);
            }

            Log.GetInstance().Out(string.Format("ChkRcv()UNKNOWN4"), Log.Level.Debug);

            return Chk_Rcv_Result.UNKNOWN;
        }

        /// <summary>
        /// 送信電文のチェックサム取得
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <param name="cnt"></param>
        /// <returns></returns>
        private byte calc_sum(byte[] buf, uint offset, uint cnt)
        {
            // Computes the one's complement of the low byte of the sum. Example: bytes 0x01 and
            // 0x02 with offset 0 and cnt 2 sum to 3, and ~3 & 0xFF gives 0xFC. A uint wrap does
            // not change the low byte.
            uint chk_sum = 0;

            for (uint i = offset; i < offset + cnt; i++)
            {
                chk_sum += buf[i];
            }

            chk_sum = ~chk_sum & 0xFF;
            return (Byte)(chk_sum & 0xFF);
        }

        /// <summary>
        /// TCP画面の処理結果を文字列にして表示する
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        private string toString(Send_Rcv_Result kind)
        {
            // Maps a result to its Japanese log text. DISCONNNECT and NAK_ERR have no case of
            // their own and fall to the default text.
            switch (kind)
            {
                case Send_Rcv_Result.RCV_ACK:
                    return "Ack受信";
                case Send_Rcv_Result.RCV_DATA:
                    return "データ受信";
                case Send_Rcv_Result.RETRY_OVER:
                    return "リトライオーバー";
                case Send_Rcv_Result.CANCEL:
                    return "ユーザによるキャンセル";
                case Send_Rcv_Result.EXCPTION_ERR:
                    return "例外によるNG";
                default:
                    return "不明な理由";
            }
        }


        /// <summary>
        /// 切断イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tClient_OnDisconnected(object sender, EventArgs e)
        {
            // Only logs the disconnection.
            Log.GetInstance().Out(string.Format("切断"), Log.Level.Debug);
        }


        private delegate void DisconnectedDelegate(object sender, EventArgs e);
        private void Disconnected(object sender, EventArgs e)
        {
            // Logs the managed thread ID of the thread that raised the disconnection.
            Log.GetInstance().Out(string.Format("Disconnected ThreadID:" + Thread.CurrentThread.ManagedThreadId), Log.Level.Debug);
        }


        /// <summary>
        /// 接続イベント
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void tClient_OnConnected(object o, EventArgs e)
        {
            Log.GetInstance().Out(string.Format("接続"), Log.Level.Debug);
        }

        /// <summary>
        /// サーバに対して接続する
        /// </summary>
        private bool cli_con(string ip, int port)
        {
            // Returns true once Connect returns without throwing; on failure it shows a modal
            // error with the address and returns false.
            try
            {
                // Each call creates a new client and replaces the instance held in the field.
                this.tcpClient = new MyTcpClientAsync();
                // The connected handler is attached before Connect so that the connection event is
                // logged.
                this.tcpClient.OnConnected += this.tClient_OnConnected;
                this.tcpClient.Connect(ip, port);
                Log.GetInstance().Out(string.Format("接続：IP＝{0}／PORT＝{1}", ip, port), Log.Level.Debug);
                return true;
            }
            catch (Exception exc)
            {
                var msg = string.Format("[{0}] TCP connection error {1}", ip, exc.Message);
                Gloval.GetInstance().MsgModalErr(msg);
            }
            return false;
        }

        /// <summary>
        /// 接続・切断ボタンを押したときの動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            // Connects to the configured address and port; the result is not used here.
            cli_con(Gloval.GetInstance().IpAddress, Settings.Default.Port);
        }

        private void timerRcvTo_Tick(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // This handler runs on a thread-pool thread. It only raises the flag that the
                // receive loops poll. A tick signalled before the current command started its
                // timer belongs to an earlier command and is ignored.
                if (e.SignalTime < dtRcvTOStart) return;
                // Stopping here keeps the auto-resetting timer from ticking again while the flag
                // is already raised.
                this.timerRcvTO.Stop();
                this.blFlgRcvTO = true;
                Log.GetInstance().Out(string.Format("受信タイムアウト検出"), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(string.Format("timerRcvTo_Tick Exception {0}", ex.Message), Log.Level.Debug);
            }

        }

        #region IDisposable Support
        /// <summary>
        /// Guards against disposing the client and timer twice.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Disposing the timer also ends any further timeout ticks.
                    tcpClient.Dispose();
                    timerRcvTO.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Releases the client and the timer. No finalizer is defined, so they are released
            // only through this call.
            Dispose(true);
        }
        #endregion

    }
}
