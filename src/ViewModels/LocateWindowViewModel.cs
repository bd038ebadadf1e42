/*
 * Drives the device list window: a one-second dispatcher timer checks whether the background
 * discovery thread has produced a newer list. If so, it merges that list into ModelList under the
 * shared data lock. Members projects ModelList's observable collection into DetailWindowViewModel
 * rows on the UI dispatcher. IsRing starts true and becomes false after the first merge attempt;
 * that change runs InitialLocate, which auto-selects only when exactly one row has a non-zero
 * default check number.
 */
using VeldaLix.Models;
using Livet;
using System;
using System.Windows.Threading;

namespace VeldaLix.ViewModels
{
    public sealed class LocateWindowViewModel : ViewModel
    {
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;

        #region IsRingプロパティ
        /// <summary>
        /// デバイス一覧が取りきれているかの判定
        /// </summary>
        public bool IsRing
        {
            get
            { return _IsRing; }
            set
            {
                #region デバイス一覧が取りきれたらデフォルト選択のロジック発動
                // Because of this early return, InitialLocate runs only on the true-to-false
                // change, not on every later merge that assigns false again.
                if (_IsRing == value)
                {
                    return;
                }
                    _IsRing = value;
                RaisePropertyChanged();
                if (false == _IsRing)
                {
                    Log.GetInstance().Out("デバイス一覧がとりきれたのでデフォルトチェック実行", Log.Level.Debug);
                    this.InitialLocate();
                }              
                #endregion
            }
        }
        private bool _IsRing;
        #endregion
        #region ModelListプロパティ
        /// <summary>
        /// ModelList creates this lazily; MergeBackGround updates it and Members projects it.
        /// </summary>
        private ListMain m_modellist;
        #endregion

        #region Membersプロパティ
        #region M_membersプロパティ
        private Livet.ReadOnlyDispatcherCollection<DetailWindowViewModel> m_members;
        #endregion

        public ListMain ModelList
        {
            get
            {
                if (m_modellist == null)
                    m_modellist = new ListMain();
                return m_modellist;
            }
        }
        public ReadOnlyDispatcherCollection<DetailWindowViewModel> Members
        {
            get
            {
                if (m_members == null)
                {
                    // The collection is built once. Each item of ObserCollectList becomes a
                    // DetailWindowViewModel with this view model as its parent, and the collection
                    // is disposed along with this view model.
                    m_members = Livet.ViewModelHelper.CreateReadOnlyDispatcherCollection(
                        ModelList.ObserCollectList,
                        m => new DetailWindowViewModel(m, this),
                        Livet.DispatcherHelper.UIDispatcher);
                    this.CompositeDisposable.Add(m_members);
                }
                return m_members;
            }
        }
        #endregion

        private UPNPLib.UPnPDeviceFinder mUpnpDeviceFinder = new UPNPLib.UPnPDeviceFinder();

        public LocateWindowViewModel()
        {
            try
            {
                Log.GetInstance().Out("LocateWindowViewModel Construction", Log.Level.Debug);

                // Ticks are raised on the dispatcher of the thread that creates this view model,
                // so each merge runs there as well.
                this.dispatcherTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal);
                this.dispatcherTimer.Interval = new System.TimeSpan(0, 0, 1);
                this.dispatcherTimer.Tick += new System.EventHandler(dispatcherTimer_Tick);
                this.dispatcherTimer.Start();
                // _IsRing starts false, so this assignment is a real change and notifies, but it
                // does not call InitialLocate.
                this.IsRing = true;//最初はまだデバイス一覧はとれていないのでリング開始
            }
            catch (Exception ex) { Log.GetInstance().Out(ex.Message, Log.Level.Error); }
        }

        #region デフォルト選択ロジック
        public void InitialLocate()
        {
            try
            {
                Log.GetInstance().Out("InitialLocate()", Log.Level.Debug);
                //デバイス一覧がとりきれていない
                if (_IsRing)
                {
                    Log.GetInstance().Out("デバイス一覧を取りきれていなので画面OPEN時デフォルトチェックBOXしない", Log.Level.Debug);
                    return;
                }
                //固定IPの時は
                if (Gloval.GetInstance().IsFixIP())
                {
                    Log.GetInstance().Out("固定IPモードなのでデフォルトチェックBOXしない", Log.Level.Debug);
                    return;
                }
                if (string.IsNullOrEmpty(Gloval.VmInstance.TargetZipFile))
                {
                    Log.GetInstance().Out("ZIPファイルが未決定で InitialLocate()", Log.Level.Debug);
                    return;
                }
                //一致するのが1個の時だけデフォルト選択有効
                int defCount = 0;
                foreach (var member in this.Members)
                {
                    if (0 < member.DefaultChkNum(member.ModelName, member.BandCode))
                    {
                        defCount = defCount + 1;
                    }
                }
                // For example, three rows with defaults 0, 2 and 0 give defCount 1, so the second
                // row is set to 2 and the others to 0. With two matching rows, nothing is changed.
                if (1 == defCount)
                {
                    foreach (var member in this.Members)
                    {
                        // Zeroing first forces a real change, so a row whose stored value already
                        // equals its default still runs the ChkNum setter and republishes to
                        // Gloval.
                        if (0 != member.ChkNum) { member.ChkNum = 0; }
                        member.ChkNum = member.DefaultChkNum(member.ModelName, member.BandCode);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = $"InitialLocate():Err[{ex.Message}]";
                Log.GetInstance().Out(msg, Log.Level.Error);
            }
        }
        #endregion

        #region タイマアクション
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.AutoListUpdate();
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out($"dispatcherTimer_Tick Exception[{ex.Message}]", Log.Level.Debug);
            }
        }
        public void AutoListUpdate()
        {
            try
            {
                //ゼロ未満はコントロール無効
                DateTime dtime = new DateTime(2018, 1, 1, 1, 00, 00);
                // Build times earlier than this fixed threshold mean the background thread has not
                // produced a list yet, so nothing is merged.
                if (BackGroundThread.LastBackThreadMakeTime < dtime)
                {
                    return;
                }

                //マージ済みチェックし、比較してマージが基本
                if (BackGroundThread.LastMergeTime != BackGroundThread.LastBackThreadMakeTime)
                {
                    Log.GetInstance().Out($"Maerge Run: Main list time[{BackGroundThread.LastMergeTime}] Back ground list make time[{BackGroundThread.LastBackThreadMakeTime}]", Log.Level.Debug);
                    this.MergeBackGround();
                    // Recording the merged build time makes later ticks skip the merge until the
                    // background thread publishes a new list.
                    BackGroundThread.LastMergeTime = BackGroundThread.LastBackThreadMakeTime;//マージの時刻を更新
                }

            }
            catch (Exception ex)
            {
                Log.GetInstance().Out($"AutoListUpdate Exception[{ex.Message}]", Log.Level.Error);
            }
        }
        public void MergeBackGround()
        {
            try
            {
                if (null == this.ModelList)
                {
                    Log.GetInstance().Out($"MergeBackGround Exception[{ModelList}]", Log.Level.Error);
                    return;
                }

                //データロック
                lock (Gloval.GetInstance().dataLock)
                {
                    //mListRowMain リストに無いものを結果に入れる
                    //バックグラウンドリストに無い機種を削除する準備
                    ModelList.DellMarkStart();
                    foreach (var member in BackGroundThread.mBackGraundList)
                    {
                        // Each background entry is applied with check number 0, between the
                        // mark-start and mark-end calls that the removal of stale rows depends on.
                        ModelList.ChgList(member.ModelNameRow, member.IpAdrRow, 0, member.BandCodeRow);
                    }
                    //バックグラウンドで更新されていない機種を削除
                    ModelList.DellMarkEnd();
                }

            }
            catch (Exception ex)
            {
                Log.GetInstance().Out($"MergeBackGround Exception[{ex.Message}]", Log.Level.Error);
            }
            // This assignment sits outside the try, so the first merge attempt ends the waiting
            // state even if the merge threw, and that in turn triggers InitialLocate.
            IsRing = false;
        }

        #endregion

    }
}
