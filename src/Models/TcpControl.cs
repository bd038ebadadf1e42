/*
 * Drives a firmware update of a networked unit over one TCP connection held in a PortModel:
 * connecting and reconnecting, reading the unit's mode, version and model, reading or writing a
 * factory band, switching modes, and streaming a program file in blocks. Most methods build an
 * ASCII command, send it with SyncSend and then read TcpPort.RecvBuffer or RecvStr as the reply,
 * so they need an open connection from Connect and must not overlap. SendProgMemStart records the
 * file and runs DoWork on a worker thread, which computes the CRC, reconnects, sends a target-set
 * command, pushes the data block by block and finally sets a mode, leaving OK_DONE or NG_DONE in
 * TranceStat. Progress is carried in tcpBunbo (total bytes) and tcpBunshi (bytes done), while app
 * settings and the shared Gloval instance carry model name, band and error text between calls.
 */
using System;
using System.Text;
using System.Configuration;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using VeldaLix.Views;
using System.Diagnostics;

namespace VeldaLix.Models
{
    /// <summary>
    /// ファイルトランスファ制御クラス
    /// </summary>
    public class TcpControl
    {
        /// <summary>
        /// Set by SendProgMemStart and read by DoWork; an empty value makes both throw before any
        /// transfer starts.
        /// </summary>
        private string SendFile;     // 転送予約したデータのファイル名
        /// <summary>
        /// One PortModel instance is reused for every connection; Connect, ReConnect and TxWait
        /// close and reopen this same object rather than replacing it.
        /// </summary>
        private PortModel TcpPort = new PortModel();
        /// <summary>
        /// Last mode parsed by GetMode from the reply; stays None until GetMode succeeds, and
        /// GetModeEx compares against it.
        /// </summary>
        public RxRcvDat.eRxMode recvMode;
        /// <summary>
        /// Set from the file length in SendProgMemStart; GetTxPercent scales its percentage against
        /// it, so it reports 0 if no file was ever queued.
        /// </summary>
        public long tcpBunbo;   // 送信対象のサイズ
        /// <summary>
        /// Bytes confirmed sent in DoWork, or the percentage-based estimate computed in
        /// GetTxPercent.
        /// </summary>
        public long tcpBunshi;  // 送信済みの分子
        /// <summary>
        /// Set by the forced-band path of GetFactoryBand and by ShowBandDlg; GetMode consumes it,
        /// writing the band once when the unit is in NORMAL mode and then clearing it.
        /// </summary>
        public bool IsSendFactBand; //リトライの場合ファクトリーバンドを送らない

        // 送信ステータス状態
        public eStat TranceStat;
        /// <summary>
        /// Address of the last successful Connect; ReConnect reopens to it and DoWork checks it for
        /// the link-local prefix.
        /// </summary>
        public String ConIP;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TcpControl()
        {
            // Initialisation failures are only logged, so construction itself never throws out of
            // here.
            try
            {
                SendFile = String.Empty;
                recvMode = RxRcvDat.eRxMode.None;
                Log.GetInstance().Out(String.Format("TcpControl() construction"), Log.Level.Debug);
                tcpBunbo = 0;
                tcpBunshi = 0;
                this.TranceStat = eStat.IDEL;
                IsSendFactBand = false;
                // Clears the shared reason text that GetMode and GetFactoryBand fill when they
                // reject a model or band.
                Gloval.GetInstance().ErrReasonMsg = String.Empty;
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(String.Format("TcpControl:Open() Exception[{0}]", ex.Message), Log.Level.Error);
            }
        }

        /// <summary>
        /// トランシーバへ再接続
        /// </summary>
        /// <returns>結果</returns>
        public bool ReConnect()
        {
            try
            {
                // Closes first so the port is reopened from a clean state; relies on ConIP having
                // been set by an earlier Connect.
                DisConnect();
                Log.GetInstance().Out(String.Format("[{0}]へ再接続開始", this.ConIP), Log.Level.Debug);
                // Port number and socket timeout come from app settings; a false result from Open
                // is logged as a timeout and reported as failure.
                if (TcpPort.Open(ConIP, Properties.Settings.Default.Port, Properties.Settings.Default.SockTimeOut) == false)
                {
                    Log.GetInstance().Out(String.Format("ReConnec Timeout [{0}]", ConIP), Log.Level.Debug);
                    return false;
                }
                // RxRcvDat.Init runs only after a successful open, matching Connect, so a failed
                // reconnect leaves that state as it was.
                RxRcvDat.Init();
                Log.GetInstance().Out(String.Format("[{0}]へ再接続終了", this.ConIP), Log.Level.Debug);

            }
            catch (Exception ex)
            {
                String msg = String.Format("ReConnectErr[{0}]", ex.Message);
                Log.GetInstance().Out(msg, Log.Level.Error);
                return false;
            }
            // True only when Open succeeded and nothing threw.
            return true;
        }

        /// <summary>
        /// トランシーバへ接続
        /// </summary>
        /// <returns>結果</returns>
        public bool Connect(String aIp)
        {
            try
            {
                // Same open sequence as ReConnect but with the caller's address.
                if (TcpPort.Open(aIp, Properties.Settings.Default.Port, Properties.Settings.Default.SockTimeOut) == false)
                {
                    Log.GetInstance().Out(String.Format("Connec Timeout [{0}]", aIp), Log.Level.Debug);
                    return false;
                }
                RxRcvDat.Init();
                // ConIP is recorded only on success, so a failed attempt leaves the previous
                // address in place for ReConnect.
                ConIP = aIp;
            }
            catch (Exception ex)
            {
                String msg = String.Format("ConnectErr[{0}]", ex.Message);
                Log.GetInstance().Out(msg, Log.Level.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when Close throws; TcpPort is created at field initialisation, so the
        /// null check normally passes.
        /// </summary>
        public bool DisConnect()
        {
            try
            {
                if (null != TcpPort)
                {
                    TcpPort.Close();
                    Log.GetInstance().Out(String.Format("TCP DisConnect OK"), Log.Level.Debug);
                }
            }
            catch (Exception ex)
            {
                String msg = String.Format("DisConnectErr[{0}]", ex.Message);
                Log.GetInstance().Out(msg, Log.Level.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// BX更新要求。ブートローダー失敗時用に強制的に再接続しながらTXの進捗要求を送る
        /// </summary>
        /// <param name="aIp"></param>
        /// <returns>結果</returns>
        public bool TxWait(string aIp,IProgress<int> a_progress, out bool o_result)
        {
            // ret true tells the caller to stop waiting: either the connection failed (o_result
            // false) or GetTxPercent reported an end state; false means poll again.
            bool ret = false;
            o_result = true;
            try
            {
                // Closes directly, without DisConnect's logging, before Connect reopens to the
                // given address.
                TcpPort.Close();
                if (false == Connect(aIp))
                {
                    Log.GetInstance().Out("TxWait() コネクトできないので終了", Log.Level.Error);
                    ret = true;
                    o_result = false;
                }
                else
                {
                    // With a progress sink this polls the unit's TX percentage once; without one
                    // it sends the rtxst start request instead and always leaves ret false.
                    if (null != a_progress)
                    {
                        bool bRet = GetTxPercent(a_progress,out o_result);
                        if (bRet == true)
                        {
                            ret = true;
                        }
                    }
                    else
                    {
                        // The result of SetTxStart is not checked, so a failed start still returns
                        // false and the caller keeps waiting.
                        SetTxStart();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves ret false, so the caller treats it like an unfinished poll.
                String msg = String.Format("NormalWait[{0}]", ex.Message);
                Log.GetInstance().Out(msg, Log.Level.Error);
            }
            return ret;
        }

        /// <summary>
        /// モードを取得し、指定したモードかどうかを返す。ブートローダー起動用
        /// </summary>
        /// <param name="aTargerMode">待つモード</param>
        /// <returns>結果</returns>
        public bool GetModeEx(RxRcvDat.eRxMode aTargerMode)
        {
            // False is returned both when the query fails and when the mode differs, so callers
            // simply poll until this becomes true.
            if (false == GetMode())
            {
                return false;
            }
            if (this.recvMode == aTargerMode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// モード取得
        /// </summary>
        /// <returns>結果</returns>
        public bool GetMode()
        {
            // Elapsed time is only used in log messages, to show how long the unit took to answer.
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                /* 例
                 * 本体受信:len[54] Data[gvern O 0000 00 NC 0004 WD18000503.011A DR1XD0004W0045100000000000 \r ]
                 * 本体受信:len[53] Data[gvern O 0000 00 NC 2008 WD09000903.0N12 T3201000000000000000000 \r ]
                */
                Log.GetInstance().Out(String.Format("GetMode() gmodeLen[{0}] smodeLen[{1}]", CMD.CMD_GETMODE.Length, CMD.CMD_SETMODE.Length), Log.Level.Debug);
                // Logs the built command lengths, which help match replies to commands when
                // reading the log.
                Log.GetInstance().Out(String.Format("TSlen[{0}] DataLen[{1}]", CMD.CMD_MCU_TARGET_SET.Length, CMD.CMD_MCU_DATA_SEND.Length), Log.Level.Debug);
                //送信wat1へ送る
                if (null == TcpPort)
                {
                    throw new Exception(String.Format("GetMode Exception Not open TCP"));
                }
                // The reply must be exactly 54 bytes; any other length throws and ends in the
                // modal error below.
                TcpPort.SyncSend(CMD.CMD_GETMODE);
                if (54 != TcpPort.RecvBuffer.Length)
                {
                    throw new Exception(String.Format("getmd responce length NG!! DefineLen[{0}] RecvLen[{1}]", 54, TcpPort.RecvBuffer.Length));
                }

                // The version is 12 ASCII bytes at offset 39 of the reply; the raw value is kept
                // in ver for GetVerInt further down.
                String ver = Encoding.ASCII.GetString(TcpPort.RecvBuffer, 39, 12);
                RxRcvDat.VersionStr = String.Format("{0}", ver);
                Log.GetInstance().Out(String.Format("Recv Version[{0}]", RxRcvDat.VersionStr), Log.Level.Info);
                // The byte at offset 17 is an ASCII digit; subtracting '0' gives the enum value,
                // e.g. '3' becomes 3. Any value other than LODER or TX_UPDATE takes the MCU
                // branch.
                this.recvMode = (RxRcvDat.eRxMode)(TcpPort.RecvBuffer[17] - '0');
                // The version string is prefixed by mode: "BL" for the bootloader, "TX" for TX
                // update, "MCU" for everything else.
                if (this.recvMode == RxRcvDat.eRxMode.LODER)
                {
                    Log.GetInstance().Out(String.Format("Bootloader wakeup! [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
                    RxRcvDat.VersionStr = String.Format("BL {0}", RxRcvDat.VersionStr);
                }
                else if (this.recvMode == RxRcvDat.eRxMode.TX_UPDATE)
                {
                    RxRcvDat.VersionStr = String.Format("TX {0}", RxRcvDat.VersionStr);
                    Log.GetInstance().Out(String.Format("本体でTXをアップデートしています。[{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
                }
                else
                {
                    RxRcvDat.VersionStr = String.Format("MCU {0}", RxRcvDat.VersionStr);
                }
                // The model is 15 ASCII bytes at offset 20; the substring checks that follow
                // decide whether the unit is supported at all.
                RxRcvDat.ModelStr = Encoding.ASCII.GetString(TcpPort.RecvBuffer, 20, 15);
                if (0 <= RxRcvDat.ModelStr.IndexOf("LORVEVEX-DR3120"))
                {
                    Log.GetInstance().Out(String.Format("相手はデジタル[{0}]", RxRcvDat.ModelStr), Log.Level.Debug);
                }
                else if (0 <= RxRcvDat.ModelStr.IndexOf("LORVEVEX-R5220"))
                {
                    Log.GetInstance().Out(String.Format("相手はアナログ[{0}]", RxRcvDat.ModelStr), Log.Level.Debug);
                }
                else if (0 <= RxRcvDat.ModelStr.IndexOf("LORVEVEX-CHG3N") || (0 <= RxRcvDat.ModelStr.IndexOf("LORVEVEX-CHG4N")))
                {
                    Log.GetInstance().Out(String.Format("相手はチャージャ[{0}]", RxRcvDat.ModelStr), Log.Level.Debug);
                }
                else if (0 <= RxRcvDat.ModelStr.IndexOf("LORVEVEX-R3210N"))
                {
                    Log.GetInstance().Out(String.Format("相手は3000N[{0}]", RxRcvDat.ModelStr), Log.Level.Debug);
                }
                else if (0 <= RxRcvDat.ModelStr.IndexOf("LORVEVEX-T3205"))
                {
                    Log.GetInstance().Out(String.Format("相手はIEM[{0}]", RxRcvDat.ModelStr), Log.Level.Debug);
                }
                else
                {
                    // An unrecognised model throws, so the catch below shows a modal error and the
                    // method returns false.
                    String msgerr = String.Format("NOT Comform[{0}] only DR3120/R5220/CHG3N/RU19080/T3205", RxRcvDat.ModelStr);
                    throw new Exception(msgerr);
                }
                // With the ChinaSpecial option only an R3210N unit is accepted; this exit sets
                // ErrReasonMsg and returns false without the modal dialog used by the catch path.
                if (0 <= Properties.Settings.Default.TechOption.IndexOf("ChinaSpecial"))
                {
                    if (RxRcvDat.ModelStr.IndexOf("LORVEVEX-R3210N") < 0)
                    {
                        String msgerr = String.Format("Error: taget model is [{0}]", RxRcvDat.ModelStr);
                        Log.GetInstance().Out(msgerr, Log.Level.Error);
                        Gloval.GetInstance().ErrReasonMsg = msgerr;
                        return false;

                    }
                }
                // The factory band is written at most once per request: it needs the flag, NORMAL
                // mode and one of the three listed models, and then the flag is cleared.
                if (IsSendFactBand == true)
                {
                    if (this.recvMode == RxRcvDat.eRxMode.NORMAL)
                    {
                        if ((0 <= RxRcvDat.ModelStr.IndexOf("DR3120")) || (0 <= RxRcvDat.ModelStr.IndexOf("R5220")) || (0 <= RxRcvDat.ModelStr.IndexOf("R3210N")))
                        {
                            UInt32 verInt = Gloval.GetInstance().GetVerInt(ver);
                            Log.GetInstance().Out(String.Format("<<Write FactoryBand [{0}]>>", Gloval.GetInstance().FactBandStr), Log.Level.Debug);
                            // The send result is not checked, so the flag is cleared and
                            // IsSendOKBand set even if the write failed.
                            SetFactoryBand(Gloval.GetInstance().FactBandStr);
                            IsSendFactBand = false;
                            Gloval.GetInstance().IsSendOKBand = true;
                        }
                    }
                }
                Log.GetInstance().Out(String.Format("GetMode() finish [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                // Length mismatches, unknown models and port errors all end here as a modal error
                // with a false result.
                String msgerr = String.Format("can't get mode[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
            return true;
        }

        public void ShowBandDlg()
        {
            try
            {

                // Set before the dialog so the next GetMode in NORMAL mode writes whatever band
                // the user picks.
                this.IsSendFactBand = true;
                //強制入力OKをはいったらプロダクトバンドをデフォルにしてダイアログを出す。
                string strShowDef = Properties.Settings.Default.FactryBandDefaut;
                // An empty or four-space saved default means no earlier choice, so a default is
                // picked from the model name.
                if ((string.IsNullOrEmpty(strShowDef)) || (strShowDef == "    "))
                {
                    if (0 <= Gloval.GetInstance().ModelName.IndexOf("R5220"))
                    {
                        strShowDef = "DE1 ";
                    }
                    else if (0 <= Gloval.GetInstance().ModelName.IndexOf("DR3120"))
                    {
                        strShowDef = "HH1 ";
                    }
                    else if (0 <= Gloval.GetInstance().ModelName.IndexOf("R3210N"))
                    {
                        strShowDef = "DE2 ";
                    }
                    else if (0 <= Gloval.GetInstance().ModelName.IndexOf("T3205"))
                    {
                        // T3205 units start the dialog from the band already held in FactBandStr.
                        strShowDef = Gloval.GetInstance().FactBandStr;
                    }
                    else
                    {
                        // Unknown models get an empty default, which skips the dialog below.
                        strShowDef = "";
                    }
                }
                if (!string.IsNullOrEmpty(strShowDef))
                {
                    // "wait" is saved as a marker before the dialog is queued; the dialog's lambda
                    // replaces it after closing, and the loop below spins until that happens.
                    Properties.Settings.Default.FactryBandDefaut = "wait";
                    Properties.Settings.Default.Save();
                    // BeginInvoke queues the dialog on the UI thread; because the loop below
                    // blocks the calling thread, this method has to run off the UI thread or the
                    // queued dialog can never run.
                    Application.Current.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                BandDlg dlg = new BandDlg(Gloval.GetInstance().ModelName, strShowDef);
                                dlg.ShowDialog();
                                // Whatever FactBandStr holds after the dialog closes becomes the
                                // saved default and ends the wait loop.
                                Properties.Settings.Default.FactryBandDefaut = Gloval.GetInstance().FactBandStr;
                                Properties.Settings.Default.Save();
                                Log.GetInstance().Out(String.Format("Factory User Dlg Select band = [{0}]", Properties.Settings.Default.FactryBandDefaut), Log.Level.Debug);
                            })
                        );
                }
                //待つ
                while (true)
                {
                    // When no dialog was queued the setting still holds its earlier value, so the
                    // loop ends at once unless that value is "wait".
                    if (Properties.Settings.Default.FactryBandDefaut != "wait")
                    {
                        break;
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors are shown modally; the IsSendFactBand flag set above stays on.
                String msgerr = String.Format("ShowBandDlg[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
            }
        }
        /// <summary>
        /// //ファクトリーバンドバイトの取得失敗なら終了
        /// </summary>
        /// <returns></returns>
        public bool GetFactoryBand()
        {
            // Cleared first so every early return leaves either an empty band or the value chosen
            // below.
            Gloval.GetInstance().FactBandStr = String.Empty;
            try
            {
                // Chargers have no factory band: returns true with an empty band and without
                // calling SetTargetBand.
                if ((0 <= Gloval.GetInstance().ModelName.IndexOf("CHG3N")) || (0 <= Gloval.GetInstance().ModelName.IndexOf("CHG4N")))
                {
                    return true;
                }
                // The WriteFactBand option forces a band from TechOption instead of asking the
                // unit. DG1J is tested before DG1 because "DG1" is also a substring of "DG1J".
                if (0 <= Properties.Settings.Default.TechOption.IndexOf("WriteFactBand"))
                {
                    if (0 <= Properties.Settings.Default.TechOption.IndexOf("DG1J"))
                    {
                        Gloval.GetInstance().FactBandStr = "DG1J";
                    }
                    else if (0 <= Properties.Settings.Default.TechOption.IndexOf("DG1"))
                    {
                        // Bands are padded to four characters with a trailing space, the same
                        // width as the field read from the unit.
                        Gloval.GetInstance().FactBandStr = "DG1 ";
                    }
                    else if (0 <= Properties.Settings.Default.TechOption.IndexOf("DF1"))
                    {
                        Gloval.GetInstance().FactBandStr = "DF1 ";
                    }
                    else if (0 <= Properties.Settings.Default.TechOption.IndexOf("GH1"))
                    {
                        Gloval.GetInstance().FactBandStr = "GH1 ";
                    }
                    else if (0 <= Properties.Settings.Default.TechOption.IndexOf("HH1"))
                    {
                        Gloval.GetInstance().FactBandStr = "HH1 ";
                    }
                    else
                    {
                        // Four spaces is the blank band, the same value the unit's reply uses when
                        // no band is set.
                        Gloval.GetInstance().FactBandStr = "    ";
                    }
                    Log.GetInstance().Out(String.Format("ファクトリバンド強制植込あり[{0}]", Gloval.GetInstance().FactBandStr), Log.Level.Debug);
                    // The forced band is saved as the dialog default, set as the transfer target
                    // and flagged for GetMode to write.
                    Properties.Settings.Default.FactryBandDefaut = Gloval.GetInstance().FactBandStr;
                    Properties.Settings.Default.Save();
                    CMD.SetTargetBand(Gloval.GetInstance().FactBandStr);
                    IsSendFactBand = true;
                    return true;
                }
                // The reply must be 25 bytes; the band is the four ASCII bytes at offset 18.
                TcpPort.SyncSend(CMD.CMD_GET_FACT_BAND_REQ);
                //ファクトリーバンドバイトの取得失敗なら終了
                if (25 != TcpPort.RecvBuffer.Length)
                {
                    // A wrong length is only logged: FactBandStr stays empty, SetTargetBand
                    // receives the empty value and the method still returns true.
                    String msg = String.Format("Get FactoryBandCode NG(justice[{0}]byte recv[{1}]bytes)", 25, TcpPort.RecvBuffer.Length);
                    Log.GetInstance().Out(msg, Log.Level.Error);
                }
                else
                {
                    Gloval.GetInstance().FactBandStr = Encoding.ASCII.GetString(TcpPort.RecvBuffer, 18, 4);
                    Log.GetInstance().Out(String.Format("Recv FactoryBAND [{0}]", Gloval.GetInstance().FactBandStr), Log.Level.Info);
                    // A blank band opens the selection dialog; ShowBandDlg blocks until a choice
                    // is saved, and FactBandStr then holds what the dialog left.
                    if ((Gloval.GetInstance().FactBandStr == "    ") || (string.IsNullOrEmpty(Gloval.GetInstance().FactBandStr)))
                    {
                        ShowBandDlg();
                    }
                    else //バンドがあるが
                    {
                        // The unit already has a band, so nothing is written back to it unless the
                        // China conversion below applies.
                        IsSendFactBand = false;
                        if (0 <= Properties.Settings.Default.TechOption.IndexOf("ChinaSpecial"))
                        {

                            //中国特殊の場合。もし本体がDE2、EF1、FG1 なら DE2Cとかに書き換える。
                            // 本体がAとC 場合は エラー終了し「中国版とその他の地域のトランシーバ本体を間違えていませんか？」と表示する
                            if ((Gloval.GetInstance().FactBandStr == "DE2 ") || (Gloval.GetInstance().FactBandStr == "EF1 ") || (Gloval.GetInstance().FactBandStr == "FG1 "))
                            {
                                string strBefore = Gloval.GetInstance().FactBandStr;
                                // Each space becomes "C", e.g. "DE2 " turns into "DE2C", and the
                                // converted band is written to the unit at once.
                                Gloval.GetInstance().FactBandStr = strBefore.Replace(" ", "C");
                                Log.GetInstance().Out(String.Format("<<Write ChainaBand [{0}]→[{1}]>>", strBefore, Gloval.GetInstance().FactBandStr), Log.Level.Debug);
                                SetFactoryBand(Gloval.GetInstance().FactBandStr);
                            }
                            else
                            {
                                // Any other existing band is rejected under ChinaSpecial, with the
                                // reason stored in ErrReasonMsg for the caller to show.
                                String msgerr = String.Format("Error: taget band is [{0}]", Gloval.GetInstance().FactBandStr);
                                Log.GetInstance().Out(msgerr, Log.Level.Error);
                                Gloval.GetInstance().ErrReasonMsg = msgerr;
                                return false;
                            }
                        }
                    }
                }
                Log.GetInstance().Out(String.Format("フログラム転送時時に使用するバンドを設定[{0}]", Gloval.GetInstance().FactBandStr), Log.Level.Debug);
                // The band set here is used by the later program transfer commands.
                CMD.SetTargetBand(Gloval.GetInstance().FactBandStr);
                return true;
            }
            catch (Exception ex)
            {
                // Send errors are logged only, unlike the modal errors raised by GetMode.
                String msg = String.Format("ファクトリーバンドコマンド取得エラー[{0}]",ex.Message);
                Log.GetInstance().Out(msg, Log.Level.Error);
                return false;
            }

        }

        public bool SetMAC(String aMac)
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                // The MAC text is inserted as given; only whether SyncSend succeeds is checked,
                // not the reply content.
                String str = String.Format("smcad S 0000 00 NC {0} \r", aMac);
                byte[] aSend = Encoding.ASCII.GetBytes(str);
                if (false == TcpPort.SyncSend(aSend))
                {
                    String msg = String.Format("SetMAC command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }

                Log.GetInstance().Out(String.Format("SetTempMAC command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                String msgerr = String.Format("can't SetTempMAC[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
            return true;
        }

        public bool SetTempMAC()
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                // The placeholder is the current time formatted as six two-digit fields joined by
                // hyphens, the same shape as a hyphen-separated MAC; "hh" is the 12-hour clock.
                String strTemp = DateTime.Now.ToString("yy-dd-MM-hh-mm-ss");
                Log.GetInstance().Out(String.Format("SetTempMAC ({0})", strTemp), Log.Level.Debug);
                String str = String.Format("smcad S 0000 00 NC {0} \r", strTemp);
                byte[] aSend = Encoding.ASCII.GetBytes(str);
                // Same send-and-check pattern as SetMAC: a false from SyncSend returns false
                // without a dialog, while an exception shows a modal error.
                if (false == TcpPort.SyncSend(aSend))
                {
                    String msg = String.Format("SetTempMAC command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }

                Log.GetInstance().Out(String.Format("SetTempMAC command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                String msgerr = String.Format("can't SetTempMAC[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
            return true;
        }

        public bool SetFactoryBand(String argVer)
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                Log.GetInstance().Out(String.Format("SetFactoryBand({0})", argVer), Log.Level.Debug);
                // argVer is the band text; it replaces the BAND4WORD placeholder inside the
                // quotes, e.g. "DE2C" gives wrbnc S 0000 00 NC "DE2C" followed by a carriage
                // return.
                String str = "wrbnc S 0000 00 NC \"BAND4WORD\" \r";
                str = str.Replace("BAND4WORD", argVer);
                byte[] aSend = Encoding.ASCII.GetBytes(str);
                if (false == TcpPort.SyncSend(aSend))
                {
                    String msg = String.Format("SetFactoryBand command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }

                Log.GetInstance().Out(String.Format("SetFactoryBand command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                String msgerr = String.Format("can't SetFactoryBand[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
            return true;
        }

        /// <summary>
        /// TX進捗を取得する
        /// </summary>
        /// <returns>結果</returns>
        public bool GetTxPercent(IProgress<int> a_progress,out bool o_result)
        {
            // A true return means stop polling, with o_result giving the outcome; false means the
            // transfer is still running or the reply matched no known state.
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                /* 例
                 * 本体受信:Data[rtxpc O 0000 00 NC 100 08  \r ] //転送終了
                 * 本体受信:Data[rtxpc O 0000 00 NC 11  -1  \r ]//転送中次の問い合わせを待つ
                 * 本体受信:Data[rtxpc O 0000 00 NC -01 05  \r ]//本体が送信待機中でないため次のアクションが必要
                 */
                int percent = 0;
                // Defaults to success so that only the explicit failure and exception paths report
                // false.
                o_result = true;

                Log.GetInstance().Out(String.Format("TX進捗要求送信開始 [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
                if (null == TcpPort)
                {
                    throw new Exception(String.Format("GetMode Exception Not open TCP"));
                }
                // A send failure returns false, which the caller reads as keep polling.
                if (false == TcpPort.SyncSend(CMD.CMD_TXPERCENT))
                {
                    String msg = String.Format("tx percent req command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }
                //数値
                string strPercent = Encoding.ASCII.GetString(TcpPort.RecvBuffer, 17, 3);
                //数値
                string strResult = Encoding.ASCII.GetString(TcpPort.RecvBuffer, 21, 2);
                // Percentage "100" with result "00" is the only success end state.
                if (strPercent == "100")
                {
                    if (strResult == "00")
                    {
                        Log.GetInstance().Out("Tx Update Success !!", Log.Level.Info);
                        o_result = true;
                        return true;
                    }
                }
                //数値
                if (strResult == "-1")
                {
                    if (Int32.TryParse(strPercent, out percent))
                    {
                        // Negative percentages are clamped to 0 before scaling.
                        if (percent < 0)
                        {
                            percent = 0;
                        }
                        this.tcpBunshi = this.tcpBunbo / 100 * percent;
                        // a_progress must be non-null here; TxWait only calls this when it has a
                        // sink.
                        a_progress.Report((int)tcpBunshi);
                    }
                    else
                    {
                        Log.GetInstance().Out(String.Format("Tx can't perce[{0}]", strPercent), Log.Level.Error);
                    }
                }
                // "-01" with "05" means the unit is not in TX update mode: polling ends with
                // o_result false.
                if ((strPercent == "-01") && (strResult == "05"))
                {
                    Log.GetInstance().Out("Not TxUpdate Mode retun", Log.Level.Info);
                    o_result = false;
                    return true;
                }

                Log.GetInstance().Out(String.Format("Tx Percent Continue percent[{0}] result[{1}]", strPercent, strResult), Log.Level.Info);


            }
            catch (Exception ex)
            {
                // Exceptions also end polling, reported as a failed update.
                String msg = String.Format("GetTxPercent Exception[{0}]", ex.Message);
                Log.GetInstance().Out(msg, Log.Level.Error);
                o_result = false;
                return true;
            }
            // Any other reply, including "100" with a result other than "00", lets the caller poll
            // again.
            return false;
        }

        /// <summary>
        /// ブートローダー起動コマンドを本体に送信する。
        /// </summary>
        /// <returns>結果</returns>
        public bool Reset(int argMode)
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                //4100ms 込
                /* 例
                 * 本体受信:Data[setmd O 0000 00 NC ]
                 */
                Log.GetInstance().Out(String.Format("FWアップモード送信開始 [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
                // The mode byte is placed into CMD_SETMODE before sending; argMode is cast
                // straight to a byte.
                CMD.SetMode((byte)argMode);
                //4k対応modelの場合にアップデータモードをセットするバイトを送る
                if ((argMode == 2) && (0 <= Gloval.GetInstance().ModelName.IndexOf("T3205")))
                {
                    Log.GetInstance().Out(String.Format("IEM updatebit設定 [{0}]", sw.ElapsedMilliseconds), Log.Level.Debug);
                    CMD.SetUpdateBit(Gloval.GetInstance().UpdateBit);
                }
                // Only the send result is checked; the reply content is not read.
                if (false == TcpPort.SyncSend(CMD.CMD_SETMODE))
                {
                    String msg = String.Format("Bootloader wakeup command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }

                Log.GetInstance().Out(String.Format("Bootloader wakeup command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                String msgerr = String.Format("can't reset[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
            return true;
        }

        /// <summary>
        /// トランシーバへ転送準備リクエスト
        /// しない場合：転送開始要求を転送直前に行わないとタイムアウトエラーで送信を終了してしまう
        /// 転送開始要求はGetModeを行っているので常にNone mode
        /// 再接続後この転送開始要求をしないとNGがNAKが返ってくる
        /// </summary>
        /// <returns>結果</returns>
        public bool SetTxStart()
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                Log.GetInstance().Out(String.Format("SetTxStart()"), Log.Level.Debug);
                // Fixed command with no parameters; only whether SyncSend succeeds is checked.
                String str = "rtxst S 0000 00 NC \r";
                byte[] aSend = Encoding.ASCII.GetBytes(str);
                if (false == TcpPort.SyncSend(aSend))
                {
                    String msg = String.Format("SetTxStart command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }

                Log.GetInstance().Out(String.Format("SetTxStart command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                String msgerr = String.Format("can't SetTxStart[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
            return true;
        }
        public bool SetZipVersion(String argVer)
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {

                // A null or empty version means there is nothing to send and counts as success.
                if (string.IsNullOrEmpty(argVer))
                {
                    Log.GetInstance().Out(String.Format("SetZipVersion already compate"), Log.Level.Debug);
                    return true;
                }
                Log.GetInstance().Out(String.Format("SetZipVersion({0})", argVer), Log.Level.Debug);
                String str = "szifv S 0000 00 NC \"VER11WORD\" \r";
                // A trailing space is appended inside the quotes, so "ABC" is sent as "ABC ".
                str = str.Replace("VER11WORD", argVer + " ");
                byte[] aSend = Encoding.ASCII.GetBytes(str);
                if (false == TcpPort.SyncSend(aSend))
                {
                    String msg = String.Format("SetZipVersion command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }

                Log.GetInstance().Out(String.Format("SetZipVersion command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                String msgerr = String.Format("can't SetZipVersion[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
            return true;
        }
        public bool IsNeedWriteMac()
        {
            try
            {
                // Three outcomes: a reply containing "ismac 0000 00 NC 0" returns true, any other
                // reply containing "ismac" returns false, and a reply without "ismac" also returns
                // false. The specific text is tested first because the general "ismac" test would
                // match it too.
                String str = "ismac S 0000 00 NC \r";
                byte[] aSend = Encoding.ASCII.GetBytes(str);
                // A send failure also returns false, so false alone does not prove the MAC is
                // already written.
                if (false == TcpPort.SyncSend(aSend))
                {
                    String msg = String.Format("SetZipVersion command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }
                if (0 <= TcpPort.RecvStr.IndexOf("ismac 0000 00 NC 0"))
                {
                    Log.GetInstance().Out(String.Format("本体のMACアドレスは1度も書かれていない [{0}]", TcpPort.RecvStr), Log.Level.Debug);
                    return true;
                }
                else if (0 <= TcpPort.RecvStr.IndexOf("ismac"))
                {
                    Log.GetInstance().Out(String.Format("本体のMACアドレスは書込済 [{0}]", TcpPort.RecvStr), Log.Level.Debug);
                    return false;
                }
                else
                {
                    Log.GetInstance().Out(String.Format("本体がMAC書き込みコマンドに対応していない [{0}]", TcpPort.RecvStr), Log.Level.Debug);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions show a modal error and return false like the other outcomes.
                String msgerr = String.Format("can't IsNeedWriteMac[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
        }
        /// <summary>
        /// プログラム転送開始（別スレッドで処理する発信元)
        /// 本体へ送る。
        /// 起動直後にRXに転送予約のSetPromemを行う（ファイル転送を開始していい旨の通知）
        /// </summary>
        /// <param name="aSendFile">送るファイル</param>
        public async void SendProgMemStart(string aSendFile, IProgress<int> a_progress)
        {
            // Being async void, the caller cannot await this; it must watch TranceStat, which
            // DoWork or the catch below sets to OK_DONE or NG_DONE.
            try
            {
                /* 例
                 * 本体受信:len[304] Data[auinf O 0000 00 NC 1 9  \r ]
                 * 本体受信:len[16] Data[setmd O 0000 00 NC ]
                 * 本体受信:len[23] Data[wlfvs S 0000 00 NC WD1X0004.0035 \r ]
                 */
                Log.GetInstance().Out(String.Format("SendProgMemStart({0})", aSendFile), Log.Level.Debug);
                // Stored in the field so DoWork, running on another thread, reads the same file.
                this.SendFile = aSendFile;
                if (String.IsNullOrEmpty(this.SendFile))
                {
                    throw new Exception("unZip file none");
                }
                // FileInfo.Length throws for a missing file, which lands in the catch below as
                // NG_DONE before any thread starts.
                tcpBunbo = new System.IO.FileInfo(aSendFile).Length;
                // DoWork runs on the thread pool; its return value is ignored because it reports
                // through TranceStat itself.
                await Task.Run(() => DoWork(a_progress));
            }
            catch (Exception ex)
            {
                string msg = String.Format("Error[{0}]", ex.Message);
                Log.GetInstance().Out(msg, Log.Level.Error);
                TranceStat = eStat.NG_DONE;
            }
        }
        /// <summary>
        /// モデルから本体の起動するブートローダへのパケットの含むIDを取得する
        /// </summary>
        /// <param name="aModel"></param>
        /// <returns></returns>
        public int GetMdNo(string aModel)
        {
            // Returns 4 for the T5201/DT3101 and T5202/DT3102 names and 0 for any other model;
            // DoWork sends this value as the mode byte after a transfer.
            int ret = 0;

            if ((0 <= aModel.IndexOf("T5201")) || (0 <= aModel.IndexOf("DT3101")))
            {
                ret = 4;
            }
            else if ((0 <= aModel.IndexOf("T5202")) || (0 <= aModel.IndexOf("DT3102")))
            {
                ret = 4;   
            }
            Log.GetInstance().Out(String.Format("GetMdNo([{0}]) ret[{1}]",aModel,ret), Log.Level.Debug);
            return ret;
        }

        /// <summary>
        /// スレッド用(不正アクセスとかアクセス違反とかが発生する)
        /// </summary>
        private int DoWork(IProgress<int> a_progress)
        {
            // Elapsed time feeds only the per-block log lines.
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                // Checked again because DoWork reads the field, not SendFile's argument.
                if (String.IsNullOrEmpty(SendFile))
                {
                    throw new Exception("unZip file none");
                }
                // CalcFile fills crc and size from the file, and both go into the target-set
                // command below.
                byte[] crc, size;
                //送信ファイルからCRCを算出しターゲット設定コマンドへ変換する
                CRC32.GetInstance().CalcFile(SendFile, out crc, out size);
                
                //ファイル名がWD16.150になるが本体はWD16のみでCRC検査するため .*で切り拾てる
                String key = Gloval.GetInstance().ModelName;
                // For R3250 models the kind code comes from the file name without extension
                // instead of the model name; other models use the model name.
                String key2 = key;
                if (0 <= key.IndexOf("R3250"))
                {
                    key2 = System.IO.Path.GetFileNameWithoutExtension(SendFile);
                }
                // The CRC and size must be loaded before CMD_MCU_TARGET_SET is sent after
                // reconnecting.
                CMD.SetTargetSet(size, crc);
                //プログラムファイルのファイル名をトランスファーコマンド(末尾スペースで11文字ある)にする
                String strVersion = CMD.Right(System.IO.Path.GetFileNameWithoutExtension(SendFile), 11) + " ";
                //モデルから[kd]コマンドを取得
                CMD.SetKind(Gloval.GetInstance().GetTwoWord(key2));
                // The logged version is the file name without extension passed through
                // CMD.Right(…, 11) with a space appended, the value handed to SetTargetVer.
                Log.GetInstance().Out(String.Format("trance version[{0}] [{1}]", strVersion, System.IO.Path.GetFileNameWithoutExtension(SendFile)), Log.Level.Debug);
                CMD.SetTargetVer(strVersion);
                //desire plus
                if ((0 < Gloval.GetInstance().ModelName.IndexOf("R5220")) || (0 < Gloval.GetInstance().ModelName.IndexOf("T5201")) || (0 < Gloval.GetInstance().ModelName.IndexOf("T5202")))
                {
                    if (0 <= this.ConIP.IndexOf("169.254"))
                    {
                        Log.GetInstance().Out(String.Format("5000系でPIA接続のエラー対策でWait[{0}]ms", 3000), Log.Level.Debug);
                        System.Threading.Thread.Sleep(3000);
                    }
                }
                // Attempt i sleeps 1000 × i ms after a failure, so waits grow 0, 1, 2 … 15 s;
                // after the 16th failure (i = 15) the loop stops, about 120 s of sleep in all,
                // well before the 999 bound.
                for (int i = 0; i < 999; i++)
                {
                    if (ReConnect())
                    {
                        Log.GetInstance().Out(String.Format("再接続OK cnt[{0}] [{1}]", i, key), Log.Level.Debug);
                        break;
                    }
                    System.Threading.Thread.Sleep(1000 * i);
                    // The code continues to the target-set send whether or not a reconnect
                    // succeeded.
                    if (15 == i)
                    {
                        Log.GetInstance().Out(String.Format("再接続NG cnt[{0}] [{1}]", i, key), Log.Level.Debug);
                        break;
                    }
                }
                //プログラムのバンド(WD16​_0150.FG1)複数バンドによる同一MCU\n対策。
                TcpPort.SyncSend(CMD.CMD_MCU_TARGET_SET);//ターゲットセットしてトランスファー指示
                // A NAK to the target-set command aborts the whole transfer as NG_DONE.
                if (0 <= TcpPort.RecvStr.IndexOf("NAK"))
                {
                    throw new Exception("TargetSet Command Error");
                }
                Log.GetInstance().Out("CRCを送信完了", Log.Level.Debug);
                // 送信するファイル名 &送信されたファイルのバイナリを順に見る
                var readFile = File.ReadAllBytes(SendFile);

                // The whole file is held in memory and sent from this buffer, not re-read per
                // block.
                long filelen = readFile.Length; // テキストファイルのサイズ
                long sendTotalLen = 0;          // 送ったファイルデータのサイズ
                int tryCnt = 0;
                Log.GetInstance().Out(String.Format("送信ループ開始 [{0}][{1}]Byte", SendFile, filelen), Log.Level.Debug);
                // Blocks are at most FWData.TCP_LEN_DATA_MAX bytes; if that maximum were 1024, a
                // 2,500-byte file would go as 1024, 1024 and 452.
                while (sendTotalLen < filelen)
                {
                    long leftSize = filelen - sendTotalLen;
                    long sendSize;
                    if (leftSize >= FWData.TCP_LEN_DATA_MAX)
                        sendSize = FWData.TCP_LEN_DATA_MAX;
                    else
                    {
                        sendSize = leftSize;
                        Log.GetInstance().Out(String.Format("最後の1件は [{0}]Byteで送信", sendSize), Log.Level.Debug);
                    }
                    try
                    {

                        // Offset and size are cast to Int32, so positions are limited to the int
                        // range.
                        CMD.SetDataSendParam((Int32)sendTotalLen, (Int32)sendSize, readFile);
                        // The choice uses the file path containing "R3250", not the model name:
                        // such sends use no retry, with a 9 s timeout up to offset 4096 and 3 s
                        // after that.
                        if (0 <= SendFile.IndexOf("R3250"))
                        {
                            if (sendTotalLen > 4096)
                            {
                                TcpPort.SyncSendNoRetry(CMD.CMD_MCU_DATA_SEND, 3000);
                            }
                            else
                            {
                                TcpPort.SyncSendNoRetry(CMD.CMD_MCU_DATA_SEND, 9000);
                            }

                        }
                        else
                        {
                            TcpPort.SyncSend(CMD.CMD_MCU_DATA_SEND);
                        }
                        Log.GetInstance().Out(String.Format("Write Position[{0}]/[{1}] [{2}]ms", sendTotalLen, filelen, sw.ElapsedMilliseconds), Log.Level.Debug);
                        // A NAK for a block throws into the inner catch, so that block counts as a
                        // failure.
                        if (0 <= TcpPort.RecvStr.IndexOf("NAK"))
                        {
                            throw new Exception(String.Format("RX CRC Error"));
                        }
                        // The offset only advances after a good reply, so a failed block is resent
                        // at the same offset.
                        sendTotalLen += sendSize;//送信ByteをTotalに足す
                        tcpBunshi = sendTotalLen;  // 送信済みの分子

                        a_progress.Report((int)sendTotalLen);
                    }
                    catch (Exception ex)
                    {
                        // tryCnt counts failures over the whole file, not per block; the fourth
                        // failure overall (tryCnt 4 > 3) ends the transfer.
                        tryCnt++;
                        Log.GetInstance().Out(String.Format("SendNG[{0}] Count[{1}]", ex.Message, tryCnt), Log.Level.Error);
                        //送信に失敗したらリトライしない
                        if (0 <= SendFile.IndexOf("R3250"))
                        {
                            // For R3250 files the first failure ends the transfer.
                            throw new Exception(ex.Message);
                        }
                        else if (tryCnt > 3)
                        {
                            throw new Exception(ex.Message);
                        }
                    }
                }
                TcpPort.isEnableSendLog = true;
                //B1019本体がNAKを返されて強制的に再接続してGetModeが動くかどうか
                if (0 <= TcpPort.RecvStr.IndexOf("ACK"))
                {
                    //R3250はこの処理を行わないように変更
                    if (key.IndexOf("R3250") < 0)
                    {
                        // An ACK in the last block's reply is required; non-R3250 models then
                        // finish with a SetMode carrying GetMdNo's value (0 or 4), while R3250
                        // finishes on the ACK alone.
                        Log.GetInstance().Out(String.Format("Trance End and Setting Normal Mode [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
                        byte dbg = (Byte)this.GetMdNo(key);
                        CMD.SetMode((Byte)this.GetMdNo(key));//このとき送信後に強制的に切断して再接続するとリトライするようになった

                        TcpPort.SyncSend(CMD.CMD_SETMODE);//転送完了
                        // A NAK to the closing SetMode makes the transfer NG_DONE even though all
                        // data was sent.
                        if (0 <= TcpPort.RecvStr.IndexOf("NAK"))
                        {
                            throw new Exception(String.Format("Rx NAK"));
                        }
                    }
                }
                else
                {
                    // No ACK in the last reply makes the transfer NG_DONE.
                    throw new Exception(String.Format("Rx NAK"));
                }
                Log.GetInstance().Out(String.Format("スレッド完了(OK_DONE)[{0}]/[{1}]", sendTotalLen, filelen), Log.Level.Debug);
                // The only place that reports success; it follows the full data loop and the final
                // ACK check.
                TranceStat = eStat.OK_DONE;
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(String.Format("スレッド完了(NG_DONE)[{0}]", ex.Message), Log.Level.Debug);
                // Every exception inside the thread, from file, CRC, port or NAK handling, ends
                // here as NG_DONE.
                TranceStat = eStat.NG_DONE;
            }
            // Always 0; the outcome lives in TranceStat.
            return 0;
        }

        public string GetVer()
        {
            Stopwatch sw = Stopwatch.StartNew();
            string retValue = string.Empty;
            try
            {
                // Chargers have no version query and get an empty string.
                if (0 <= Gloval.GetInstance().ModelName.IndexOf("CHG3N") )
                {
                    return string.Empty;
                }
                if (0 <= Gloval.GetInstance().ModelName.IndexOf("CHG4N"))
                {
                    return string.Empty;
                   }
                // Only R5220 models send gveri; all other models return the empty default.
                if (0 <= Gloval.GetInstance().ModelName.IndexOf("R5220"))
                {
                    String str = "gveri O 0000 00 NC \r";
                    byte[] aSend = Encoding.ASCII.GetBytes(str);
                    if (false == TcpPort.SyncSend(aSend))
                    {
                        String msg = String.Format("GetVer command send NG");
                        Log.GetInstance().Out(msg, Log.Level.Debug);
                        return retValue;
                    }

                    // The version is 12 characters at offset 18 of the reply text; a shorter reply
                    // throws inside Substring and the method returns empty.
                    retValue = TcpPort.RecvStr.Substring(18, 12);

                    Log.GetInstance().Out(String.Format("GetVer command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
                }
                return retValue;
            }
            catch (Exception ex)
            {
                String msg = String.Format("GetVer Exception[{0}]", ex.Message);
                Log.GetInstance().Out(msg, Log.Level.Error);
            }
            return string.Empty;
        }


        //ime.cs::ImeEnd()	0000400168374					4 	WD18 MCU	wlfvs S 0000 00 NC WD18,401B1246 \r
        //wata_1にファームアップ完了のコマンドと特徴的な文字列を含むzipファイルの処理コマンドを送る
        //本体は内部にenum[GE_END,GE_NEXT,GE_OK,GE_NG]を持っていて、GE_NEXTのswitch文に入り
        //AesDecrypt()を呼出し範囲チェックしてCRCをCalcFileを利用して計算して、本体内部のものと比較する
        //お互いOKだったらJPEGに展開してCalcFileで個別に範囲チェックしてから最後に本体で8Byteの何かの処理をして終了
        //データ転送が終わっていることが前提なので1分後でも問題がない。
        public bool ImeEnd(String kd, String CRC)
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                //本体受信:Data[wlfvs S 0000 00 NC WD18,401B1246 \r ]
                String str = String.Format("wlfvs S 0000 00 NC {0},{1} \r", kd, CRC);
                byte[] aSend = Encoding.ASCII.GetBytes(str);
                if (false == TcpPort.SyncSend(aSend))
                {
                    String msg = String.Format("ImeEnd command send NG");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    return false;
                }

                Log.GetInstance().Out(String.Format("ImeEnd command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                String msgerr = String.Format("can't ImeEnd[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msgerr);
                return false;
            }
            return true;
        }

        public bool ImeZero(String strUpbit)
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                // strUpbit is sent in a zeros command, using the no-retry send with a 180 s
                // timeout.
                String str = String.Format("zeros S 0000 00 NC {0} \r", strUpbit);
                byte[] aSend = Encoding.ASCII.GetBytes(str);
                if (false == TcpPort.SyncSendNoRetry(aSend, 180 * 1000))
                {
                    String msg = String.Format("ImeZero command send NG1");
                    Log.GetInstance().Out(msg, Log.Level.Debug);
                    //ダイアログ出します。
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(Gloval.GetInstance().MainWindowInstance
                                                       , "Power on TX while holding set and sync for 5 seconds"
                                                       , "LORVEVEX Update Wizard"
                                                       , MessageBoxButton.OK
                                                       , MessageBoxImage.Asterisk);
                    }));
                    // One more 180 s attempt after the prompt, so the worst case is about 360 s
                    // plus the time the dialog stays open.
                    if (false == TcpPort.SyncSendNoRetry(aSend, 180 * 1000))
                    {
                        msg = String.Format("ImeZero command send NG2 zeros TIMEOUT(0x00同期できない)");
                        Log.GetInstance().Out(msg, Log.Level.Debug);
                        return false;
                    }

                }
                Log.GetInstance().Out(String.Format("ImeZero command send OK [{0}]ms", sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                // Unlike the other send methods, exceptions here are only logged, with no modal
                // dialog.
                String msgerr = String.Format("can't ImeZero[{0}]", ex.Message);
                Log.GetInstance().Out(msgerr, Log.Level.Debug);
                return false;
            }
            return true;
        }
    }
}
