/*
 * Keeps the observable list of devices shown to the user, one row per IP address and at most 256
 * rows. ChgList refreshes or adds a row for each device report. Stale rows age out when callers
 * run DellMarkStart, then ChgList for each device that answered, then DellMarkEnd, which drops
 * rows whose counter has passed 6. The lazily created RollBack row is the shared snapshot that
 * RowMember.Backup and RowMember.RollBack use.
 */
using System.Linq;
using System.Collections.Generic;
using Livet;
using System.Collections.ObjectModel;
using System;

namespace VeldaLix.Models
{
    public class ListMain : NotificationObject
    {
        /// <summary>
        /// Rows are added only while fewer than 256 exist, so the list never holds more than 256.
        /// </summary>
        public const int LISTMAX = 256;
        private RowMember m_rollback;
        /// <summary>
        /// Scratch row created on first use and shared by every RowMember of this list. It is not
        /// part of the visible collection.
        /// </summary>
        public RowMember RollBack
        {
            get
            {
                if (null == m_rollback)
                {
                    m_rollback = new RowMember(this);
                }
                return m_rollback;
            }
        }
        private ObservableCollection<RowMember> m_ObserCollectList;

        /// <summary>
        /// Created on first read. ClearList, SearchList and ChgList use the backing field directly,
        /// so this property must be read once before they are called.
        /// </summary>
        public ObservableCollection<RowMember> ObserCollectList
        {
            get
            {
                if (null == m_ObserCollectList)
                {
                    m_ObserCollectList = new ObservableCollection<RowMember>();
                }
                return m_ObserCollectList;
            }
        }
        public void ClearList()
        {
            m_ObserCollectList.Clear();
        }
        public RowMember SearchList(String aIP)
        {
            // Returns the first row whose IP string equals aIP, or null when there is none.
            return m_ObserCollectList.FirstOrDefault(x => x.IpAdrRow == aIP);
        }
        public bool ChgList(String aName, String aIP, int aChkNumRow, String aBandCodeRow)
        {
            try
            {
                // Works as an upsert keyed by IP. A known IP has every field overwritten and its
                // DelCounter reset. A new IP adds a row while the list is below LISTMAX. False is
                // returned only when the list is full or an exception is caught.
                RowMember oldRow = m_ObserCollectList.FirstOrDefault(x => x.IpAdrRow == aIP);
                if (null != oldRow)
                {
                    //名前違い=>異常
                    if (oldRow.ModelNameRow != aName)
                    {
                        Log.GetInstance().Out(String.Format("IP address [{0}] is in conflict with [{1}] and [{2}](may be)"
                            , aIP, aName, oldRow.ModelNameRow), Log.Level.Error);
                    }
                    // The row is overwritten even after a name conflict, so the latest report for
                    // an IP always wins.
                    oldRow.ModelNameRow = aName;
                    oldRow.IpAdrRow = aIP;
                    oldRow.ChkNumRow = aChkNumRow;
                    oldRow.BandCodeRow = aBandCodeRow;
                    // Resetting the counter to 0 marks the device as seen this cycle, so
                    // DellMarkEnd keeps it.
                    oldRow.DelCounter = 0;
                    Log.GetInstance().Out(String.Format("Chglist [{0}][{1}][{2}][{3}]", aName, aIP, aChkNumRow, aBandCodeRow), Log.Level.Debug);
                }
                else
                {
                    if (m_ObserCollectList.Count < LISTMAX)
                    {
                        RowMember member = new RowMember(this);
                        member.ModelNameRow = aName;
                        member.IpAdrRow = aIP;
                        member.ChkNumRow = aChkNumRow;
                        member.BandCodeRow = aBandCodeRow;
                        member.DelCounter = 0;
                        m_ObserCollectList.Add(member);
                        Log.GetInstance().Out(String.Format("Addlist [{0}][{1}][{2}][{3}]", aName, aIP, aChkNumRow, aBandCodeRow), Log.Level.Info);
                    }
                    else
                    {
                        Log.GetInstance().Out(String.Format("ERROR over 255 Device[{0}]", m_ObserCollectList.Count), Log.Level.Error);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                    Log.GetInstance().Out(String.Format("ChgList Exception[{0}]", e.Message), Log.Level.Error);
                return false;
            }
        }
        /// <summary>
        /// Sets every row's check value to 0. Only rows not already 0 raise a change notification.
        /// </summary>
        public void ClsChk()
        {
            if (m_ObserCollectList == null) { return; }
            foreach (RowMember chg in m_ObserCollectList)
            {
                chg.ChkNumRow = 0;
            }
        }
        public void DellMarkStart()
        {
            if (m_ObserCollectList == null) { return; }
            foreach (RowMember chg in m_ObserCollectList)
            {
                // Each call ages every row by one; ChgList sets a row back to 0 when its device
                // reports again.
                chg.DelCounter++;
            }
        }
        public void DellMarkEnd()
        {
            try
            {
                if (m_ObserCollectList == null) { return; }
                // Rows are gathered first and removed afterwards, because removing items from the
                // collection while enumerating it would throw.
                List<RowMember> del = new List<RowMember>();
                foreach (RowMember chg in m_ObserCollectList)
                {
                    // A row goes once its counter passes 6. For example, a device missed by seven
                    // DellMarkStart calls in a row, with no ChgList in between, reaches 7 and is
                    // removed.
                    if (6 < chg.DelCounter)
                    {
                        del.Add(chg);
                    }
                }
                foreach (RowMember chg in del)
                {
                    Log.GetInstance().Out(String.Format("リストから削除[{0}][{1}] Cnt[{2}]", chg.ModelNameRow, chg.IpAdrRow, chg.DelCounter), Log.Level.Info);
                    m_ObserCollectList.Remove(chg);
                }
            }
            catch (Exception e)
            {
                Log.GetInstance().Out(String.Format("DellMarkEnd Exception[{0}]", e.Message), Log.Level.Error);
            }
        }

    }
}
