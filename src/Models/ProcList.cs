/*
 * Turns a set of firmware binary file names into an ordered list of ProcItem steps, then runs
 * those steps one at a time from a caller's periodic timer. AddBinFile either appends steps at
 * once or, for the DR3120, T3205 and R3250 families, stages the MCU, DSP and FPGA paths until a
 * call with an empty name builds their steps together. Each ProcListTimer call ticks the RUNNING
 * step, reports progress, turns its actList result into OK_DONE or NG_DONE, starts the first IDEL
 * step, and publishes FinalStat once the whole list is finished. Every step shares the single
 * tcpControl made in the constructor, and ClearList resets the list and the staged paths before a
 * new run.
 */
using System;
using System.Collections.Generic;

namespace VeldaLix.Models
{
    /// <summary>
    /// Deriving from Livet.NotificationObject supplies RaisePropertyChanged, which the FinalStat
    /// setter uses to notify bound views.
    /// </summary>
    public class ProcList : Livet.NotificationObject  //ModelはLivetが必要 MVVM専用
    {
        /// <summary>
        /// Created once in the constructor and handed to every ProcItem. ProcListTimer also reads
        /// its IsSendFactBand flag to decide whether to append a final factory-band step.
        /// </summary>
        public TcpControl tcpControl;

        eStat _FinalStat;
        /// <summary>
        /// Only ProcListTimer writes this, once GetProcState reports OK_DONE or NG_DONE. The timer
        /// keeps calling, so the setter runs and raises the change notification again on every
        /// later tick until the list is cleared or grows.
        /// </summary>
        public eStat FinalStat
        {
            get { return _FinalStat; }
            set
            {
                _FinalStat = value;
                RaisePropertyChanged("FinalStat");
            }
        }

        /// <summary>
        /// List order is execution order, because GetReadyProc always starts the first IDEL item.
        /// Lookups by proc_kind stop at the first match in SetRun and GetProcIdx, but SetOk touches
        /// every match, so two items of the same kind are treated differently by each method.
        /// </summary>
        public List<ProcItem> procList = new List<ProcItem>();

        //ファイルを送る場合に一次保存
        string mFileMcu;
        /// <summary>
        /// Together with mFileMcu these hold the staged paths for the DR3120, T3205 and R3250
        /// families. An empty string means no file of that part has been given, and a later name
        /// for the same part overwrites the earlier one.
        /// </summary>
        string mFileDsp;
        string mFileFpga;
        /// <summary>
        /// Leaves FinalStat at its default, since it is only assigned when a run finishes.
        /// </summary>
        public ProcList()
        {
            tcpControl = new TcpControl(); //TCP通信処理
            procList.Clear();
            mFileMcu = string.Empty;
            mFileDsp = string.Empty;
            mFileFpga = string.Empty;
            Log.GetInstance().Out(string.Format("ProcList construct listCnt[{0}]", procList.Count), Log.Level.Debug);
        }

        /// <summary>
        /// Resets the steps and staged paths but keeps tcpControl and the last FinalStat, so a
        /// previous result stays visible until the next run finishes.
        /// </summary>
        public void ClearList()
        {
            procList.Clear();
            mFileMcu = string.Empty;
            mFileDsp = string.Empty;
            mFileFpga = string.Empty;
            Log.GetInstance().Out(string.Format("ProcList ClearList[{0}]", procList.Count), Log.Level.Debug);
        }



        //Mainwindow側から周期的に呼ばれるので、ステート処理
        public void ProcListTimer(IProgress<int> a_progress)
        {
            // The empty-list return matters: on an empty list GetProcState falls through to
            // OK_DONE, so without it an idle ProcList would report success through FinalStat.
            if (procList == null) return;
            if (procList.Count == 0) return;

            try
            {
                // GetRunIdx gives the index of the first RUNNING item, or -1. With -1 no step is
                // ticked on this call, but completion checks and the start of the next step below
                // still run.
                int idx = GetRunIdx();

                if (idx >= procList.Count)
                {
                }
                else if (idx == -1)
                {
                }
                else
                {
                    // The step does its own work for this tick and receives the reporter so it can
                    // report progress itself.
                    procList[idx].ProcItemTimer(a_progress);
                   
                    //%表示アップデート加算処理
                    if (((procList[idx].proc_kind == eProc.RX1) || (procList[idx].proc_kind == eProc.TX1)
                        || (procList[idx].proc_kind == eProc.RX3) || (procList[idx].proc_kind == eProc.RX4_FACT)
                        ))
                    {
                        // For the RX1, TX1, RX3 and RX4_FACT kinds the timer itself advances
                        // bunnshi: by 10000 per tick when ModelName contains CHG3N or CHG4N, and
                        // by 20000 otherwise. For example, three ticks on a CHG4N unit raise it by
                        // 30000. The raw bunnshi value, not a percentage, is what gets reported.
                        if((0 <= Gloval.GetInstance().ModelName.IndexOf("CHG3N")) || (0 <= Gloval.GetInstance().ModelName.IndexOf("CHG4N")) )
                        {
                            procList[idx].bunnshi += 10000;
                        }
                        else
                        {
                            procList[idx].bunnshi += 20000;
                        }
                        a_progress.Report((int)procList[idx].bunnshi);
                    }

                    // The result is only read once the step has an actList. Until then the step
                    // stays RUNNING and nothing is marked.
                    if (procList[idx].actList != null)
                    {
                        if (procList[idx].actList.GetActListStat() == eStat.OK_DONE)
                        {
                            // SetOk marks only items of this kind, so on the same call
                            // GetReadyProc can move on to the next IDEL item.
                            SetOk(procList[idx].proc_kind);
                        }
                        else if (procList[idx].actList.GetActListStat() == eStat.NG_DONE)
                        {
                            // SetNg also marks every later item NG_DONE, so no further step is
                            // started after a failure.
                            SetNg(procList[idx].proc_kind);
                        }
                    }
                }

                // Both finished states lead here, so the factory-band step below can be appended
                // after a failure as well as after success.
                if ((GetProcState() == eStat.OK_DONE) || (GetProcState() == eStat.NG_DONE))
                {
                    if (tcpControl.IsSendFactBand == true)
                    {
                        // The same check runs on every tick after completion, and the -1 test
                        // keeps the step from being added twice. The early return means FinalStat
                        // is not published on the tick that adds the step.
                        if (GetProcIdx(eProc.RX4_FACT) == -1)
                        {
                            if (Gloval.GetInstance().IsRescueFlg == false)
                            {
                                Log.GetInstance().Out(string.Format("FactoryBand Write Process Add"), Log.Level.Info);
                                // This appended step uses the R5220_FACTLAST kind and no file.
                                procList.Add(new ProcItem(eProc.RX4_FACT, eProcKind.R5220_FACTLAST, null, tcpControl, false));
                                return;
                            }
                        }
                    }
                    //全処理がOKかNGになった場合最終
                    FinalStat = GetProcState();
                }

                //次の処理を呼ぶ
                eProc nxtKind = GetReadyProc();

                // NONE comes back while a step is RUNNING or when no IDEL step is left. Otherwise
                // SetRun marks the chosen kind RUNNING, and it is first ticked on the next call.
                if (nxtKind == eProc.NONE)
                {

                }
                else
                {
                    SetRun(nxtKind);
                }

            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed. The list state stays as it was, so the
                // next timer call simply tries again.
                string ststr = string.Format("ProcListTimer[{0}]", e.Message);
                Log.GetInstance().Out(ststr, Log.Level.Error);
            }
        }

        //準備ができてる処理を調べる
        public eProc GetReadyProc()
        {
            if (procList == null)
            {
                return eProc.NONE;
            }
            else
            {
                // Items are scanned in order, and the first RUNNING or IDEL one decides, while
                // finished items are passed over. For [OK_DONE, IDEL, IDEL] the second item's kind
                // is returned; for [OK_DONE, RUNNING, IDEL] the result is NONE.
                foreach (ProcItem akitem in procList)
                {
                    //ランニング中がある場合はNoneを返す
                    if (akitem.procitem_stat == eStat.RUNNING)
                    {
                        return eProc.NONE;
                    }
                    else if (akitem.procitem_stat == eStat.IDEL)
                    {
                        return akitem.proc_kind;
                    }
                }
                return eProc.NONE;
            }
        }

        //プロセスリストの戻り値を調べOKかNGになるまで取得する
        public eStat GetProcState()
        {
            if (procList == null)
            {
                return eStat.IDEL;
            }
            else
            {

                // Reads each item's actList state in order and returns at the first null actList,
                // NG_DONE, RUNNING or IDEL. Only when every actList reports some other state does
                // it log and return OK_DONE. For example [OK, NG, IDEL] gives NG_DONE, [IDEL, NG]
                // gives IDEL, and an empty list gives OK_DONE.
                foreach (ProcItem akitem in procList)
                {
                    if (akitem.actList == null)
                    {
                        return eStat.IDEL;
                    }
                    if (akitem.actList.GetActListStat() == eStat.NG_DONE)
                    {
                        return eStat.NG_DONE;
                    }
                    else if (akitem.actList.GetActListStat() == eStat.RUNNING)
                    {
                        return eStat.RUNNING;
                    }
                    else if (akitem.actList.GetActListStat() == eStat.IDEL)
                    {
                        return eStat.IDEL;
                    }
                }
                if (Gloval.GetInstance().IsSendOKBand == true)
                {
                }
                Log.GetInstance().Out(string.Format("GetProcState() All process is OK"), Log.Level.Debug);
                return eStat.OK_DONE;
            }
        }

        //指定の処理をスタートさせるやる気ステートに変更
        public void SetRun(eProc aKind)
        {
            // Only the first item of the given kind is marked, and a kind that is not in the list
            // leaves everything unchanged.
            foreach (ProcItem akitem in procList)
            {
                if (akitem.proc_kind == aKind)
                {
                    akitem.procitem_stat = eStat.RUNNING;
                    return;
                }
            }
        }
        //指定の処理をOKステートとする
        public void SetOk(eProc aItem)
        {
            // Unlike SetRun, this marks every item of the given kind OK_DONE.
            foreach (ProcItem akitem in procList)
            {
                if (akitem.proc_kind == aItem)
                {
                    akitem.procitem_stat = eStat.OK_DONE;
                    Log.GetInstance().Out(string.Format("[{0}]->[OK_DONE]", akitem.proc_kind), Log.Level.Debug);
                }
            }
        }

        //処理が完了しリストをNGにする
        public void SetNg(eProc aItem)
        {
            bool flg = false;
            Log.GetInstance().Out(string.Format("Proc[{0}] is NG", aItem), Log.Level.Debug);
            // Once the first matching item is found, flg stays true, so that item and every item
            // after it end as NG_DONE while earlier items keep their state. The matching item also
            // gets the skip log line, because the check follows in the same pass.
            foreach (ProcItem akitem in procList)
            {
                if (akitem.proc_kind == aItem)
                {
                    akitem.procitem_stat = eStat.NG_DONE;
                    Log.GetInstance().Out(string.Format("[{0}]->[NG_DONE]", akitem.proc_kind), Log.Level.Error);
                    flg = true;
                }
                //NGを指定した次以降はエラー詰める
                if (flg == true)
                {
                    Log.GetInstance().Out(string.Format("Proc[{0}] is error skip", akitem.proc_kind), Log.Level.Error);
                    akitem.procitem_stat = eStat.NG_DONE;
                }
            }
        }

        //Runningになっている処理を返す
        public eProc GetRunKind()
        {
            // Returns the first RUNNING kind, or NONE. It reads procitem_stat, not the actList.
            foreach (ProcItem akitem in procList)
            {
                if (akitem.procitem_stat == eStat.RUNNING)
                {
                    return akitem.proc_kind;
                }
            }
            return eProc.NONE;
        }

        //Runningになっている処理の配列を返す
        public int GetRunIdx()
        {
            // Zero-based index into procList of the first RUNNING item, or -1 when none is
            // running.
            int index = 0;
            foreach (ProcItem akitem in procList)
            {
                if (akitem.procitem_stat == eStat.RUNNING)
                {
                    return index;
                }
                else
                {
                    index++;
                }
            }
            return -1;
        }
        //Runningになっている処理の配列を返す（ファイルだけ数えた配列
        public int GetRunIdxFile()
        {
            // One-based position of the RUNNING item among items that have an mcu_filepath; for
            // [BOOTLODER without a path, MCU_SEND with a path and RUNNING] the result is 1. A
            // RUNNING item without a path is not counted, so the scan goes on and may end in -1.
            var idx = 0;
            foreach (var akitem in procList)
            {
                if (string.IsNullOrEmpty(akitem.mcu_filepath) == false)
                {
                    idx++;
                    if (akitem.procitem_stat == eStat.RUNNING)
                    {
                        return idx;
                    }
                }
            }
            return -1;
        }

        //Process配列の番号を返す
        public int GetProcIdx(eProc aProc)
        {
            // Zero-based index of the first item of the given kind, or -1. ProcListTimer relies on
            // -1 to tell that no RX4_FACT step exists yet.
            int index = 0;
            foreach (ProcItem akitem in procList)
            {
                if (akitem.proc_kind == aProc)
                {
                    return index;
                }
                else
                {
                    index++;
                }
            }
            return -1;
        }
        //情報を表示する
        public string GetInfoStr()
        {
            string ststr = string.Empty;

            // While a file step is current the text gets a counter, such as "[2/3] " followed by
            // the running step's InfoStr for the second of three file steps. Otherwise it is just
            // the InfoStr, which is empty when nothing is running.
            if (NowProcIsFile() == true)
            {
                ststr = string.Format("[{0}/{1}] {2}", GetRunIdxFile(), GetFileCount(), GetNowPrcStr());
            }
            else
            {
                ststr = GetNowPrcStr();
            }

            return ststr;
        }

        //処理の総数を返す
        public long GetProcCount()
        {
            // The int count, widened to long.
            return procList.Count;
        }

        //書き込みの総数を返す
        public int GetFileCount()
        {
            var cnt = 0;
            foreach (ProcItem akitem in procList)
            {
                // Only items whose mcu_filepath is non-empty are counted, and this is the total
                // that GetInfoStr shows after the slash.
                if (string.IsNullOrEmpty(akitem.mcu_filepath) == false)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        //現在書き込み中かどうか
        public bool NowProcIsFile()
        {
            // Items whose actList reports FNISH are skipped. The first other item, including one
            // with no actList yet, decides by whether its mcu_filepath is non-empty, and with no
            // such item the answer is false.
            foreach (ProcItem akitem in procList)
            {
                //Finishになった処理は飛ばす
                if (akitem.actList != null && akitem.actList.GetRunKind() == enumActKind.FNISH)
                {
                    continue;
                }
                else
                {
                    if (string.IsNullOrEmpty(akitem.mcu_filepath) == false)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        //現在のアクション文字列
        public string GetNowPrcStr()
        {
            var ststr = string.Empty;
            foreach (ProcItem akitem in procList)
            {
                if (akitem.procitem_stat == eStat.RUNNING)
                {
                    // The first RUNNING item's InfoStr, or an empty string when nothing is
                    // running.
                    return akitem.InfoStr;
                }
            }
            return ststr;
        }

        //Aのカレントの値を返す
        public long GetNowPrcBunshi()
        {
            // Returns the first RUNNING item's bunnshi. When nothing is running, the loop has
            // counted every item, so the result is the item count.
            int idx = 0;
            foreach (ProcItem akitem in procList)
            {
                if (akitem.procitem_stat == eStat.RUNNING)
                {
                    return akitem.bunnshi;
                }
                else
                {
                    idx++;
                }
            }
            if (GetNowBunbo() < idx)
            {
                Log.GetInstance().Out(string.Format("分母越え[{0}]", procList.Count), Log.Level.Debug);
            }
            return idx;
        }

        //RUNNINGになっている物の最大値を取得
        public long GetNowBunbo()
        {
            // Same scan as GetNowPrcBunshi but returns bunbo. With nothing running it also returns
            // the item count, for example 3 for a three-step list.
            int idx = 0;
            foreach (ProcItem akitem in procList)
            {
                if (akitem.procitem_stat == eStat.RUNNING)
                {
                    return akitem.bunbo;
                }
                else
                {
                    idx++;
                }
            }
            return idx;
        }

        //分子を返す
        public long GetAllBunshi()
        {
            // RUNNING items add their current bunnshi, IDEL items add nothing, and any other state
            // counts as complete with its full bunbo. With bunbo 100 on each of three items in
            // states OK_DONE, RUNNING at 40 and IDEL, the result is 140 against GetAllBunbo's 300.
            long result = 0;
            foreach (ProcItem akitem in procList)
            {
                if (akitem.procitem_stat == eStat.RUNNING)
                {
                    result += akitem.bunnshi;
                }
                else if (akitem.procitem_stat == eStat.IDEL)
                {
                    result += 0;
                }
                else
                {
                    result += akitem.bunbo;
                }
            }
            return result;
        }
        //分母を返す
        public long GetAllBunbo()
        {
            // Sum of every item's bunbo regardless of state; this is the total that GetAllBunshi
            // is measured against.
            long result = 0;
            foreach (ProcItem akitem in procList)
            {
                result += akitem.bunbo;
            }
            return result;
        }
        //バイナリファイルの追加
        public bool AddBinFile(string aBinFile, long aSize)
        {
            // A null or empty name is the finishing call, which builds steps from the staged
            // paths. It checks DR3120 first, then T3205, then R3250, so the first family found in
            // any staged path wins. A non-empty name is handled further down.
            if (string.IsNullOrEmpty(aBinFile))
            {
                //最初に呼ばれる初期化更新工程
                if ((0 <= mFileMcu.IndexOf("DR3120")) || (0 <= mFileDsp.IndexOf("DR3120")) || (0 <= mFileFpga.IndexOf("DR3120")))
                {
                    // MCU steps come first: bootloader RX1, MCU send RX2, and RX3 NORMALUP unless
                    // the rescue flag is set. In rescue mode the method returns right after them.
                    // Otherwise a staged DSP file adds a DSP step, whose last argument is true
                    // only when an FPGA file is also staged. A staged FPGA file adds an FPGA step,
                    // and RX4_FACT with R5220_FACTLAST is added only when neither file is staged
                    // and IsFixIP is true. Example: MCU, DSP and FPGA without rescue give RX1,
                    // RX2, RX3, DSP, FPGA.
                    Log.GetInstance().Out(string.Format("AddBinFile:デジタルモデル最終処理開始"), Log.Level.Debug);
                    //MCUは絶対に送信必要
                    if (string.IsNullOrEmpty(mFileMcu) == false)
                    {

                        procList.Add(new ProcItem(eProc.RX1, eProcKind.BOOTLODER, null, tcpControl, false));
                        procList.Add(new ProcItem(eProc.RX2, eProcKind.MCU_SEND, mFileMcu, tcpControl, false));
                        //MCUの場合はFACTは送らない
                        if (Gloval.GetInstance().IsRescueFlg == false)
                        {
                            procList.Add(new ProcItem(eProc.RX3, eProcKind.NORMALUP, null, tcpControl, false));
                        }
                    }

                    //デジタルモデルでは
                    if (Gloval.GetInstance().IsRescueFlg == true)
                    {
                        //MCU以外送らない(Controlが控えて終了する送信はない
                        return true;
                    }
                    else
                    {
                        //DSP指定があり、FPGA指定あり
                        if (string.IsNullOrEmpty(mFileDsp) == false)
                        {
                            if (string.IsNullOrEmpty(mFileFpga) == false)
                            {
                                //相互送信のため送らない
                                Log.GetInstance().Out(string.Format("DSPとFPGAの両方あり(終了送信しない)"), Log.Level.Debug);
                                procList.Add(new ProcItem(eProc.DSP, eProcKind.DSP_SEND, mFileDsp, tcpControl, true));
                            }
                            else
                            {
                                Log.GetInstance().Out(string.Format("DSPありでFPGAなし(終了送信する)"), Log.Level.Debug);
                                procList.Add(new ProcItem(eProc.DSP, eProcKind.DSP_SEND, mFileDsp, tcpControl, false));
                            }
                        }

                        //FPGA指定
                        if (string.IsNullOrEmpty(mFileFpga) == false)
                        {
                            procList.Add(new ProcItem(eProc.FPGA, eProcKind.FPGA_SEND, mFileFpga, tcpControl, false));
                        }

                        //DSPもFPGAもない場合のみFACTを送る
                        if ((string.IsNullOrEmpty(mFileDsp) == true) && (string.IsNullOrEmpty(mFileFpga) == true))
                        {
                            if (Gloval.GetInstance().IsFixIP() == true)
                            {
                                procList.Add(new ProcItem(eProc.RX4_FACT, eProcKind.R5220_FACTLAST, null, tcpControl, false));
                            }
                        }
                        return true;
                    }
                }
                else if ((0 <= mFileMcu.IndexOf("T3205")) || (0 <= mFileFpga.IndexOf("T3205")))//代替のベルトパック
                {
                    // UpdateBit is reset, then gets 0x01 for an MCU file and 0x02 for an FPGA
                    // file, the latter only outside rescue mode. Outside rescue, RX3 NORMALUP
                    // comes before the FPGA step only when an MCU file is staged, and with no FPGA
                    // file RX3 is always added. In both cases RX4_FACT with WRITE_MAC ends the
                    // list when IsFixIP is true. Example: MCU only on a fixed IP gives RX1, RX2,
                    // RX3, RX4_FACT and UpdateBit 0x01.
                    Log.GetInstance().Out(string.Format("AddBinFile:IEMT3205モデル最終処理開始"), Log.Level.Debug);

                    //ファイル名にT3205があれば固定してしまう
                    //MCUは絶対に送信必要
                    Gloval.GetInstance().UpdateBit = 0;
                    if (string.IsNullOrEmpty(mFileMcu) == false)
                    {
                        procList.Add(new ProcItem(eProc.RX1, eProcKind.BOOTLODER, null, tcpControl, false));
                        procList.Add(new ProcItem(eProc.RX2, eProcKind.MCU_SEND, mFileMcu, tcpControl, false));
                        Gloval.GetInstance().UpdateBit |= 0x01;
                    }

                    if (Gloval.GetInstance().IsRescueFlg == true)
                    {
                        //MCU以外送らない(Controlが控えて終了する送信はない
                        return true;
                    }
                    else
                    {
                        //FPGA指定あり
                        if (string.IsNullOrEmpty(mFileFpga) == false)
                        {
                            //MCU送信が先の場合は、「MCUのReboot」終了が必要
                            if (string.IsNullOrEmpty(mFileMcu) == false)
                            {
                                procList.Add(new ProcItem(eProc.RX3, eProcKind.NORMALUP, null, tcpControl, false));
                            }
                            procList.Add(new ProcItem(eProc.FPGA, eProcKind.FPGA_SEND, mFileFpga, tcpControl, false));

                            if (Gloval.GetInstance().IsFixIP() == true)
                            {
                                procList.Add(new ProcItem(eProc.RX4_FACT, eProcKind.WRITE_MAC, null, tcpControl, false));
                            }
                            Gloval.GetInstance().UpdateBit |= 0x02;
                        }
                        else
                        {
                            if (Gloval.GetInstance().IsFixIP() == true)
                            {
                                procList.Add(new ProcItem(eProc.RX3, eProcKind.NORMALUP, null, tcpControl, false));
                                procList.Add(new ProcItem(eProc.RX4_FACT, eProcKind.WRITE_MAC, null, tcpControl, false));
                            }
                            else
                            {
                                procList.Add(new ProcItem(eProc.RX3, eProcKind.NORMALUP, null, tcpControl, false));
                            }
                        }
                        return true;
                    }
                }
                else if ((0 <= mFileMcu.IndexOf("R3250")) || (0 <= mFileFpga.IndexOf("R3250")))//代替のベルトパック
                {
                    // The rescue flag is not consulted here: IEM_START always opens the list and
                    // RESETONLY always closes it. An MCU file adds 4 to UpdateBit along with a
                    // send step and a verify step. An FPGA file adds 8 and an FPGA step after
                    // them, so MCU plus FPGA gives IEM_START, IEMBP, IEM_VERIFY, FPGA, RESETONLY
                    // with UpdateBit 12.
                    Log.GetInstance().Out(string.Format("AddBinFile:IEMR3250モデル最終処理開始"), Log.Level.Debug);

                    Gloval.GetInstance().UpdateBit = 0;
                    procList.Add(new ProcItem(eProc.IEM_START, eProcKind.IMEBP_ZERO, null, tcpControl, false));
                    if (string.IsNullOrEmpty(mFileMcu) == false)
                    {
                        Gloval.GetInstance().UpdateBit |= 4;
                        Log.GetInstance().Out(string.Format("IMEベルトパックでMCUの転送を行う[0x{0}]", Gloval.GetInstance().UpdateBit), Log.Level.Debug);
                        procList.Add(new ProcItem(eProc.IEMBP, eProcKind.IMEBP_SEND, mFileMcu, tcpControl, false));
                        procList.Add(new ProcItem(eProc.IEM_VERIFY, eProcKind.IMEBP_VERIFY, null, tcpControl, false));
                        if (string.IsNullOrEmpty(mFileFpga) == false)
                        {
                            Gloval.GetInstance().UpdateBit |= 8;
                            Log.GetInstance().Out(string.Format("IMEベルトパックでMCU+FPGAの転送を行う[0x{0}]", Gloval.GetInstance().UpdateBit), Log.Level.Debug);
                            procList.Add(new ProcItem(eProc.FPGA, eProcKind.FPGA_SEND, mFileFpga, tcpControl, false));
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(mFileFpga) == false)
                        {
                            Gloval.GetInstance().UpdateBit |= 8;
                            Log.GetInstance().Out(string.Format("IMEベルトパックでFPGAのみの転送を行う[0x{0}]", Gloval.GetInstance().UpdateBit), Log.Level.Debug);
                            procList.Add(new ProcItem(eProc.FPGA, eProcKind.FPGA_SEND, mFileFpga, tcpControl, false));
                        }
                        else
                        {
                            Log.GetInstance().Out(string.Format("R3250でMCUもFPGAもファイル指定なしはバグ"), Log.Level.Debug);
                        }
                    }
                    procList.Add(new ProcItem(eProc.RESETONLY, eProcKind.RESETONLY, null, tcpControl, false));
                    return true;
                }
                else
                {
                    //デジタル以外の処理はいれない
                    Log.GetInstance().Out(string.Format("AddBinFile:デジタルとIEM以外の場合はファイル追加済み[{0}][{1}]", mFileMcu, mFileDsp), Log.Level.Debug);
                    // Reached when no staged path names one of the three families. Nothing is
                    // added and true is returned, since other families already added their steps
                    // when their file was given.
                    return true;
                }
            }
            // Names are matched by substring in a fixed order, so a name containing several model
            // codes takes the first branch that matches. R5220, R3210N, CHG3N/CHG4N, DT310 and
            // matching T-series codes append steps at once, while T3205, R3250 and DR3120 only
            // stage the path for the later empty-name call.
            Log.GetInstance().Out(string.Format("AddBinFile({0})", aBinFile), Log.Level.Debug);
            //最初に呼ばれる初期化更新工程
            if (0 <= aBinFile.IndexOf("R5220"))
            {
                // A second file of this kind appends another RX1 and RX2 pair of the same kinds.
                procList.Add(new ProcItem(eProc.RX1, eProcKind.BOOTLODER, null, tcpControl, false));
                procList.Add(new ProcItem(eProc.RX2, eProcKind.MCU_SEND, aBinFile, tcpControl, false));
            }
            //Rpは型名を付ける
            else if (0 <= aBinFile.IndexOf("R3210N"))
            {
                procList.Add(new ProcItem(eProc.RX1, eProcKind.BOOTLODER, null, tcpControl, false));
                procList.Add(new ProcItem(eProc.RX2, eProcKind.MCU_SEND, aBinFile, tcpControl, false));
            }
            //IM・EMの代替ベルトパック
            else if (0 <= aBinFile.IndexOf("T3205"))
            {
                //IEM-MCUとFPGA対向モデル同一
                if (0 <= aBinFile.IndexOf("MCU"))
                {
                    // MCU is tested before FPGA, so a name containing both is staged as the MCU
                    // file.
                    mFileMcu = aBinFile;
                }
                else if (0 <= aBinFile.IndexOf("FPGA"))
                {
                    mFileFpga = aBinFile;
                }
                else
                {
                    string ststr;
                    ststr = string.Format("IEM-FileNameFormat NG[{0}]", aBinFile);
                    // A name of this family with neither part shows a modal error but stages
                    // nothing, and the method still returns true.
                    Gloval.GetInstance().MsgModalErr(ststr);
                }
            }
            else if (0 <= aBinFile.IndexOf("R3250"))
            {
                if (0 <= aBinFile.IndexOf("MCU"))
                {
                    mFileMcu = aBinFile;
                }
                else if (0 <= aBinFile.IndexOf("FPGA"))
                {
                    mFileFpga = aBinFile;
                }
                else
                {
                    string ststr;
                    ststr = string.Format("R3250 FileNameFormat NG[{0}]", aBinFile);
                    Gloval.GetInstance().MsgModalErr(ststr);
                }
            }
            //R5220での拡張型名
            else if ((0 <= aBinFile.IndexOf("CHG3N")) || (0 <= aBinFile.IndexOf("CHG4N")))
            {
                procList.Add(new ProcItem(eProc.RX1, eProcKind.BOOTLODER, null, tcpControl, false));
                procList.Add(new ProcItem(eProc.RX2, eProcKind.MCU_SEND, aBinFile, tcpControl, false));
            }
            //デジタルの場合はどのファイルがどれかを指定
            else if (0 <= aBinFile.IndexOf("DR3120"))
            {
                // The part is chosen in the order MCU, DSP, FPGA, and a later file of the same
                // part replaces the staged path.
                if (0 <= aBinFile.IndexOf("MCU"))
                {
                    mFileMcu = aBinFile;
                }
                else if (0 <= aBinFile.IndexOf("DSP"))
                {
                    mFileDsp = aBinFile;
                }
                else if (0 <= aBinFile.IndexOf("FPGA"))
                {
                    mFileFpga = aBinFile;
                }
                else
                {
                    string ststr;
                    ststr = string.Format("FileNameFormat NG[{0}]", aBinFile);
                    Gloval.GetInstance().MsgModalErr(ststr);
                }
            }
            else if (0 <= aBinFile.IndexOf("DT310"))
            {
                // DT310 is not checked against ModelName, unlike the T-series codes below.
                procList.Add(new ProcItem(eProc.TX1, eProcKind.BOOTLODER, null, tcpControl, false));
                procList.Add(new ProcItem(eProc.TX2, eProcKind.TX_SEND, aBinFile, tcpControl, false));
                procList.Add(new ProcItem(eProc.TX3, eProcKind.TXWAIT, aBinFile, tcpControl, false));
            }
            //T型
            //１システム
            else if (0 <= aBinFile.IndexOf("T5201"))
            {
                // Steps are added only when the connected ModelName contains the same code as the
                // file. Otherwise the file is logged as unused and the method still returns true.
                if (0 <= Gloval.GetInstance().ModelName.IndexOf("T5201"))
                {
                    //接続機種がT5201
                    procList.Add(new ProcItem(eProc.TX1, eProcKind.BOOTLODER, null, tcpControl, false));
                    procList.Add(new ProcItem(eProc.TX2, eProcKind.TX_SEND, aBinFile, tcpControl, false));
                    procList.Add(new ProcItem(eProc.TX3, eProcKind.TXWAIT, aBinFile, tcpControl, false));
                }
                else
                {
                    Log.GetInstance().Out(string.Format("AddBinFile({0})は未使用 [{1}]", aBinFile, Gloval.GetInstance().ModelName), Log.Level.Debug);
                    //無処理
                }
            }
            //Tのツーインワン
            else if (0 <= aBinFile.IndexOf("T5202"))
            {
                if (0 <= Gloval.GetInstance().ModelName.IndexOf("T5202"))
                {
                    //接続機種がT5202
                    procList.Add(new ProcItem(eProc.TX1, eProcKind.BOOTLODER, null, tcpControl, false));
                    procList.Add(new ProcItem(eProc.TX2, eProcKind.TX_SEND, aBinFile, tcpControl, false));
                    procList.Add(new ProcItem(eProc.TX3, eProcKind.TXWAIT, aBinFile, tcpControl, false));
                }
                else
                {
                    //無処理
                    Log.GetInstance().Out(string.Format("AddBinFile({0})は未使用 [{1}]", aBinFile, Gloval.GetInstance().ModelName), Log.Level.Debug);
                }
            }
            //Tの送信機
            else if (0 <= aBinFile.IndexOf("T3201"))
            {
                if (0 <= Gloval.GetInstance().ModelName.IndexOf("T3201"))
                {
                    //接続機種がT3201
                    procList.Add(new ProcItem(eProc.TX1, eProcKind.BOOTLODER, null, tcpControl, false));
                    procList.Add(new ProcItem(eProc.TX2, eProcKind.TX_SEND, aBinFile, tcpControl, false));
                    procList.Add(new ProcItem(eProc.TX3, eProcKind.TXWAIT, aBinFile, tcpControl, false));
                }
                else
                {
                    //無処理
                    Log.GetInstance().Out(string.Format("AddBinFile({0})は未使用 [{1}]", aBinFile, Gloval.GetInstance().ModelName), Log.Level.Debug);
                }
            }
            //Tのトランシーバ
            else if (0 <= aBinFile.IndexOf("T3202"))
            {
                if (0 <= Gloval.GetInstance().ModelName.IndexOf("T3202"))
                {
                    //接続機種がT3202
                    procList.Add(new ProcItem(eProc.TX1, eProcKind.BOOTLODER, null, tcpControl, false));
                    procList.Add(new ProcItem(eProc.TX2, eProcKind.TX_SEND, aBinFile, tcpControl, false));
                    procList.Add(new ProcItem(eProc.TX3, eProcKind.TXWAIT, aBinFile, tcpControl, false));
                }
                else
                {
                    //無処理
                    Log.GetInstance().Out(string.Format("AddBinFile({0})は未使用 [{1}]", aBinFile, Gloval.GetInstance().ModelName), Log.Level.Debug);
                }
            }

            else
            {
                // Only an unrecognised name returns false, and nothing is added or staged for it.
                Log.GetInstance().Out(string.Format("未対応のモデルです Err[{0}]", aBinFile), Log.Level.Error);
                return false;
            }

            return true;
        }
    }
}
