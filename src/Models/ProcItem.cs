/*
 * Runs one device-update job as a list of steps that a periodic timer advances one tick at a time.
 * The constructor picks an ActionList and a progress label from the job kind, and records the size
 * of any supplied file as the progress total. Each ProcItemTimer call first polls a long-running
 * step (a TCP transfer, TX waiting or the DSP thread) for completion. It then asks the list for
 * its next ready step, runs it through TcpControl or the helper methods here, and writes the
 * outcome back with SetResult. procitem_stat, bunbo and bunnshi expose job state and progress to
 * callers, and Dispose releases the DSP thread.
 */
using System;
using System.IO;
using System.Windows;
using System.Globalization;
using VeldaLix.ViewModels;
using VeldaLix.Properties;

namespace VeldaLix.Models
{
    /// <summary>各プロセスの台帳</summary>
    public class ProcItem : IDisposable
    {
        /// <summary>
        /// Created only for the DSP_SEND, FPGA_SEND and WRITE_MAC kinds and null for every other
        /// kind; ProcItemTimer calls into it whenever the list reports DSP_FPGA, and Dispose
        /// releases it.
        /// </summary>
        public DspThreadMain mDspThread;

        /// <summary>自分のプロセス区分,MCU更新とか</summary>
        public eProc proc_kind;

        /// <summary>
        /// Backing field for procitem_stat; the constructor sets it to IDEL.
        /// </summary>
        private eStat _procitem_stat;

        /// <summary>
        /// Job state seen by callers: IDEL after construction, RUNNING once a CON1, DISCON or
        /// GET_BAND step runs, then OK_DONE or NG_DONE when the FNISH step is reached.
        /// </summary>
        public eStat procitem_stat
        {
            get { return _procitem_stat; }
            set { _procitem_stat = value; }
        }

        /// <summary>
        /// Makes Dispose idempotent so the DSP thread is released at most once.
        /// </summary>
        private bool disposedValue = false;	// 重複する呼び出しを検出するには

        /// <summary>MCU通信に使う</summary>
        public TcpControl tcp;

        //19/07/01 2019改訂
        /// <summary>実行する手順リスト</summary>
        public ActionList actList;

        /// <summary>出力するログに表示する文字列</summary>
        public string InfoStr;

        /// <summary>転送するファイルサイズ　バイト単位</summary>
        public long bunbo;

        /// <summary>ファイル転送済みバイト</summary>
        public long bunnshi;

        /// <summary>01d送信用のファイルパス</summary>
        public string mcu_filepath;

        /// <summary>01Dモード移行要求した時刻</summary>
        public DateTime ModeReqTime;


        /// <summary>
        /// Builds the job for one kind. A non-empty aFilepath is read for its length, so a missing
        /// file makes construction throw. aIsSkipEndSend reaches the DSP thread only for DSP_SEND;
        /// the FPGA and MAC kinds always pass false.
        /// </summary>
        public ProcItem(eProc aProc, eProcKind aKind, string aFilepath, TcpControl aTcp, bool aIsSkipEndSend = false)
        {
            proc_kind = aProc;
            InfoStr = String.Empty;
            this.procitem_stat = eStat.IDEL;
            tcp = aTcp;

            // The total stays 0 when no file is given; a 4096-byte file gives bunbo 4096.
            this.bunbo = 0;
            if (string.IsNullOrEmpty(aFilepath) == false)
            {
                // FileInfo.Length throws FileNotFoundException if the file does not exist, so a
                // bad path fails here and not later.
                FileInfo fi = new FileInfo(aFilepath);
                this.mcu_filepath = aFilepath;
                this.bunbo = fi.Length;
            }

            this.bunnshi = 0;

            // Each branch creates the step list that matches the kind, plus the label used in
            // progress log output.
            if (aKind == eProcKind.BOOTLODER)
            {
                actList = new ActionList(eProcKind.BOOTLODER);
                this.InfoStr = "bootloader progress";
            }
            else if (aKind == eProcKind.MCU_SEND)
            {
                actList = new ActionList(eProcKind.MCU_SEND);
                this.InfoStr = "MCU file transfer progress";
            }
            else if (aKind == eProcKind.TX_SEND)
            {
                actList = new ActionList(eProcKind.TX_SEND);
                this.InfoStr = "TX file transfer progress";
            }
            else if (aKind == eProcKind.NORMALUP)
            {
                actList = new ActionList(eProcKind.NORMALUP);
                this.InfoStr = "MCU loading progress";
            }
            else if (aKind == eProcKind.R5220_FACTLAST)
            {
                actList = new ActionList(eProcKind.R5220_FACTLAST);
                this.InfoStr = "factory band progress";
            }
            else if (aKind == eProcKind.DSP_SEND)
            {
                mDspThread = new DspThreadMain(aFilepath, aIsSkipEndSend);
                actList = new ActionList(eProcKind.DSP_SEND);
                this.InfoStr = "DSP file transfer progress";
            }
            else if (aKind == eProcKind.FPGA_SEND)
            {
                mDspThread = new DspThreadMain(aFilepath, false);
                actList = new ActionList(eProcKind.FPGA_SEND);
                this.InfoStr = "FPGA file transfer progress";
            }
            else if (aKind == eProcKind.WRITE_MAC)
            {
                mDspThread = new DspThreadMain(aFilepath, false);
                actList = new ActionList(eProcKind.WRITE_MAC);
                this.InfoStr = "MAC address write progress";
            }
            else if (aKind == eProcKind.TXWAIT)
            {
                actList = new ActionList(eProcKind.TXWAIT);
                this.InfoStr = "TX transfer progress";
            }
            else if (aKind == eProcKind.IMEBP_ZERO)
            {
                actList = new ActionList(eProcKind.IMEBP_ZERO);
                this.InfoStr = "waiting device";
            }
            else if (aKind == eProcKind.IMEBP_SEND)
            {
                actList = new ActionList(eProcKind.IMEBP_SEND);
                this.InfoStr = "MCU transfer progress";
            }
            else if (aKind == eProcKind.IMEBP_VERIFY)
            {
                actList = new ActionList(eProcKind.IMEBP_VERIFY);
                this.InfoStr = "Calculating CRC progress";
            }
            else if (aKind == eProcKind.RESETONLY)
            {
                actList = new ActionList(eProcKind.RESETONLY);
                this.InfoStr = "reboot progress";
            }
            else
            {
                // An unrecognised kind leaves actList null, so ProcItemTimer returns at once on
                // every tick and the job never reaches a final state.
                this.InfoStr = "ProcItem kind error";
            }


            // A date before 2000 marks GET_TX as never polled: the 5-second check in ProcItemTimer
            // passes on the first poll, and the Year < 2000 test shows the power-on prompt only
            // once.
            ModeReqTime = new DateTime(1900, 1, 1);

            Log.GetInstance().Out(string.Format("ProcItem Construct ([{0}],[{1}]) All[{2}]Bytes", aProc, aFilepath, bunbo), Log.Level.Info);
        }

        /// <summary>
        /// Used by the IMEBP_VERIFY step. It returns false without any TCP traffic when the model
        /// name lacks the required substring. Otherwise it returns true only when tcp.ImeEnd
        /// succeeds, and a failure also shows a modal error.
        /// </summary>
        public bool ImeEndTimer()
        {
            if (Gloval.GetInstance().ModelName.IndexOf("R3250") < 0)
            {
                Log.GetInstance().Out(string.Format("ImeEnd IEM以外は未対応 model[{0}]", Gloval.GetInstance().ModelName), Log.Level.Debug);
                return false;
            }
            // The two arguments are fixed literals passed as they stand.
            if (tcp.ImeEnd("im", "12345678"))
            {
                Log.GetInstance().Out(string.Format("ImeEnd OK"), Log.Level.Debug);
            }
            else
            {
                Gloval.GetInstance().MsgModalErr(string.Format("ImeEnd Error[{0}]", "im"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used by the IMEBP_ZERO step, with the same model gate as ImeEndTimer. UpBit arrives as
        /// two lowercase hex digits (UpdateBit 10 becomes "0a"). A failure is only logged, with no
        /// dialog.
        /// </summary>
        public bool ImeZeroFromTimer(string UpBit)
        {
            if (Gloval.GetInstance().ModelName.IndexOf("R3250") < 0)
            {
                Log.GetInstance().Out(string.Format("ImeZeroFromTimer IEM以外は未対応 model[{0}]", Gloval.GetInstance().ModelName), Log.Level.Debug);
                return false;
            }
            if (tcp.ImeZero(UpBit))
            {
                Log.GetInstance().Out(string.Format("ImeZeroFromTimer OK"), Log.Level.Debug);
            }
            else
            {
                string str = string.Format("ImeZeroFromTimer UpBit[0x{0}]", UpBit);
                Log.GetInstance().Out(str, Log.Level.Debug);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used by the WRITE_MAC step. It returns true without writing when the model name lacks
        /// the required substring or when the device reports that no MAC is needed. Otherwise it
        /// proposes an address from the saved counter, lets the user edit it, writes it and
        /// advances the counter. It returns false only when SetMAC fails.
        /// </summary>
        public bool MacWriteTimer()
        {
            if (Gloval.GetInstance().ModelName.IndexOf("T3205") < 0)
            {
                //何も書かない
                return true;
            }
            if (tcp.IsNeedWriteMac())
            {
                // Splits the low 24 bits of the saved counter into three bytes; 0x123456 gives mi
                // 0x12, up 0x34 and br 0x56, printed after the fixed three-octet prefix as
                // ...-12-34-56.
                byte br = (byte)(Settings.Default.MAC & 0xff);
                byte up = (byte)((Settings.Default.MAC >> 8) & 0xff);
                byte mi = (byte)((Settings.Default.MAC >> 16) & 0xff);

                string mac = string.Format("00-0A-45-{0:X2}-{1:X2}-{2:X2}", mi, up, br);

                //文字列チェック
                string ans = MacInputBox.MacCheck(ref mac);
                // A MacCheck warning only informs the user; the dialog still follows, and the
                // address can be corrected there.
                if (string.IsNullOrEmpty(ans) == false)
                {
                    MessageBox.Show(ans, "warnnig", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                //MACアドレス入力ダイアログ
                MacInputBox.MacBox(ref mac);

                //入力文字列チェック
                string ans2 = MacInputBox.ErrCheck(ref mac);
                // An ErrCheck error skips the write but still falls through to return true, so the
                // step is recorded as successful.
                if (string.IsNullOrEmpty(ans2) == false)
                {
                    MessageBox.Show(ans2, "error", MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.GetInstance().Out(string.Format("MACアドレス入力がキャンセル [{0}] p[0x{1:X6}]", mac, Settings.Default.MAC), Log.Level.Debug);
                }
                else
                {
                    //MAC書込み実行
                    if (tcp.SetMAC(mac))
                    {
                        MessageBox.Show(string.Format("Write Success[{0}]", mac), "information", MessageBoxButton.OK, MessageBoxImage.Information);
                        //書き込んだMACアドレスの次をデータベースへ記録
                        string[] macs = mac.Split('-');
                        // Rebuilds the 24-bit counter from the last three octets actually written,
                        // so an address the user edited becomes the new base; "...-12-34-FF" gives
                        // 0x1234FF, and 0x123500 is saved as the next value.
                        uint mac3 = (uint.Parse(macs[3], NumberStyles.HexNumber) << 16)
                                    + (uint.Parse(macs[4], NumberStyles.HexNumber) << 8)
                                    + uint.Parse(macs[5], NumberStyles.HexNumber);

                        // Saved at once, so the next device gets the following address even if the
                        // application closes before the job ends.
                        Settings.Default.MAC = mac3 + 1;
                        Settings.Default.Save();
                        Log.GetInstance().Out(string.Format("MAC Write[{0}] cr[0x{1:X6}] next[0x{2:X6}]", mac, mac3, mac3 + 1), Log.Level.Debug);
                    }
                    else
                    {
                        Gloval.GetInstance().MsgModalErr(string.Format("Write Error[{0}]", mac));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>タイマー毎に手順リストを監視して次の手順を実行する</summary>
        /// <param name="a_progress">進捗通知先</param>
        public void ProcItemTimer(IProgress<int> a_progress)
        {
            // Each tick has two phases: first poll the step already running, then start whichever
            // step the list reports ready. Any exception is logged and swallowed, so a tick never
            // throws to the timer.
            try
            {
                //処理の手順リストが無ければそもそも実行しない
                if (actList == null) return;

                // A transfer started by TRANCE reports progress through tcp.tcpBunshi; the step
                // result is set only once TranceStat reaches OK_DONE or NG_DONE, and any other
                // status leaves it running.
                if (actList.GetRunKind() == enumActKind.TRANCE)
                {
                    this.bunnshi = tcp.tcpBunshi;
                    if (tcp.TranceStat == eStat.OK_DONE)
                    {
                        Log.GetInstance().Out(string.Format("Tranceプロセス監視[{0}] [{1}]", tcp.TranceStat, bunnshi), Log.Level.Debug);
                        actList.SetResult(enumActKind.TRANCE, true);
                    }
                    if (tcp.TranceStat == eStat.NG_DONE)
                    {
                        Log.GetInstance().Out(string.Format("Tranceプロセス監視[{0}] [{1}]", tcp.TranceStat, bunnshi), Log.Level.Debug);
                        actList.SetResult(enumActKind.TRANCE, false);
                    }
                }
                else if (actList.GetRunKind() == enumActKind.TRANCE_BPFPGA)
                {
                    // Same completion polling as TRANCE, for the TRANCE_BPFPGA transfer.
                    this.bunnshi = tcp.tcpBunshi;
                    if (tcp.TranceStat == eStat.OK_DONE)
                    {
                        Log.GetInstance().Out(string.Format("Tranceプロセス監視[{0}] [{1}]", tcp.TranceStat, bunnshi), Log.Level.Debug);
                        actList.SetResult(enumActKind.TRANCE_BPFPGA, true);
                    }
                    if (tcp.TranceStat == eStat.NG_DONE)
                    {
                        Log.GetInstance().Out(string.Format("Tranceプロセス監視[{0}] [{1}]", tcp.TranceStat, bunnshi), Log.Level.Debug);
                        actList.SetResult(enumActKind.TRANCE_BPFPGA, false);
                    }
                }
                else if (actList.GetRunKind() == enumActKind.GET_TX)
                {
                    // Time since the last TX poll; on the first poll ModeReqTime is still the 1900
                    // marker, so the span is far above 5 seconds.
                    TimeSpan mySpan = new TimeSpan(DateTime.Now.Ticks - ModeReqTime.Ticks);
                    //5秒以上経っていたらチェック、さらに起動直後に一度チェックさせる
                    if (mySpan > new TimeSpan(0, 0, 5))
                    {
                        bool retBool;
                        // A result is recorded only when TxWait returns true, with retBool as the
                        // step outcome; a false return leaves GET_TX running, and it is polled
                        // again 5 seconds later.
                        if (tcp.TxWait(Gloval.GetInstance().IpAddress, a_progress, out retBool))
                        {
                            actList.SetResult(enumActKind.GET_TX, retBool);
                        }
                        this.bunnshi = tcp.tcpBunshi;

                        //起動直後
                        if (ModeReqTime.Year < 2000)
                        {
                            // On the first poll only, progress is reset and the user is prompted
                            // modally; TxWait is then called again without progress reporting, and
                            // its outcome is discarded.
                            a_progress.Report(0);
                            Gloval.GetInstance().MsgModalInfo("Power on TX while holding set and sync for 5 seconds");
                            bool flg_step;
                            tcp.TxWait(Gloval.GetInstance().IpAddress, null, out flg_step);
                        }
                        // Restarts the 5-second interval and clears the first-poll marker, so
                        // polling happens at most once per 5 seconds however often the timer
                        // fires.
                        ModeReqTime = DateTime.Now;
                    }
                }
                else if (actList.GetRunKind() == enumActKind.DSP_FPGA)
                {
                    // The DSP thread supplies its own total and done counts, which replace the
                    // file size taken in the constructor.
                    this.bunbo = mDspThread.GetBunbo();
                    this.bunnshi = mDspThread.GetBunshi();
                    // IDEL and RUNNING mean the thread is still working; any other status ends the
                    // step, and only OK_DONE counts as success.
                    if ((mDspThread.Stat != eStat.IDEL) && (mDspThread.Stat != eStat.RUNNING))
                    {
                        if (mDspThread.Stat == eStat.OK_DONE)
                        {
                            actList.SetResult(enumActKind.DSP_FPGA, true);
                        }
                        else
                        {
                            actList.SetResult(enumActKind.DSP_FPGA, false);
                        }
                    }
                }


                //ReadyAct check
                enumActKind act = actList.GetReadyAct();
                // NONE means no step is ready this tick, for example while a transfer is still in
                // progress.
                if (act == enumActKind.NONE) return;

                // CON1, DISCON and GET_BAND mark the job RUNNING and record the call result
                // directly, without SetRun.
                if (act == enumActKind.CON1)
                {
                    this.procitem_stat = eStat.RUNNING;
                    actList.SetResult(enumActKind.CON1, tcp.Connect(Gloval.GetInstance().IpAddress));
                }
                else if (act == enumActKind.DISCON)
                {
                    this.procitem_stat = eStat.RUNNING;
                    actList.SetResult(enumActKind.DISCON, tcp.DisConnect());
                }
                else if (act == enumActKind.GET_BAND)
                {
                    this.procitem_stat = eStat.RUNNING;
                    actList.SetResult(enumActKind.GET_BAND, tcp.GetFactoryBand());
                }
                else if (act == enumActKind.GET_MODE1)
                {
                    // GET_MODE1 records the mode query result. If the device already reports
                    // loader mode, RESET1, CON2 and GET_MODE2 are marked successful in advance, so
                    // the list skips the reset and reconnect.
                    actList.SetRun(enumActKind.GET_MODE1);
                    actList.SetResult(enumActKind.GET_MODE1, tcp.GetMode());
                    if (tcp.recvMode == RxRcvDat.eRxMode.LODER)
                    {
                        //すでにbootloader起動
                        Log.GetInstance().Out(string.Format("already bootloader wakeup then skip DoReset[{0}]", tcp.recvMode), Log.Level.Info);
                        actList.SetResult(enumActKind.RESET1, true);
                        actList.SetResult(enumActKind.CON2, true);
                        actList.SetResult(enumActKind.GET_MODE2, true);
                    }
                    else if (Gloval.VmInstance.ZipInModel.IndexOf("T3205") >= 0)
                    {
                        //ダイアログ出しのバンド植込み
                        if (Properties.Settings.Default.IsShowIEMJapanDlg)
                        {
                            //1回だけ処理を行う(次に処理するボタン押下時に何度も表示しない)
                            if (Gloval.VmInstance.IsJbandShowDlg == false)
                            {
                                // The band dialog runs only for a matching zipped model with the
                                // setting enabled, and only once per session. The chosen band is
                                // saved to settings and CMD before the write is attempted. The
                                // shown flag is set whatever the write outcome, and a write
                                // failure is only reported, leaving the GET_MODE1 result
                                // unchanged.
                                tcp.ShowBandDlg();
                                Log.GetInstance().Out(string.Format("IEMバンド強制植込[{0}]", Gloval.GetInstance().FactBandStr), Log.Level.Debug);
                                Settings.Default.FactryBandDefaut = Gloval.GetInstance().FactBandStr;
                                Settings.Default.Save();
                                //cmdにも残す
                                CMD.SetTargetBand(Gloval.GetInstance().FactBandStr);

                                //バンド書込み
                                if (tcp.SetFactoryBand(Gloval.GetInstance().FactBandStr))
                                {
                                    string str = string.Format("Write Success[{0}]", Gloval.GetInstance().FactBandStr);
                                    MessageBox.Show(str, "information", MessageBoxButton.OK, MessageBoxImage.Information);
                                    Log.GetInstance().Out(str, Log.Level.Debug);
                                }
                                else
                                {
                                    MessageBox.Show("Band Code Write Error", "error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    Log.GetInstance().Out("Show Error Dialog [Band Code Write Error]", Log.Level.Debug);
                                }

                                //ダイアログ表示済み属性を真にする
                                Gloval.VmInstance.IsJbandShowDlg = true;
                            }
                        }
                    }
                }
                else if (act == enumActKind.RESET1)
                {
                    // The two reset steps pass different arguments to tcp.Reset, and each records
                    // the call result directly.
                    actList.SetRun(enumActKind.RESET1);
                    actList.SetResult(enumActKind.RESET1, tcp.Reset(2));
                }
                else if (act == enumActKind.RESET2)
                {
                    actList.SetRun(enumActKind.RESET2);
                    actList.SetResult(enumActKind.RESET2, tcp.Reset(0));
                }
                else if (act == enumActKind.CON2)
                {
                    // Reconnects after the reset, using the same address as CON1.
                    actList.SetRun(enumActKind.CON2);
                    actList.SetResult(enumActKind.CON2, tcp.Connect(Gloval.GetInstance().IpAddress));
                }
                else if (act == enumActKind.GET_MODE2)
                {
                    actList.SetRun(enumActKind.GET_MODE2);
                    // Succeeds only when the device reports loader mode after the reset.
                    actList.SetResult(enumActKind.GET_MODE2, tcp.GetModeEx(RxRcvDat.eRxMode.LODER));
                }
                else if (act == enumActKind.TRANCE)
                {
                    // Only starts the transfer; its result comes from the TRANCE polling at the
                    // top of later ticks.
                    actList.SetRun(enumActKind.TRANCE);
                    tcp.SendProgMemStart(mcu_filepath, a_progress);
                }
                else if (act == enumActKind.TRANCE_BPFPGA)
                {
                    actList.SetRun(enumActKind.TRANCE_BPFPGA);
                    // Only starts the transfer; the TRANCE_BPFPGA polling above sets the result
                    // later.
                    tcp.SendProgMemStart(mcu_filepath, a_progress);
                }
                else if (act == enumActKind.DSP_FPGA)
                {
                    actList.SetRun(enumActKind.DSP_FPGA);
                    // Start hands off to the DSP thread; completion is detected by the DSP_FPGA
                    // polling on later ticks.
                    mDspThread.Start(a_progress);
                }
                else if (act == enumActKind.ZIPVER)
                {
                    actList.SetRun(enumActKind.ZIPVER);

                    // On success the shared zip version is cleared, so any later ZIPVER step sends
                    // an empty value.
                    if (tcp.SetZipVersion(Gloval.GetInstance().ZipVerion))
                    {
                        actList.SetResult(enumActKind.ZIPVER, true);
                        Log.GetInstance().Out(string.Format("ZipVersionSetOK [{0}]", Gloval.GetInstance().ZipVerion), Log.Level.Debug);
                        Gloval.GetInstance().ZipVerion = String.Empty;
                    }
                    else
                    {
                        Log.GetInstance().Out(string.Format("ZIPVER書込失敗 モデル名[{0}]", Gloval.GetInstance().ModelName), Log.Level.Debug);
                        actList.SetResult(enumActKind.ZIPVER, false);
                    }
                }
                else if (act == enumActKind.IMEBP_VERIFY)
                {
                    // The step result is exactly the ImeEndTimer return value, including the false
                    // from an unsupported model.
                    actList.SetRun(enumActKind.IMEBP_VERIFY);
                    bool rs = ImeEndTimer();
                    Log.GetInstance().Out(string.Format("IMEBP_END結果[{0}]", rs), Log.Level.Debug);
                    actList.SetResult(enumActKind.IMEBP_VERIFY, rs);
                }
                else if (act == enumActKind.IMEBP_ZERO)
                {
                    actList.SetRun(enumActKind.IMEBP_ZERO);
                    // The update bit is formatted as two lowercase hex digits for
                    // ImeZeroFromTimer.
                    string upBit = string.Format("{0:x2}", Gloval.GetInstance().UpdateBit);
                    bool rs = ImeZeroFromTimer(upBit);
                    Log.GetInstance().Out(string.Format("IMEBP_ZERO結果[{0}]", rs), Log.Level.Debug);
                    actList.SetResult(enumActKind.IMEBP_ZERO, rs);
                }
                else if (act == enumActKind.WRITE_MAC)
                {
                    actList.SetRun(enumActKind.WRITE_MAC);
                    // MacWriteTimer returns true for unsupported models and cancelled input, so
                    // only a failed device write fails this step.
                    bool rs = MacWriteTimer();
                    Log.GetInstance().Out(string.Format("MacWrite結果[{0}]", rs), Log.Level.Debug);
                    actList.SetResult(enumActKind.WRITE_MAC, rs);
                }
                else if (act == enumActKind.GET_TX)
                {//TX監視動作の開始
                    // Only marks GET_TX running and resets progress; the TX polling branch above
                    // does the actual waiting on the next tick.
                    a_progress.Report(0);
                    Log.GetInstance().Out(string.Format("SetRun [{0}]", enumActKind.GET_TX), Log.Level.Debug);
                    actList.SetRun(enumActKind.GET_TX);
                }
                else if (act == enumActKind.FNISH)
                {
                    // The list's overall status decides the final job state; any status other than
                    // OK_DONE is reported as NG_DONE.
                    if (actList.GetActListStat() == eStat.OK_DONE)
                    {
                        this.procitem_stat = eStat.OK_DONE;
                    }
                    else
                    {
                        this.procitem_stat = eStat.NG_DONE;
                    }
                    Log.GetInstance().Out(string.Format("ProcItemTimer Finish [{0}]", procitem_stat), Log.Level.Debug);
                }
                else
                {
                    // A ready step with no branch here is logged as an error and left without a
                    // result.
                    Log.GetInstance().Out(string.Format("TimerError act[{0}]", act), Log.Level.Error);
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the current step's state is not changed
                // here.
                string ercstr = string.Format("TimerError[{0}]", e.Message);
                Log.GetInstance().Out(ercstr, Log.Level.Error);
            }
        }


        #region IDisposable Support

        /// <summary>
        /// The only managed resource released is the DSP thread. A call with disposing false just
        /// marks the object as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (mDspThread != null)
                    {
                        mDspThread.Dispose();
                    }
                }

                this.disposedValue = true;
            }
        }


        public void Dispose()
        {
            // Public entry point; it always takes the managed-cleanup path.
            this.Dispose(true);
        }

        #endregion
    }
}
