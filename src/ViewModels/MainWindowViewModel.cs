/*
 * Runs a page-by-page firmware update wizard: Next and Prev move PageIndex through a static list
 * of page URIs, and the PageIndex setter runs per-page setup for each index it is given. Choosing
 * a zip archive checks its name and contents, and also a .sha256 digest when the archive came from
 * the command line. Failures are recorded in Errors so that CanNext can block the wizard. Entering
 * the progress page calls TranceOpen, which extracts the archive into a ProcList and runs its
 * timer loop on a worker thread that reports through Progress<int> to ShowProgress on the UI
 * thread. When ProcList reports a final state, TranceClose stops the loop and Next moves to the
 * end page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

using Microsoft.WindowsAPICodePack.Dialogs;

using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;

using VeldaLix.Models;
using System.IO;
using System.Collections;
using System.Windows;
using VeldaLix.Properties;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Windows.Threading;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Threading;
using PicHex;

namespace VeldaLix.ViewModels
{
    public class MainWindowViewModel : ViewModel,INotifyDataErrorInfo
    {
        /// <summary>
        /// Holds the transfer in progress. TranceOpen creates it and TranceClose sets it to null,
        /// which is also what ends the worker loop in DoProg.
        /// </summary>
        ProcList procList;
        /// <summary>
        /// Created in TranceOpen on the UI thread. Progress&lt;T&gt; captures the current
        /// synchronization context, so values reported by the worker are handled by ShowProgress on
        /// that thread.
        /// </summary>
        public Progress<int> m_prog;
        /// <summary>
        /// Validation messages keyed by property name. Only "TargetZipFile" is written here, and a
        /// null value means no error.
        /// </summary>
        Dictionary<string, string[]> Errors;
        NavigationService Navi;
        /// <summary>
        /// Rebuilds aProcList from the archive's files and returns the last 11 characters of the
        /// zip name as the firmware version. For example, "LORVEVEX-R5220_001.002.003.zip" gives
        /// "001.002.003". It returns an empty string if any step throws, and the caller stores that
        /// as ZipVerion.
        /// </summary>
        public string UnfreezeZip(string aZip,ProcList aProcList)
        {
            string ret = string.Empty;
            try {
                Log.GetInstance().Out(string.Format("UnfreezeZip({0})",aZip), Log.Level.Info);
                ret = CMD.Right(Path.GetFileNameWithoutExtension(aZip),11);

                // Clears the previous list and the shared update flags, so a second run starts
                // from nothing.
                aProcList.ClearList();
                Gloval.GetInstance().UpdateBit = 0;
                Gloval.VmInstance.IsJbandShowDlg = false;

                using (ZipArchive archive = ZipFile.OpenRead(aZip))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Directory entries have an empty Name and are skipped.
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            continue;
                        }
                        string tmp_file_path = Path.Combine(Path.GetTempPath(), entry.Name);
                        // Extracts into the temp folder, overwriting any file of the same name,
                        // and records the path in DelFileList.
                        ZipFileExtensions.ExtractToFile(entry, tmp_file_path, true);
                        Gloval.GetInstance().DelFileList.Add(tmp_file_path);
                        aProcList.AddBinFile(tmp_file_path, entry.Length);
                        Log.GetInstance().Out(string.Format("UnZip[{0}] [{1}]Byte", tmp_file_path, entry.Length), Log.Level.Info);

                        // All entries are extracted only when every name contains one of these
                        // three model codes. Otherwise the loop stops after the first name that
                        // contains none of them. For example, an archive with entries A.bin and
                        // B.bin, neither matching, yields just A.bin in the list.
                        if (entry.Name.IndexOf("DR3120") < 0
                            && entry.Name.IndexOf("T3205") < 0
                            && entry.Name.IndexOf("R3250") < 0
                            ) break;
                    }
                }
                aProcList.AddBinFile(null, 0);
            }
            catch (Exception ex) {
                Log.GetInstance().Out(string.Format("UnfreezeZip() Exception[{0}]",ex.Message), Log.Level.Error);
                return string.Empty;
            }

            return ret;
        }


        #region Error
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Raised after ZipFileNameCheck or the ZipInModel setter changes validation state, so WPF
        /// bindings query GetErrors again.
        /// </summary>
        protected virtual void RaiseErrorsChanged([CallerMemberName] string propertyName = "")
        {
            var handler = ErrorsChanged;
            if (handler != null)
            {
                handler(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns null for blank or unknown names. It also returns null for "TargetZipFile" after
        /// a passing check, because that entry is reset to null rather than removed.
        /// </summary>
        public IEnumerable GetErrors(string propertyName) 
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return null;
            }

            if (!Errors.ContainsKey(propertyName))
            {
                return null;
            }

            return Errors[propertyName];
        }
        public bool HasErrors {
            get
            {
                // Counts only non-null entries, since ZipFileNameCheck clears an error by storing
                // null instead of removing the key.
                return Errors.Values.Any(x => x != null);
            }
        }
        #endregion

        /// <summary>
        /// Handles ProcList property changes, which may arrive from the worker thread. Only
        /// "FinalStat" matters, and the state is read and acted on from the UI dispatcher.
        /// </summary>
        void FinalStat_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            try
            {
                if (e.PropertyName == "FinalStat")
                {
                    // BeginInvoke only queues the lambda, so the catch below covers the scheduling
                    // and not exceptions thrown later inside the lambda.
                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // procList may already be null if TranceClose ran before this queued call
                        // executes.
                        if (procList != null)
                        {
                            eStat now_proc = procList.GetProcState();
                            Log.GetInstance().Out(string.Format("FinalStat PropertyChanged [{0}]", now_proc), Log.Level.Debug);

                            // Any state other than the two done states leaves the transfer
                            // running.
                            if (now_proc == eStat.NG_DONE)
                            {
                                TranceClose(false);
                            }
                            else if (now_proc == eStat.OK_DONE)
                            {
                                TranceClose(true);
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(string.Format("DoProg() Exception[{0}]", ex.Message), Log.Level.Error);
            }
        }

        /// <summary>
        /// Resets both bars to 0 of 100 and shows the waiting state. The PageIndex setter calls it
        /// when the index becomes 3.
        /// </summary>
        public void InitiaProg()
        {
            try
            {
                Log.GetInstance().Out("InitiaProg()", Log.Level.Debug);
                this.ProgressBar_Max1 = 100;
                this.ProgressBar_Max2 = 100;
                this.ProgressBar_Val1 = 0;
                this.ProgressBar_Val2 = 0;
                this.IsMarguee = Visibility.Hidden;
                DefaultProgress();
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(ex.Message, Log.Level.Error);
            }
        }
        /// <summary>
        /// Being async void, this returns to its caller (Next) at the first await, so Next goes on
        /// to navigate while the worker runs. DoProg catches its own exceptions.
        /// </summary>
        public async void TranceOpen()
        {
            try
            {
                Log.GetInstance().Out(string.Format("TranceOpen() Model[{0}] ZIP[{1}]",Gloval.GetInstance().ModelName,TargetZipFile), Log.Level.Info);
                procList = new ProcList();
                // Subscribed before UnfreezeZip fills the list, so a final state raised at any
                // point is seen.
                procList.PropertyChanged += FinalStat_PropertyChanged;
                Gloval.GetInstance().ZipVerion = UnfreezeZip(TargetZipFile, procList);
                // An empty version means the archive could not be unpacked whole, so the
                // transfer ends as failed instead of running on a partial list.
                if (string.IsNullOrEmpty(Gloval.GetInstance().ZipVerion))
                {
                    TranceClose(false);
                    return;
                }

                m_prog = new Progress<int>(ShowProgress);

                // Execution resumes here only after DoProg's loop ends, that is, after TranceClose
                // has set procList to null.
                await Task.Run(() => DoProg(m_prog));
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(string.Format("TranceOpen() Exception[{0}]", ex.Message), Log.Level.Error);
            }
        }
        /// <summary>
        /// Ends a transfer: disconnects and drops procList, which ends DoProg's loop, sets the
        /// end-page message and advances with Next. When called from TranceOpen after a failed
        /// extraction, it runs inside an outer Next. That outer Next then sees PageIndex 4 and
        /// navigates to the end page again.
        /// </summary>
        public void TranceClose(bool aResult)
        {
            try
            {
                Log.GetInstance().Out(string.Format("TranceClose() Model[{0}] ZIP[{1}]", Gloval.GetInstance().ModelName, TargetZipFile), Log.Level.Info);
                if (m_prog != null)
                {
                    m_prog = null;
                }
                if(procList!=null)
                {
                    procList.tcpControl.DisConnect();
                    procList = null;
                }

                if(aResult)
                {
                    LastMsg = "Update was successfully completed";
                }
                else 
                {
                    LastMsg = "Firmware update failed";
                    // A non-empty ErrReasonMsg set elsewhere replaces the generic failure text.
                    if(!string.IsNullOrEmpty(Gloval.GetInstance().ErrReasonMsg))
                    {
                        LastMsg = Gloval.GetInstance().ErrReasonMsg;
                    }
                    Log.GetInstance().ErrSnap();
                }
                Log.GetInstance().Out(string.Format("Show[{0}]", LastMsg), Log.Level.Info);
                Next();
                // Zeroing both maxima and values makes ProgressBar_Val2 equal ProgressBar_Max2.
                // CloseCanceledCallback requires that before it will close the window.
                ProgressBar_Max1 = 0;
                ProgressBar_Max2 = 0;
                ProgressBar_Val1 = 0;
                ProgressBar_Val2 = 0;
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(string.Format("TranceClose() Exception[{0}]", ex.Message), Log.Level.Error);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and calls ProcListTimer repeatedly until procList becomes
        /// null. The loop has no delay of its own, so its pace is set by ProcListTimer. The return
        /// value is always 0.
        /// </summary>
        private int DoProg(IProgress<int> a_progress)
        {
            try
            {
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                Log.GetInstance().Out(string.Format("DoProg() Start"), Log.Level.Debug);
                int count = 0;
                while (procList != null)
                {
                    procList.ProcListTimer(a_progress);
                    count++;
                }
                Log.GetInstance().Out(string.Format("DoProg()全シーケンス完了 [{0}] [{1}]ms", count, sw.ElapsedMilliseconds), Log.Level.Debug);
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(string.Format("DoProg() Exception[{0}]", ex.Message), Log.Level.Error);
            }
            return 0;
        }
        /// <summary>
        /// Maps a reported value onto two bars. Bar 1 shows the current step (a_val out of
        /// GetNowBunbo), and bar 2 shows the whole transfer (GetAllBunshi out of GetAllBunbo). It
        /// switches to a marquee with "Waiting Device..." when the step is empty, complete or below
        /// 1%.
        /// </summary>
        void ShowProgress(int a_val)
        {
            if (procList != null)
            {
                // A negative run index shows bar 1 as full.
                if (procList.GetRunIdx() < 0)
                {
                    ProgressBar_Max1 = 100;
                    ProgressBar_Val1 = 100;
                }
                else
                {
                    ProgressBar_Max1 = procList.GetNowBunbo();
                    ProgressBar_Val1 = a_val;
                    ProcInfo = procList.GetInfoStr();
                }
                // A complete step, or an empty one such as Max1 0 with Val1 0, shows the marquee.
                // Bar 2 keeps its previous values in that case.
                if (ProgressBar_Max1 <= ProgressBar_Val1)
                {
                    ProgressBar_Max1 = 100;
                    ProgressBar_Val1 = 100;
                    IsMarguee = Visibility.Visible;
                }
                else
                {
                    ProgressBar_Val2 = procList.GetAllBunshi();
                    ProgressBar_Max2 = procList.GetAllBunbo();
                    IsMarguee = Visibility.Hidden;
                }
                // Clamps bar 2 to full if the total count overshoots its maximum.
                if (ProgressBar_Max2 < ProgressBar_Val2)
                {
                    ProgressBar_Max2 = 100;
                    ProgressBar_Val2 = 100;
                }


                //0%未満　割合計算
                if (IsMarguee == Visibility.Hidden)
                {
                    // Integer division, so anything under 1% rounds to 0 and also shows the
                    // marquee. For example, Val1 3 of Max1 400 gives 300/400 = 0.
                    var per = (ProgressBar_Val1 * 100) / ProgressBar_Max1;
                    if (per == 0)
                    {
                        IsMarguee = Visibility.Visible;
                    }
                }
                if (IsMarguee == Visibility.Visible)
                {
                    ProcInfo = "Waiting Device...";
                }

                // Guards the divisions below. A zero maximum leaves both texts as "not ready".
                if ((ProgressBar_Max1 != 0) && (ProgressBar_Max2 != 0))
                {
                    // For example, Val1 250 of Max1 1000 gives 25000/1000 = 25, shown as "25%".
                    var percent1 = (ProgressBar_Val1 * 100) / ProgressBar_Max1;
                    var percent2 = (ProgressBar_Val2 * 100) / ProgressBar_Max2;
                    if (IsMarguee == Visibility.Visible)
                    {
                        ProgressBar_Str1 = " ";
                    }
                    else {
                        ProgressBar_Str1 = string.Format("{0}%", percent1);
                    }
                    ProgressBar_Str2 = string.Format("{0}%", percent2);
                    // Logs the raw totals when bar 2 reads 100% while bar 1 is below 1%.
                    if ((percent1 == 0) && (percent2 == 100))
                    {
                        Log.GetInstance().Out(string.Format("ShowProgress() [{0}]/ [{1}]", procList.GetAllBunshi(), procList.GetAllBunbo()), Log.Level.Debug);
                    }
                }
                else
                {
                    ProgressBar_Str1 = "not ready";
                    ProgressBar_Str2 = "not ready";
                }
            }
        }
        /// <summary>
        /// The waiting state shown before any progress value is reported.
        /// </summary>
        void DefaultProgress()
        {
            IsMarguee = Visibility.Visible;
            ProcInfo = "Waiting Device...";
        }

        #region バインド変数

        /// <summary>
        /// Index into _uriList: 0 welcome (or the make-zip page), 1 file select, 2 locate, 3
        /// progress, 4 end.
        /// </summary>
        int _PageIndex;
        public int PageIndex
        {
            get { return this._PageIndex; }
            // The side effects run for every value assigned, so Next stepping through several
            // indices runs each one. For example, in fixed-IP mode Next from page 1 sets 2, which
            // calls InitialLocate, and then 3, which calls InitiaProg.
            set
            {
                if (this._PageIndex == value)
                    return;

                this._PageIndex = value;
                this.RaisePropertyChanged();
                    
                // 表示切替ボタンの画面遷移可能状態を更新
                PrevCommand.RaiseCanExecuteChanged();
                NextCommand.RaiseCanExecuteChanged();
                if(_PageIndex==1)
                {
                    // With the "WriteFactBand" tech option, reaching page 1 aborts the background
                    // thread.
                    if(0 <= Settings.Default.TechOption.IndexOf("WriteFactBand"))
                    {
                        if(mBgThread!=null)
                        {
                            mBgThread.Abort();
                        }
                    }
                }
                if (_PageIndex == 2)
                {
                    Gloval.GetInstance().LocateWindowViewModel.InitialLocate();
                }
                if (_PageIndex == 3)
                {
                    InitiaProg();
                }
                // Returning to page 0 or 1 drops the version from the window title.
                if (_PageIndex < 2)
                {
                    SetTitle(string.Empty);
                }

            }
        }

        bool _IsConnectDefIP;
        /// <summary>
        /// Updated each second by dispatcherTimer_Tick from BackGroundThread.IsConDefIP while on
        /// page 0 in fixed-IP mode. On that page, CanNext needs it true.
        /// </summary>
        public bool IsConnectDefIP
        {
            get { return this._IsConnectDefIP; }
            set
            {
                if (this._IsConnectDefIP == value)
                    return;

                this._IsConnectDefIP = value;
                this.RaisePropertyChanged();
                // Refreshes Next's availability and the guide text together with the connection
                // state.
                NextCommand.RaiseCanExecuteChanged();
                SetGuideMessage();
            }
        }
        string _DefIPConMsg;
        public string DefIPConMsg
        {
            get { return this._DefIPConMsg; }
            set
            {
                if (this._DefIPConMsg == value)
                    return;

                this._DefIPConMsg = value;
                this.RaisePropertyChanged();
            }
        }

        bool _CanClose;
        public bool CanClose
        {
            get { return this._CanClose; }
            set
            {
                if (this._CanClose == value)
                    return;

                this._CanClose = value;
                this.RaisePropertyChanged();
            }
        }

        bool _IsJbandShowDlg;
        public bool IsJbandShowDlg
        {
            get { return this._IsJbandShowDlg; }
            set
            {
                if (this._IsJbandShowDlg == value)
                    return;

                this._IsJbandShowDlg = value;
                this.RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Checks a candidate archive and stores one message under "TargetZipFile", returning false
        /// at the first failed rule. The rules, in order: non-empty and existing; a .zip extension
        /// in any case; a version tail with dots at index 3 and 7 that parses as a number; exactly
        /// one underscore; a known model prefix; readable entries; and, for a command-line archive,
        /// a matching .sha256 file.
        /// </summary>
        public bool ZipFileNameCheck(string aZipFile)
        {
            // Cleared first so a passing check leaves no error behind.
            Errors["TargetZipFile"] = null;
            if (string.IsNullOrEmpty(aZipFile))
            {
                Errors["TargetZipFile"] = new string[] { "Null is not allowed" };
                return false;
            }
            else if(!File.Exists(aZipFile))
            {
                Errors["TargetZipFile"] = new string[] { "file not found" };
                return false;
            }

            //拡張子確認
            string extension = Path.GetExtension(aZipFile); // 拡張子を返す 

            if(extension.ToUpper() != ".ZIP")
            {
                Errors["TargetZipFile"] = new string[] { "extention error" };
                return false;
            }

            string filename = Path.GetFileName(aZipFile);
            //Model Ver形式チェック
            char[] separator = { '_' };
            string[] words;
            // The tail is the last 11 characters, as taken by CMD.Right. For example,
            // "001.002.003" has '.' at index 3 and 7, and "001002003" parses to 1002003. A tail
            // such as "01.002.0003" fails at index 3. The length test keeps the index-7 read in
            // range.
            string version = CMD.Right( Path.GetFileNameWithoutExtension(filename), 11);
            if (version.Length < 8 || version[3]!='.')
            {
                Log.GetInstance().Out(string.Format("FileNameCheck [{0}]verに「.」なし", filename), Log.Level.Debug);
                Errors["TargetZipFile"] = new string[] { "version format error" };
                return false;
            }
            if (version[7] != '.')
            {
                Log.GetInstance().Out(string.Format("FileNameCheck [{0}]verに「.」なし", filename), Log.Level.Debug);
                Errors["TargetZipFile"] = new string[] { "version format error" };
                return false;
            }

            string version_dot_rem = version.Replace(".", "");
            int v_cv;
            if (!int.TryParse(version_dot_rem, out v_cv))
            {
                Log.GetInstance().Out(string.Format("FileNameCheck [{0}]verが数字に変換できない", filename), Log.Level.Debug);
                Errors["TargetZipFile"] = new string[] { "version number error" };
                return false;
            }

            // Splitting on '_' must give exactly two parts, so the file name needs exactly one
            // underscore, as in "MODEL_001.002.003.zip".
            words = Path.GetFileName(filename).Split(separator);
            if (words.Length != 2)
            {
                Log.GetInstance().Out(string.Format("FileNameCheck：Zipデリミタ分割結果2以外 [{0}]", filename), Log.Level.Debug);
                Errors["TargetZipFile"] = new string[] { "delimiter error" };
                return false;
            }
            // words[0] must contain one of the listed prefixes. IndexOf is a case-sensitive
            // substring match, so extra text around the prefix is allowed.
            if (words[0].IndexOf("LORVEVEX-R5220") < 0
               && words[0].IndexOf("LORVEVEX-T5201-DE1-EG1-EF2") < 0 
               && words[0].IndexOf("LORVEVEX-T5201-DE1J-EG1J") < 0
               && words[0].IndexOf("LORVEVEX-T5201-GH1") < 0
               && words[0].IndexOf("LORVEVEX-T5202-DE1-EG1-EF2") < 0
               && words[0].IndexOf("LORVEVEX-T5202-DE1J-EG1J") < 0
               && words[0].IndexOf("LORVEVEX-T5202-GH1") < 0
               && words[0].IndexOf("LORVEVEX-DR3120") < 0
               && words[0].IndexOf("LORVEVEX-DT3101-DT3102-HH1") < 0
               && words[0].IndexOf("LORVEVEX-DT3101-DT3102-DE2-DE2E-EE1-EE1E-FF1-FF1E") < 0
               && words[0].IndexOf("LORVEVEX-CHG3N") < 0
               && words[0].IndexOf("LORVEVEX-CHG4N") < 0
               && words[0].IndexOf("LORVEVEX-R3210N") < 0
               && words[0].IndexOf("LORVEVEX-T3201") < 0
               && words[0].IndexOf("LORVEVEX-T3202") < 0
               && words[0].IndexOf("LORVEVEX-T3205") < 0
               && words[0].IndexOf("LORVEVEX-R3250") < 0
               )
            {
                Log.GetInstance().Out(string.Format("FileNameCheck：model name error [{0}]", words[0]), Log.Level.Debug);
                Errors["TargetZipFile"] = new string[] { "model name error" };
                return false;
            }
            // In fixed-IP mode these three prefixes only produce a debug log line. The check does
            // not fail.
            if(Gloval.GetInstance().IsFixIP())
            {
                if((0 <= words[0].IndexOf("LORVEVEX-T5201")) || (0 <= words[0].IndexOf("LORVEVEX-T5202")) || (0 <= words[0].IndexOf("LORVEVEX-DT3101-DT3102")))
                {
                    Log.GetInstance().Out(string.Format("FileNameCheck：Out of RX type in FixIP  [{0}]", words[0]), Log.Level.Debug);
                }
            }


            try
            {
                //zip内容判定
                ZipInModel = string.Empty;

                //ファイル群読込
                using (ZipArchive archive = ZipFile.OpenRead(aZipFile))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Skips entries with an empty name and a bare root entry.
                        if (string.IsNullOrEmpty(entry.FullName) || entry.FullName == "/") continue;
                        string tmp_file_path = Path.Combine(Path.GetTempPath(), entry.FullName);
                        
                        //extract ごみファイル判定
                        if (!Gloval.GetInstance().FileNameCheck(entry.FullName, false,false))
                        {
                            Errors["TargetZipFile"] = new string[] { "zip include file error" };
                            Log.GetInstance().Out(string.Format("ZipFileNameCheck() ZIP内NG[{0}]", entry.FullName), Log.Level.Error);
                            continue;
                        }

                        // Builds a comma-terminated list, e.g. "a.bin,b.bin,".
                        ZipInModel += entry.FullName +",";
                    }
                }

                Log.GetInstance().Out(string.Format("ZipInModel[{0}]", ZipInModel), Log.Level.Debug);

                // The digest is required only for an archive passed on the command line.
                // IsExistArgZip is still false when Initialize first assigns TargetZipFile, so
                // this check takes effect when Next checks the file again on page 1.
                if (Gloval.GetInstance().IsExistArgZip)
                {
                    //.Sha256ファイルチェック
                    string sha_path = Path.ChangeExtension(_TargetZipFile, ".sha256");
                    if (!File.Exists(sha_path))
                    {
                        Errors["TargetZipFile"] = new string[] { "sha256 file not found" };
                        return false;
                    }

                    //.zipのSHA256生成＆作成一致
                    using (FileStream fs = new FileStream(_TargetZipFile, FileMode.Open, FileAccess.Read))
                    using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
                    {
                        byte[] sha_zip = sha.ComputeHash(fs);
                        // Gives 64 lower-case hex characters with no dashes. Only CR and LF are
                        // stripped from the .sha256 file, so spaces, upper-case hex or an appended
                        // file name make the comparison fail.
                        string conv_str_zip = BitConverter.ToString(sha_zip).Replace("-", "").ToLower();
                        string conv_str_sha;
                        using (StreamReader reader = new StreamReader(sha_path))
                        {
                            conv_str_sha = reader.ReadToEnd();
                            conv_str_sha = conv_str_sha.Replace("\r","").Replace("\n","");
                            if(conv_str_zip!= conv_str_sha)
                            {
                                Errors["TargetZipFile"] = new string[] { "sha256 does not match" };
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading, listing or hashing becomes "zip file read error".
                Log.GetInstance().Out(string.Format("ZipFileNameCheck() Exception[{0}]", ex.Message), Log.Level.Error);
                Errors["TargetZipFile"] = new string[] { "zip file read error" };
                return false;
            }
            return true;
        }

        string _TargetZipFile;
        public string TargetZipFile
        {
            get { return this._TargetZipFile; }
            // There is no equality check, so assigning the same path checks it again. The field is
            // stored before the check because the digest step reads it. Clearing isDevChk means
            // the locate page must be confirmed again for the new file.
            set
            {
                _TargetZipFile = value;
                ZipFileNameCheck(value);
                RaiseErrorsChanged("TargetZipFile");
                this.RaisePropertyChanged();
                NextCommand.RaiseCanExecuteChanged();

                ZipName2ModelName(_TargetZipFile);
                isDevChk = false;

            }
        }

        string _ZipInModel;
        public string ZipInModel
        {
            get { return this._ZipInModel; }
            set
            {
                if (_ZipInModel== value)
                    return;

                this._ZipInModel = value;
                // Raises only ErrorsChanged, not PropertyChanged.
                RaiseErrorsChanged("ZipInModel");
            }
        }

        string _RxTxString;
        public string RxTxString
        {
            get { return this._RxTxString; }
            set
            {
                if (this._RxTxString == value)
                    return;

                this._RxTxString = value;
                this.RaisePropertyChanged();
            }
        }

        private long _ProgressBar_Val1 = 0;
        public long ProgressBar_Val1
        {
            get { return this._ProgressBar_Val1; }
            set
            {
                if (this._ProgressBar_Val1 == value)
                    return;

                this._ProgressBar_Val1 = value;
                this.RaisePropertyChanged();
            }
        }

        private long _ProgressBar_Val2 = 0;
        public long ProgressBar_Val2
        {
            get { return this._ProgressBar_Val2; }
            set
            {
                if (this._ProgressBar_Val2 == value)
                    return;

                this._ProgressBar_Val2 = value;
                // Changes to bar 2's value also refresh Prev, Next and Cansel, so command
                // availability follows progress updates.
                this.RaisePropertyChanged();

                PrevCommand.RaiseCanExecuteChanged();
                NextCommand.RaiseCanExecuteChanged();
                CanselCommand.RaiseCanExecuteChanged();
            }
        }

        private long _ProgressBar_Max1 = 0;
        public long ProgressBar_Max1
        {
            get { return this._ProgressBar_Max1; }
            set
            {
                if (this._ProgressBar_Max1 == value)
                    return;

                this._ProgressBar_Max1 = value;
                this.RaisePropertyChanged();
            }
        }

        private long _ProgressBar_Max2 = 0;
        public long ProgressBar_Max2
        {
            get { return this._ProgressBar_Max2; }
            set
            {
                if (this._ProgressBar_Max2 == value)
                    return;

                this._ProgressBar_Max2 = value;
                this.RaisePropertyChanged();
            }
        }

        private string _ProgressBar_Str1;
        public string ProgressBar_Str1
        {
            get { return this._ProgressBar_Str1; }
            set
            {
                _ProgressBar_Str1 = value;
                this.RaisePropertyChanged();
            }
        }

        private string _ProgressBar_Str2;
        public string ProgressBar_Str2
        {
            get { return this._ProgressBar_Str2; }
            set
            {
                _ProgressBar_Str2 = value;
                this.RaisePropertyChanged();
            }
        }

        private Visibility _IsMarguee;
        public Visibility IsMarguee
        {
            get { return this._IsMarguee; }
            set
            {
                if (this._IsMarguee == value)
                    return;

                this._IsMarguee = value;
                this.RaisePropertyChanged();
            }
        }

        private string _ProcInfo;
        public string ProcInfo
        {
            get { return this._ProcInfo; }
            set
            {
                if (this._ProcInfo == value)
                    return;

                this._ProcInfo = value;
                this.RaisePropertyChanged();
            }
        }

        private string _LastMsg;
        public string LastMsg
        {
            get { return this._LastMsg; }
            set
            {
                _LastMsg = value;
                this.RaisePropertyChanged();
            }
        }

        private bool _isDevChk;
        /// <summary>
        /// Must be true for Next to leave page 2, and is cleared whenever TargetZipFile is
        /// assigned.
        /// </summary>
        public bool isDevChk
        {
            get { return this._isDevChk; }
            set
            {
                _isDevChk = value;
                RaisePropertyChanged();
                NextCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        System.Windows.Threading.DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Errors is created here, before any binding reads HasErrors. _uriList is static, so
        /// replacing entry 0 for the "CreateZIP" option affects every instance.
        /// </summary>
        public MainWindowViewModel(System.Windows.Navigation.NavigationService _arg)
        {
            try
            {
                Log.GetInstance().Out("MainWindowViewModel() Construction", Log.Level.Debug);

                if (Errors == null)
                {
                    Errors = new Dictionary<string, string[]>();
                }

                if (0 <= Settings.Default.TechOption.IndexOf("CreateZIP"))
                {
                    _uriList[0] = new Uri("../Views/PageMakezip.xaml", UriKind.Relative);
                }
                else
                {
                    Log.GetInstance().Out(string.Format("NoCreateZIP Show Wellcome opt[{0}]", Settings.Default.TechOption), Log.Level.Debug);
                }

                this.Navi = _arg;
                
                dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
                // One-second interval, running on the UI dispatcher.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                dispatcherTimer.Tick += dispatcherTimer_Tick; //引数にイベントハンドラを指定
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(ex.Message, Log.Level.Error);
            }
        }
        /// <summary>
        /// Rescue mode takes precedence over fixed-IP mode, and the version is appended only when
        /// neither applies. For example, fwver "1.2" gives the base title followed by " / 1.2".
        /// </summary>
        public void SetTitle(string fwver)
        {
            string title = "LORVEVEX Update Wizard ";
            if (Gloval.GetInstance().IsRescueFlg)
            {
                title += " 192.168.0.20 RESCUE MODE ";
            }
            else if (Gloval.GetInstance().IsFixIP())
            {
                title += " Connect to a fixed IP address of 192.168.0.20";
            }
            else
            {
                if (!string.IsNullOrEmpty(fwver))
                {
                    title = title + " / " + fwver;
                }
            }

            Gloval.GetInstance().MainWindowInstance.Title = title;
            Log.GetInstance().Out(string.Format("Title[{0}]", Gloval.GetInstance().MainWindowInstance.Title), Log.Level.Info);
        }
        /// <summary>
        /// Polls the connection state only on page 0 in fixed-IP mode. Exceptions are logged at
        /// debug level.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try{
                if (PageIndex == 0)
                {
                    if (Gloval.GetInstance().IsFixIP())
                    {
                        IsConnectDefIP = BackGroundThread.IsConDefIP;
                    }
                }
            }catch(Exception ex)
            {
                Log.GetInstance().Out(string.Format("dispatcherTimer_Tick Exception[{0}]",ex.Message), Log.Level.Debug);
            }
        }

        /// <summary>
        /// The guide text is non-empty only in fixed-IP mode, where it follows _IsConnectDefIP.
        /// </summary>
        public void SetGuideMessage()
        {
            if (Gloval.GetInstance().IsFixIP())
            {
                if (!_IsConnectDefIP)
                {
                    DefIPConMsg = "Awaiting Bootloader Connection";
                }
                else
                {
                    DefIPConMsg = "Device Connection Established, click Next to continue.";
                }
            }
            else
            {
                DefIPConMsg = string.Empty;
            }
        }
        /// <summary>
        /// Must run once per process. mBgThread is static and a Thread can be started only once, so
        /// a second call throws at Start. That exception is caught and logged, and the command-line
        /// handling is then skipped.
        /// </summary>
        public void Initialize()
        {
            try
            {
                Log.GetInstance().Out("MainWindowViewModel:Initialize()", Log.Level.Debug);
                SetTitle(string.Empty);

                IsConnectDefIP = false;
                SetGuideMessage();
                CanClose = false;
                PageIndex = 0;
                Navi.Navigate(_uriList[PageIndex]);

                mBgThread.IsBackground = true;
                mBgThread.Priority = ThreadPriority.BelowNormal;
                mBgThread.Start();

                // Reset before the argument is handled, so the setter below checks the file
                // without the digest rule.
                Gloval.GetInstance().IsExistArgZip = false;

                if (App.CommandLineArgs != null)
                {
                    if (App.CommandLineArgs.Length != 0) //引数の数
                    {
                        // The setter checks the file at once. IsExistArgZip is set only
                        // afterwards, and only if the file exists.
                        TargetZipFile = App.CommandLineArgs[0];
                        if (File.Exists(TargetZipFile))
                        {
                            Gloval.GetInstance().IsExistArgZip = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(ex.Message, Log.Level.Error);
            }
        }

        /// <summary>
        /// Closing is ignored while bar 2 is below its maximum, which is the case during a
        /// transfer. Before the first transfer and after TranceClose, both values are 0. On the end
        /// page the window closes without asking.
        /// </summary>
        public void CloseCanceledCallback()
        {
            if (ProgressBar_Val2 != ProgressBar_Max2)
                return;
            if (PageIndex != 4)
            {
                ConfirmationMessage confirm = new ConfirmationMessage("Exit?", "LORVEVEX Update Wizard", System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxButton.OKCancel, "Confirm");
                Messenger.Raise(confirm);
                if (confirm.Response != true)
                {
                    Log.GetInstance().Out("[UserAct]AppExit Cancel", Log.Level.Info);
                    return;
                }
            }
            Log.GetInstance().Out("[UserAct]AppExit", Log.Level.Info);
            // CanClose is set before the close message is raised, and the close message is posted
            // to the UI dispatcher rather than raised inline.
            CanClose = true;
            DispatcherHelper.UIDispatcher.BeginInvoke((Action)(() =>
            {
                Messenger.Raise(new WindowActionMessage(WindowAction.Close, "WindowAction"));
            }));
        }
        /// <summary>
        /// The first matching code wins, in the order written, and any name containing "DT310" maps
        /// to a single model name. The last two models set isIEM and show "TX", and a name matching
        /// none becomes "unknown".
        /// </summary>
        private void ZipName2ModelName(string ZipName)
        {
            Gloval.GetInstance().isIEM = false;
            RxTxString = "RX";
            if (0 <= ZipName.IndexOf("R5220"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-R5220";
            }
            else if (0 <= ZipName.IndexOf("T5201"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-T5201";
            }
            else if (0 <= ZipName.IndexOf("T5202"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-T5202";
            }
            else if (0 <= ZipName.IndexOf("DR3120"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-DR3120";
            }
            else if (0 <= ZipName.IndexOf("DT310"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-DT3101";
            }
            else if (0 <= ZipName.IndexOf("CHG3N"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-CHG3N";
            }
            else if (0 <= ZipName.IndexOf("CHG4N"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-CHG4N";
            }
            else if (0 <= ZipName.IndexOf("R3210N"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-R3210N";
            }
            else if (0 <= ZipName.IndexOf("T3201"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-T3201";
            }
            else if (0 <= ZipName.IndexOf("T3202"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-T3202";
            }
            else if (0 <= ZipName.IndexOf("T3205"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-T3205";
                Gloval.GetInstance().isIEM = true;
                RxTxString = "TX";
            }
            else if (0 <= ZipName.IndexOf("R3250"))
            {
                Gloval.GetInstance().ModelName = "LORVEVEX-R3250";
                Gloval.GetInstance().isIEM = true;
                RxTxString = "TX";
            }
            else
            {
                Gloval.GetInstance().ModelName = "unknown";
            }

            // Derives ZipBand from the same name through GetBandFromFile.
            Gloval.GetInstance().ZipBand = Gloval.GetInstance().GetBandFromFile(ZipName);
        }

        #region RescueCommand
        private ViewModelCommand _RescueCommand;

        public ViewModelCommand RescueCommand
        {
            get
            {
                if (_RescueCommand == null)
                    _RescueCommand = new ViewModelCommand(Rescue, CanRescue);
                return _RescueCommand;
            }
        }

        public bool CanRescue()
        {
            return true;
        }

        /// <summary>
        /// Asks for confirmation only when turning rescue mode on; turning it off is immediate. The
        /// title, the guide text and Next are refreshed afterwards, and CanNext blocks leaving page
        /// 4 while rescue mode is on.
        /// </summary>
        public void Rescue()
        {
            if (!Gloval.GetInstance().IsRescueFlg)
            {
                if (MessageBox.Show(Gloval.GetInstance().MainWindowInstance, "Are you sure?", "LORVEVEX Update Wizard", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK )
                {
                    return;
                }
            }
            Gloval.GetInstance().IsRescueFlg = !Gloval.GetInstance().IsRescueFlg;
            Log.GetInstance().Out(string.Format("RescueMode CHange[{0}]", Gloval.GetInstance().IsRescueFlg), Log.Level.Info);
            SetTitle(string.Empty);
            SetGuideMessage();
            NextCommand.RaiseCanExecuteChanged();
        }
        #endregion
        #region CanselCommand
        private ViewModelCommand _CanselCommand;
        public ViewModelCommand CanselCommand
        {
            get
            {
                if (_CanselCommand == null)
                    _CanselCommand = new ViewModelCommand(Cansel, CanCansel);
                return _CanselCommand;
            }
        }
        /// <summary>
        /// Disabled during the transfer page. CloseCanceledCallback also ignores the request until
        /// bar 2 is complete.
        /// </summary>
        public bool CanCansel()
        {
            if (PageIndex == 3)
            {
                return false;
            }
            return true;
        }
        public void Cansel()
        {
            CloseCanceledCallback();
        }
        #endregion
        #region PrevCommand
        private ViewModelCommand _PrevCommand;
        public ViewModelCommand PrevCommand
        {
            get
            {
                if (_PrevCommand == null)
                    _PrevCommand = new ViewModelCommand(Prev, CanPrev);
                return _PrevCommand;
            }
        }

        /// <summary>
        /// Never allowed on pages 3 and 4. With "CreateZIP", page 0 is the make-zip page and Prev
        /// works from page 1 up. Otherwise it works from page 2 up, except page 2 for a
        /// command-line archive, because file selection was skipped.
        /// </summary>
        public bool CanPrev()
        {
            if (PageIndex == 3)
            {
                return false;
            }

            if (0 <= Settings.Default.TechOption.IndexOf("CreateZIP"))
            {
                if (PageIndex < 1)
                {
                    return false;
                }
            }
            else
            {
                if (PageIndex < 2)
                {
                    return false;
                }
                if (Gloval.GetInstance().IsExistArgZip)
                {
                    if (PageIndex == 2) return false;
                }
            }
            if (PageIndex == 4)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Decrements PageIndex, which runs the setter's side effects, and clamps at 0. The log
        /// text reuses the "Next" label.
        /// </summary>
        public void Prev()
        {
            Log.GetInstance().Out(string.Format("[UserAct]Next[{0}]→[{1}]", PageIndex, PageIndex - 1), Log.Level.Info);

            --PageIndex;
            if (PageIndex < 0)
            {
                PageIndex = 0;
            }
            else
                Navi.Navigate(_uriList[PageIndex]);
        }
        #endregion
        #region NextCommand
        private ViewModelCommand _NextCommand;
        public ViewModelCommand NextCommand
        {
            get
            {
                if (_NextCommand == null)
                    _NextCommand = new ViewModelCommand(Next, CanNext);
                return _NextCommand;
            }
        }

        /// <summary>
        /// Page 0 in fixed-IP mode needs a device connection. Page 1 needs a file and no errors,
        /// page 2 needs isDevChk, page 3 never allows Next, and page 4 blocks Next in rescue mode.
        /// </summary>
        public bool CanNext()
        {
            if (PageIndex == 0)
            {
                if (Gloval.GetInstance().IsFixIP())
                {
                    if (!IsConnectDefIP)
                    {
                        return false;
                    }
                }
            }

            if (PageIndex == 3)
            {
                return false;
            }
            else if (PageIndex == 1)
            {
                if (string.IsNullOrEmpty(TargetZipFile))
                {
                    return false;
                }

                if (HasErrors)
                {
                    return false;
                }
            }
            else if (PageIndex == 2)
            {
                if (!isDevChk)
                {
                    return false;
                }
            }
            else if (PageIndex == 4)
            {
                if (Gloval.GetInstance().IsRescueFlg)
                {
                    return false;
                }
            }

            return true;
        }
        public void Next()
        {
            Log.GetInstance().Out(string.Format("[UserAct]Next[{0}]→[{1}]", PageIndex, PageIndex + 1), Log.Level.Info);

            ++PageIndex;
            // Wraps past the end page: 4 becomes 5, which is out of range, then 1, or 0 in
            // fixed-IP mode, so another archive can be used.
            if (_uriList.Count <= PageIndex)
            {
                PageIndex = 1;
                if(Gloval.GetInstance().IsFixIP())
                {
                    PageIndex = 0;
                }
            }
            if (PageIndex == 1)
            {
                //ファイル存在チェック
                if (Gloval.GetInstance().IsExistArgZip)
                {
                    Gloval.GetInstance().LocateWindowViewModel.InitialLocate();
                    if(!ZipFileNameCheck(TargetZipFile))
                    {
                        // Reads the message stored by the failed check above.
                        string msg = string.Format("Next() Err[{0}]", Errors["TargetZipFile"][0]);
                        Gloval.GetInstance().MsgModalErr(msg);

                        // Returns without navigating, leaving PageIndex at 1.
                        return;
                    }
                    else
                    {
                        PageIndex = 2;
                    }
                }
            }
            if(PageIndex==2)
            {
                // Fixed-IP mode skips the locate page, sets IpAddress and updates the title. The
                // step below then starts the transfer.
                if (Gloval.GetInstance().IsFixIP())
                {
                    PageIndex++;
                    Gloval.GetInstance().IpAddress = "192.168.0.20";
                    SetTitle(string.Empty);
                }
            }
            if (PageIndex == 3)
            {
                // Starts the transfer. Navigation continues as soon as TranceOpen reaches its
                // await.
                TranceOpen();
            }
            if (PageIndex == 4)
            {
                // Clears the connection flag on the end page, so a later pass through page 0 waits
                // for the device again.
                IsConnectDefIP = false;
            }

            Navi.Navigate(_uriList[PageIndex]);
        }
        /// <summary>
        /// Page URIs indexed by PageIndex. The constructor may replace entry 0.
        /// </summary>
        static List<Uri> _uriList = new List<Uri>() {
            new Uri("../Views/PageWellcome.xaml", UriKind.Relative),
            new Uri("../Views/PageFileSelect.xaml", UriKind.Relative),
            new Uri("../Views/PageLocate.xaml", UriKind.Relative),
            new Uri("../Views/PageProgress.xaml", UriKind.Relative),
            new Uri("../Views/PageEnd.xaml", UriKind.Relative),
        };

        /// <summary>
        /// Runs BackGroundThread.ThreadFunction. Initialize starts it as a below-normal background
        /// thread, and the PageIndex setter aborts it under the "WriteFactBand" option.
        /// </summary>
        static Thread mBgThread = new Thread(new ThreadStart(BackGroundThread.ThreadFunction));


        #endregion
        #region FileSelectCommand
        private ViewModelCommand _FileSelectCommand;
        public ViewModelCommand FileSelectCommand
        {
            get
            {
                if (_FileSelectCommand == null)
                    _FileSelectCommand = new ViewModelCommand(FileSelect, CanFileSelect);
                return _FileSelectCommand;
            }
        }

        public bool CanFileSelect()
        {
            return true;
        }

        /// <summary>
        /// The dialog opens in the folder of the current archive. A new path is stored only on OK,
        /// which runs the full check in the setter.
        /// </summary>
        public void FileSelect()
        {
            CommonOpenFileDialog dlg = new CommonOpenFileDialog("firmware file");
            dlg.DefaultDirectory = Path.GetDirectoryName(TargetZipFile);
            // ここで拡張子の一覧を追加しています
            CommonFileDialogFilter filter = new CommonFileDialogFilter();
            filter.DisplayName = "LORVEVEX Archive";
            filter.Extensions.Add("zip");
            dlg.Filters.Add(filter);

            if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
            {
                TargetZipFile = dlg.FileName;
            }
        }
        #endregion
    }
}
