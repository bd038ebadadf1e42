/*
 * Keeps an ordered table of sequence steps for one process kind and answers which step may start
 * next. Each step has a state and a retry budget. The code expects a cycle: GetReadyAct gives the
 * next step, SetRun marks it running, and SetResult reports its outcome. This repeats until
 * GetReadyAct returns FNISH. Steps run strictly in table order, because every scan stops at the
 * first unfinished entry. A failure with no retries left marks that step and every later step
 * NG_DONE, which ends the list; GetActListStat then reports NG_DONE.
 */
using System;
using System.Collections.Generic;

namespace VeldaLix.Models
{
    /// <summary>
    /// One step of the table: the action kind, its current state (starting at IDEL) and how many
    /// failures it may still take. A retry count of -1 means failures never end the list.
    /// </summary>
    public class SeqAction
    {
        // アクション
        public enumActKind act_kind;

        // アクションの状態
        public eStat stat;

        // リトライ回数
        public int retrycnt;

        // コンストラクタ
        public SeqAction(enumActKind aItem, int aRetry)
        {
            this.act_kind = aItem;
            this.retrycnt = aRetry;
            this.stat = eStat.IDEL;
        }
    };

    public class ActionList
    {
        // 実行中のアクションリスト
        private List<SeqAction> tbl = new List<SeqAction>();

        // コンストラクタ
        public ActionList(eProcKind ProcKInd)
        {
            // Each branch builds the fixed step sequence for one process kind. The second argument
            // is the failure budget: 90 on CON1 tolerates 89 failed attempts and the 90th ends the
            // list, while 1 makes the first failure final.
            this.tbl.Clear();
            if (ProcKInd == eProcKind.BOOTLODER)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 10));
                this.tbl.Add(new SeqAction(enumActKind.GET_BAND, 3));
                this.tbl.Add(new SeqAction(enumActKind.GET_MODE1, 3));
                this.tbl.Add(new SeqAction(enumActKind.RESET1, 3));
                this.tbl.Add(new SeqAction(enumActKind.CON2, 60));
                this.tbl.Add(new SeqAction(enumActKind.GET_MODE2, 3));
            }
            else if (ProcKInd == eProcKind.MCU_SEND)
            {
                this.tbl.Add(new SeqAction(enumActKind.TRANCE, 1));
            }
            else if (ProcKInd == eProcKind.TX_SEND)
            {
                this.tbl.Add(new SeqAction(enumActKind.TRANCE, 1));
            }
            else if (ProcKInd == eProcKind.NORMALUP)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 90));
                this.tbl.Add(new SeqAction(enumActKind.GET_MODE1, 3));
                this.tbl.Add(new SeqAction(enumActKind.ZIPVER, 3));
                // DISCON carries -1 here, so SetNg only puts it back to IDEL and it is offered
                // again without limit.
                this.tbl.Add(new SeqAction(enumActKind.DISCON, -1));
            }
            else if (ProcKInd == eProcKind.WRITE_MAC)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 90));
                this.tbl.Add(new SeqAction(enumActKind.GET_MODE1, 3));
                // WRITE_MAC also has -1, so its failures never finish the list.
                this.tbl.Add(new SeqAction(enumActKind.WRITE_MAC, -1));
                this.tbl.Add(new SeqAction(enumActKind.RESET2, 3));
            }
            else if (ProcKInd == eProcKind.R5220_FACTLAST)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 90));
                this.tbl.Add(new SeqAction(enumActKind.GET_MODE1, 3));
                this.tbl.Add(new SeqAction(enumActKind.ZIPVER, 3));
                this.tbl.Add(new SeqAction(enumActKind.RESET2, 3));
            }
            else if (ProcKInd == eProcKind.DSP_SEND)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 90));
                this.tbl.Add(new SeqAction(enumActKind.ZIPVER, 3));
                this.tbl.Add(new SeqAction(enumActKind.DISCON, 3));
                this.tbl.Add(new SeqAction(enumActKind.DSP_FPGA, 1));
            }
            else if (ProcKInd == eProcKind.FPGA_SEND)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 90));
                this.tbl.Add(new SeqAction(enumActKind.ZIPVER, 3));
                this.tbl.Add(new SeqAction(enumActKind.DISCON, 3));
                this.tbl.Add(new SeqAction(enumActKind.DSP_FPGA, 1));
            }
            else if (ProcKInd == eProcKind.TXWAIT)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 90));
                this.tbl.Add(new SeqAction(enumActKind.GET_MODE1, 3));
                this.tbl.Add(new SeqAction(enumActKind.GET_TX, 3));
            }
            else if (ProcKInd == eProcKind.IMEBP_ZERO)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 3));
                this.tbl.Add(new SeqAction(enumActKind.IMEBP_ZERO, 1));
            }
            else if (ProcKInd == eProcKind.IMEBP_SEND)
            {
                this.tbl.Add(new SeqAction(enumActKind.TRANCE, 1));
            }
            else if (ProcKInd == eProcKind.IMEBP_VERIFY)
            {
                this.tbl.Add(new SeqAction(enumActKind.IMEBP_VERIFY, 1));
            }
            else if (ProcKInd == eProcKind.RESETONLY)
            {
                this.tbl.Add(new SeqAction(enumActKind.CON1, 90));
                this.tbl.Add(new SeqAction(enumActKind.RESET2, 3));
            }
            else
            {
                // An unknown kind leaves the table empty, so GetReadyAct returns FNISH and
                // GetActListStat returns OK_DONE straight away.
                Log.GetInstance().Out(String.Format("ActionList kindERR[{0}]", ProcKInd), Log.Level.Error);
            }
        }

        // 実行中のアクションリストから実行開始可能のアクションを回答
        public enumActKind GetReadyAct()
        {
            // Finished entries (OK_DONE or NG_DONE) are skipped. The first RUNNING entry yields
            // NONE, so no second step starts while one is active; otherwise the first IDEL entry
            // is the next step. Example: states OK, RUNNING, IDEL give NONE; states OK, IDEL, IDEL
            // give the second entry's kind.
            foreach (SeqAction item in this.tbl)
            {
                // 実行中のModeを発見した場合"実行中状態"を回答する
                if (item.stat == eStat.RUNNING)
                {
                    return enumActKind.NONE;
                }
                // アイドル状態のアクションを発見した場合アクション種別を返す
                if (item.stat == eStat.IDEL)
                {
                    return item.act_kind;
                }
            }
            // 全アクションが実行終了していた場合は"終了状態"を回答する
            return enumActKind.FNISH;
        }

        // 呼び出し元に実行中のアクションリストの状態を回答
        public eStat GetActListStat()
        {
            // The first entry that is not OK_DONE decides the answer, checked in table order.
            // Example: OK, NG, IDEL gives NG_DONE, and OK, IDEL gives IDEL; only an all-OK table
            // (or an empty one) reaches OK_DONE.
            foreach (SeqAction item in this.tbl)
            {
                // 異常終了したアクションがあった場合は"異常終了状態"を回答する
                if (item.stat == eStat.NG_DONE)
                {
                    return eStat.NG_DONE;
                }
                // 実行中のModeを発見した場合は"実行中状態"を回答する
                if (item.stat == eStat.RUNNING)
                {
                    return eStat.RUNNING;
                }
                // アイドル状態のModeを発見した場合は"アイドル状態"を回答する
                if (item.stat == eStat.IDEL)
                {
                    return eStat.IDEL;
                }
            }
            // 全アクションが正常終了していた場合は"正常終了状態"を回答する
            return eStat.OK_DONE;
        }

        // 指定したアクションに状態を設定する
        public void SetRun(enumActKind aItem)
        {
            // Only the first entry of the given kind becomes RUNNING; a kind not in the table
            // changes nothing.
            foreach (SeqAction item in this.tbl)
            {
                if (item.act_kind == aItem)
                {
                    item.stat = eStat.RUNNING;
                    return;
                }
            }
        }

        // 指定したアクションに状態を設定する
        public void SetResult(enumActKind aItem, bool aResult)
        {
            if(aResult == true)
            {
                this.SetOk(aItem);
            }
            else
            {
                this.SetNg(aItem);
            }
        }

        // 指定したアクションに"正常終了状態"を設定する
        public void SetOk(enumActKind aItem)
        {
            // Unlike SetRun, this marks every entry of the given kind OK_DONE. i tracks the
            // position, so the log fires when a matched entry is the last one in the table.
            int i = 0;
            foreach (SeqAction item in this.tbl)
            {
                if (item.act_kind == aItem)
                {
                    item.stat = eStat.OK_DONE;
                    if (i == (this.tbl.Count - 1))
                    {
                        // 最終アクションのOKを受けた
                        Log.GetInstance().Out(String.Format("last action [{0}] is OK", aItem));
                    }
                }
                i++;
            }
        }

        // 指定したアクションに"異常終了状態"を設定する
        public void SetNg(enumActKind aItem)
        {
            // A failure first returns the step to IDEL, so GetReadyAct offers it again. With
            // retrycnt 3, the first two failures leave it at 2 and 1, and the third brings it to 0
            // and ends the list.
            bool bExitList = false;
            foreach (SeqAction item in this.tbl)
            {
                if (item.act_kind == aItem)
                {
                    item.stat = eStat.IDEL;
                    // A count of -1 never runs out: the entry stays IDEL, nothing else changes and
                    // no error is logged.
                    if(item.retrycnt == -1)
                    {
                        return;
                    }
                    item.retrycnt--;
                    if (item.retrycnt <= 0)
                    {
                        item.stat = eStat.NG_DONE;
                        // 以降のActionListの実行を中止させる
                        // エラーログ出力
                        Log.GetInstance().Out(String.Format("Action[{0}] is retry over.", item.act_kind), Log.Level.Error);
                        // Once set, the flag stays set for the rest of the loop. The check below
                        // then forces this entry and every later entry to NG_DONE and logs each
                        // one as skipped; earlier entries keep their states.
                        bExitList = true;
                        if (item.act_kind == enumActKind.CON1 || item.act_kind == enumActKind.CON2)
                        {
                            // For the connection steps, the log also names the target address held
                            // in Gloval.
                            String tmpstr = string.Format("connection failure [{0}]", Gloval.GetInstance().IpAddress);
                            Log.GetInstance().Out(tmpstr, Log.Level.Error);
                        }
                    }
                }
                if (bExitList)
                {
                    Log.GetInstance().Out(String.Format("Action[{0}] is error skip", item.act_kind), Log.Level.Error);
                    item.stat = eStat.NG_DONE;
                }
            }
            if (bExitList)
            {
                Log.GetInstance().Out(String.Format("ActionList is error finish"), Log.Level.Error);
            }
        }

        // 呼び出し元に実行中のアクションを回答
        public enumActKind GetRunKind()
        {
            // Returns FNISH only to mean that no entry is RUNNING; idle entries may still remain.
            foreach (SeqAction item in this.tbl)
            {
                if (item.stat == eStat.RUNNING)
                {
                    return item.act_kind;
                }
            }
            return enumActKind.FNISH;
        }

        // 残り未処理のアクションを全て"正常終了状態"に変える
        public Boolean SkipAction()
        {
            // Every entry becomes OK_DONE whatever its state, so afterwards GetReadyAct returns
            // FNISH and GetActListStat returns OK_DONE. The method returns true in every case.
            foreach (SeqAction item in this.tbl)
            {
                item.stat = eStat.OK_DONE;
            }
            return true;
        }
    }
}
