/*
 * Turns the firmware files a user picks on a tabbed screen into a zip archive with a SHA-256 file
 * beside it. TabIdx (0 to 10) selects the model, and for some models a sub-tab index selects a
 * band or part. Each file slot is a string property whose setter checks the file name, stores the
 * result in the shared Errors dictionary (exposed through INotifyDataErrorInfo), re-queries
 * MakeZipCommand and calls ZipVerInvalidate, which recomputes VerStr as the highest version among
 * the active tab's files. CanMakeZip reads the same tab indexes, paths, Errors entries and VerStr
 * to decide whether MakeZip may run; MakeZip converts or copies the selected files and writes the
 * archive named from model, band, option token and VerStr. Initialize must run before any slot is
 * assigned, because it creates Errors and seeds one key per slot.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Livet;
using Livet.Commands;
using VeldaLix.Models;
using Microsoft.WindowsAPICodePack.Dialogs;
using PicHex;
using System.Security.Cryptography;

namespace VeldaLix.ViewModels
{
    /// <summary>
    /// View model built on Livet's ViewModel for property notifications, plus INotifyDataErrorInfo
    /// so bound controls can show a per-slot validation message; slot paths, tab indexes, the
    /// version text and errors are instance state, while settings, logging and the temp-file list
    /// go through shared singletons.
    /// </summary>
    public class ZipMakeViewModel : ViewModel, INotifyDataErrorInfo
    {


        #region INotifyDataErrorInfo member

        /// <summary>
        /// Raised by RaiseErrorsChanged after a slot setter or OutputFolder has rewritten its
        /// Errors entry, so a binding calls GetErrors again for that property name.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Notifies listeners that one property's error state changed; CallerMemberName would fill
        /// in the calling member, but every shown caller passes nameof explicitly so the name
        /// always matches the Errors key the setter just wrote.
        /// </summary>
        protected virtual void RaiseErrorsChanged([CallerMemberName]string propertyName = "")
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // test and the call cannot turn the invocation into a null dereference.
            var handler = this.ErrorsChanged;
            if (handler != null)
            {
                handler(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Answers the binding engine's query for one property: the stored message array when the
        /// entry holds one, otherwise null, which the binding reads as no error.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            // A null, empty or whitespace name asks for object-level errors; none are kept, so
            // null is returned.
            if (string.IsNullOrWhiteSpace(propertyName))
                return null;
            // Names never seeded by Initialize nor written by a setter have no key, and returning
            // null here avoids a KeyNotFoundException from the indexer below.
            if (!this.Errors.ContainsKey(propertyName))
                return null;
            return this.Errors[propertyName];
        }

        /// <summary>
        /// True when at least one key holds a non-null message array; keys present with a null
        /// value count as valid. Errors must already exist, because Values is read without a null
        /// test.
        /// </summary>
        public bool HasErrors
        {
            get { return this.Errors.Values.Any(x => x != null); }
        }
        #endregion
        #region Member
        /// <summary>
        /// Validation results keyed by property name: null means valid, a one-element array holds
        /// the message of the last check that failed. It stays null until Initialize creates it, so
        /// any setter that writes into it depends on Initialize having run first.
        /// </summary>
        Dictionary<string, string[]> Errors = null;
        /// <summary>
        /// Backing flag that chooses between the two naming schemes accepted for the DE2, EF1 and
        /// FG1 slots of the T3201 and T3202 groups.
        /// </summary>
        private bool _IsATGC;
        /// <summary>
        /// Changing this flag changes which substring the DE2, EF1 and FG1 setters demand and which
        /// band suffix MakeZip writes, so a path accepted under the old rule could otherwise stay
        /// selected without being rechecked.
        /// </summary>
        public bool IsATGC
        {
            get
            {
                return _IsATGC;
            }
            set
            {
                _IsATGC = value;
                // After notifying, the six flag-dependent slots are set to the empty string
                // through their setters: each entry in Errors is reset (empty is not validated in
                // these slots), the slot notifies, the command is re-queried and VerStr rebuilt; a
                // slot already holding the empty string returns early from its setter. EE1, GG1,
                // GH2, HH1, HH2 and JJ1 slots do not depend on the flag and keep their paths.
                this.RaisePropertyChanged();
                //検証済みの値をクリア
                frmT3201de2bp = string.Empty;
                frmT3201ef1bp = string.Empty;
                frmT3201fg1bp = string.Empty;
                //検証済みの値をクリア
                frmT3202de2hh = string.Empty;
                frmT3202ef1hh = string.Empty;
                frmT3202fg1hh = string.Empty;
            }
        }

        private int _TabIdx;
        /// <summary>
        /// Index of the selected model tab; ZipVerInvalidate, CanMakeZip and MakeZip each switch on
        /// it with cases 0 to 10, and any other value makes CanMakeZip return false and MakeZip use
        /// the model name NONE.
        /// </summary>
        public int TabIdx
        {
            get
            {
                return _TabIdx;
            }
            set
            {
                _TabIdx = value;
                this.RaisePropertyChanged();
                // Switching tabs changes which slots CanMakeZip inspects, so the command must
                // re-query its enabled state.
                MakeZipCommand.RaiseCanExecuteChanged();
                // VerStr depends on the active tab's files, so it is rebuilt after the new index
                // is stored; calling it before the assignment would compute the version of the
                // previous tab.
                ZipVerInvalidate();
            }
        }
        private int _T5201TabIdx;
        /// <summary>
        /// Band sub-tab of tab 1, where 0, 1 and 2 pick the Band1, Band2 and Band3 slot pairs; it
        /// matters only while TabIdx is 1, yet each change still re-queries the command and
        /// recomputes the version.
        /// </summary>
        public int T5201TabIdx
        {
            get
            {
                return _T5201TabIdx;
            }
            set
            {
                _T5201TabIdx = value;
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private int _T5202TabIdx;
        /// <summary>
        /// Band sub-tab of tab 2; its values 0 to 2 select the same Band1 to Band3 slot pairs as
        /// T5201TabIdx, with CanMakeZip and MakeZip using the hh member of each pair for this tab.
        /// </summary>
        public int T5202TabIdx
        {
            get
            {
                return _T5202TabIdx;
            }
            set
            {
                _T5202TabIdx = value;
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }

        private int _T3201TabIdx;
        /// <summary>
        /// Sub-tab of tab 7 with values 0 to 8 in the order DE2, EE1, EF1, FG1, GG1, GH2, HH1, HH2,
        /// JJ1, mapped to the frmT3201 slots identically in ZipVerInvalidate, CanMakeZip and
        /// MakeZip.
        /// </summary>
        public int T3201TabIdx
        {
            get
            {
                return _T3201TabIdx;
            }
            set
            {
                _T3201TabIdx = value;
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private int _T3202TabIdx;
        /// <summary>
        /// Sub-tab of tab 8 with the same 0 to 8 order as T3201TabIdx, mapped to the frmT3202
        /// slots.
        /// </summary>
        public int T3202TabIdx
        {
            get
            {
                return _T3202TabIdx;
            }
            set
            {
                _T3202TabIdx = value;
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private int _DT310xTabIdx;
        /// <summary>
        /// Sub-tab of tab 4: 0 selects frmDT310xBand1 and 1 selects frmDT310xBand2 in CanMakeZip
        /// and MakeZip, while ZipVerInvalidate reads both bands for tab 4 whatever this index
        /// holds.
        /// </summary>
        public int DT310xTabIdx
        {
            get
            {
                return _DT310xTabIdx;
            }
            set
            {
                _DT310xTabIdx = value;
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private int _R3250TabIdx;
        /// <summary>
        /// Stored and notified like the other sub-tab indexes, with the same command re-query and
        /// version refresh on each assignment.
        /// </summary>
        public int R3250TabIdx
        {
            get
            {
                return _R3250TabIdx;
            }
            set
            {
                _R3250TabIdx = value;
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _OutputFolder;
        /// <summary>
        /// Destination folder for the zip and its checksum file; filled from saved settings in
        /// Initialize, from the folder picker in OutFolder, and written back to settings only after
        /// MakeZip has finished without an exception.
        /// </summary>
        public string OutputFolder
        {
            get
            {
                return _OutputFolder;
            }
            set
            {
                _OutputFolder = value;
                this.RaisePropertyChanged();
                // The entry is reset first so an earlier empty-folder error disappears as soon as
                // a non-empty value arrives.
                Errors[nameof(OutputFolder)] = null;
                if (string.IsNullOrEmpty(OutputFolder))
                {
                    // Only emptiness is checked; the folder need not exist yet, since MakeZip
                    // creates a missing directory before writing the archive.
                    Errors[nameof(OutputFolder)] = new string[] { "null" };
                }
                // ErrorsChanged follows the dictionary update so GetErrors already sees the new
                // state, then the command is re-queried because CanMakeZip rejects an empty
                // folder.
                RaiseErrorsChanged(nameof(OutputFolder));
                MakeZipCommand.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Backing field for the version text; it stays null until Initialize or ZipVerInvalidate
        /// assigns it.
        /// </summary>
        private string _VerStr;
       
        /// <summary>
        /// Rebuilds VerStr from the firmware files of the active tab and sub-tab: VerStr is reset
        /// to the 000.000.000 seed, then each relevant path goes through ZipVerFolow, which keeps
        /// the highest version seen so far. Empty slots are skipped, so with no file chosen the
        /// seed remains. An exception here is logged and VerStr keeps whatever value it had
        /// reached.
        /// </summary>
        public void ZipVerInvalidate()
        {
            try
            {
                // The seed has 11 characters, the same length CanMakeZip demands, and parses as 0,
                // so the first parsable file version replaces it.
                VerStr = "000.000.000";
                switch (TabIdx)
                {
                    // Tab 0 has a single slot, so VerStr becomes that file's version when it
                    // parses.
                    case 0: ZipVerFolow(frmR5220); break;
                    // For tab 1 both members of the chosen band pair feed the version, so VerStr
                    // becomes the higher of the two; a sub-tab index outside 0 to 2 leaves the
                    // seed in place.
                    case 1:
                        if (T5201TabIdx == 0)
                        {
                            ZipVerFolow(frmT5201Band1bp);
                            ZipVerFolow(frmT5201Band1hh);

                        }
                        else if (T5201TabIdx == 1)
                        {
                            ZipVerFolow(frmT5201Band2bp);
                            ZipVerFolow(frmT5201Band2hh);

                        }
                        else if (T5201TabIdx == 2)
                        {
                            ZipVerFolow(frmT5201Band3bp);
                            ZipVerFolow(frmT5201Band3hh);

                        }
                        break;
                    // Tab 2 reads the same Band1 to Band3 slot pairs as tab 1, chosen by
                    // T5202TabIdx instead.
                    case 2:
                        if (T5202TabIdx == 0)
                        {
                            ZipVerFolow(frmT5201Band1bp);
                            ZipVerFolow(frmT5201Band1hh);

                        }
                        else if (T5202TabIdx == 1)
                        {
                            ZipVerFolow(frmT5201Band2bp);
                            ZipVerFolow(frmT5201Band2hh);

                        }
                        else if (T5202TabIdx == 2)
                        {
                            ZipVerFolow(frmT5201Band3bp);
                            ZipVerFolow(frmT5201Band3hh);

                        }
                        break;
                    // All three DR3120 slots contribute; with versions 001.000.005 and 001.001.000
                    // and an empty FPGA slot, VerStr ends as 001.001.000.
                    case 3:
                        {
                            ZipVerFolow(frmDR3120mcu);
                            ZipVerFolow(frmDR3120dsp);
                            ZipVerFolow(frmDR3120fpga);
                            break;
                        }
                    // Both DT310x band slots are read here regardless of DT310xTabIdx, so VerStr
                    // is the higher version of the two.
                    case 4:
                        {
                            ZipVerFolow(frmDT310xBand1);
                            ZipVerFolow(frmDT310xBand2);
                            break;
                        }
                    // Tabs 5 and 6 each have one slot whose version becomes VerStr.
                    case 5: ZipVerFolow(frmCHG3N); break;
                    case 6: ZipVerFolow(frmR3210N); break;
                    // Exactly one T3201 slot is read, picked by T3201TabIdx in the 0 to 8 order.
                    case 7:
                        if (T3201TabIdx == 0) ZipVerFolow(frmT3201de2bp);
                        else if (T3201TabIdx == 1) ZipVerFolow(frmT3201ee1bp);
                        else if (T3201TabIdx == 2) ZipVerFolow(frmT3201ef1bp);
                        else if (T3201TabIdx == 3) ZipVerFolow(frmT3201fg1bp);
                        else if (T3201TabIdx == 4) ZipVerFolow(frmT3201gg1bp);
                        else if (T3201TabIdx == 5) ZipVerFolow(frmT3201gh2bp);
                        else if (T3201TabIdx == 6) ZipVerFolow(frmT3201hh1bp);
                        else if (T3201TabIdx == 7) ZipVerFolow(frmT3201hh2bp);
                        else if (T3201TabIdx == 8) ZipVerFolow(frmT3201jj1bp);
                        break;
                    // The T3202 slot is picked the same way by T3202TabIdx.
                    case 8:
                        if (T3202TabIdx == 0) ZipVerFolow(frmT3202de2hh);
                        else if (T3202TabIdx == 1) ZipVerFolow(frmT3202ee1hh);
                        else if (T3202TabIdx == 2) ZipVerFolow(frmT3202ef1hh);
                        else if (T3202TabIdx == 3) ZipVerFolow(frmT3202fg1hh);
                        else if (T3202TabIdx == 4) ZipVerFolow(frmT3202gg1hh);
                        else if (T3202TabIdx == 5) ZipVerFolow(frmT3202gh2hh);
                        else if (T3202TabIdx == 6) ZipVerFolow(frmT3202hh1hh);
                        else if (T3202TabIdx == 7) ZipVerFolow(frmT3202hh2hh);
                        else if (T3202TabIdx == 8) ZipVerFolow(frmT3202jj1hh);
                        break;
                    // Tab 9 combines the MCU and FPGA slots, taking the higher of the two
                    // versions.
                    case 9:
                        {
                            ZipVerFolow(frmIEM);
                            ZipVerFolow(frmIEMfpga);
                            break;
                        }
                    // Tab 10 combines frmR3250 and frmIEMBpFpga in the same way.
                    case 10:
                        {
                            ZipVerFolow(frmR3250);
                            ZipVerFolow(frmIEMBpFpga);
                            break;
                        }

                }
            }
            catch(Exception cv) { Log.GetInstance().Out(string.Format("ZipVerInvalidate Ex[{0}]", cv.Message), Log.Level.Error); }
        }
        /// <summary>
        /// ファームファイルからバージョンを切り出し
        /// </summary>
        /// <param name="aMotFile"></param>
        private void ZipVerFolow(string aMotFile)
        {
            try
            {
                // An empty or null path contributes nothing and VerStr stays as it was.
                if (string.IsNullOrEmpty(aMotFile))
                {
                    return;
                }
                // CMD.Right receives the file name without its extension and a width of 11, the
                // length of the 000.000.000 seed; whatever it returns is the text VerStr may
                // become, and CanMakeZip accepts a VerStr only at exactly that length.
                string str = CMD.Right(Path.GetFileNameWithoutExtension(aMotFile), 11);
                // Dots are removed so the three fields compare as one integer: 001.002.003 becomes
                // 1002003 and 001.010.000 becomes 1010000, which orders correctly when each field
                // has three digits.
                string aNewstr = str.Replace(".", "");
                // Text with non-digits makes uint.Parse throw; the catch below logs it and that
                // file is ignored for the version. A nine-digit value such as 999999999 fits
                // easily in uint.
                uint uint_new = uint.Parse(aNewstr);
                // ZipVerInvalidate seeds VerStr before any call here, so the first comparison
                // starts from 0.
                string aOldStr = VerStr.Replace(".", "");
                uint ver = uint.Parse(aOldStr);
                // The comparison is strict: an equal version keeps the existing text, so for equal
                // values the order of calls in ZipVerInvalidate does not change the result.
                if (ver < uint_new)
                {
                    VerStr = str;
                }
            }
            catch(Exception s) { Log.GetInstance().Out(string.Format("ZipVerFolow Ex[{0}]", s.Message), Log.Level.Error); }
        }
        /// <summary>
        /// Version text used as the trailing _version part of the zip name; each write re-queries
        /// MakeZipCommand because CanMakeZip checks its length.
        /// </summary>
        public string VerStr
        {
            get
            {
                return _VerStr;
            }
            set
            {
                _VerStr = value;
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
            }
        }
        private string _frmR5220;
        /// <summary>
        /// Tab 0 slot. No empty-string guard precedes FileNameCheck here, so an empty path is still
        /// passed to it, with false as the second argument, and its verdict decides whether a file
        /// format error is recorded.
        /// </summary>
        public string frmR5220
        {
            get
            {
                return _frmR5220;
            }
            set
            {
                // Assigning the value the slot already holds returns here without revalidating or
                // notifying, so SetFirmFile with an unchanged path has no effect.
                if (_frmR5220 == value) return;
                _frmR5220 = value;
                // Cleared before the checks so a path that passes all of them ends with no error.
                Errors[nameof(frmR5220)] = null;

                // The name checks below run only when FileNameCheck accepts the path; otherwise
                // the single file format error is stored.
                if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmR5220, false, true))
                {
                    // Both substring checks run in turn and each failure replaces the entry, so a
                    // name missing both R5220 and MCU reports only the MCU message.
                    if (Path.GetFileNameWithoutExtension(frmR5220).IndexOf("R5220") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmR5220)] = new string[] { "not contain the word [R5220]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmR5220).IndexOf("MCU") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmR5220)] = new string[] { "not contain the word [MCU]" };
                    }
                }
                else
                {
                    Errors[nameof(frmR5220)] = new string[] { "file format error" };
                }
                // Errors are published before PropertyChanged, then the command re-queries and
                // VerStr is rebuilt with the new file included.
                RaiseErrorsChanged(nameof(frmR5220));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT5201Band1bp;
        /// <summary>
        /// Band1 slot of the T5201 group, packed for tab 1 sub-tab 0. It is optional: an empty path
        /// skips all checks and leaves the entry null. A non-empty path must pass FileNameCheck
        /// with true as its second argument and contain T5201, MCU and DE1-EG1-EF2 in its
        /// extension-less name; the last failing check's message is the one kept.
        /// </summary>
        public string frmT5201Band1bp
        {
            get
            {
                return _frmT5201Band1bp;
            }
            set
            {
                if (_frmT5201Band1bp == value) return;
                _frmT5201Band1bp = value;
                Errors[nameof(frmT5201Band1bp)] = null;
                // Emptiness is treated as valid here; CanMakeZip separately demands that at least
                // one member of the band pair is filled.
                if (!string.IsNullOrEmpty(frmT5201Band1bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT5201Band1bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT5201Band1bp).IndexOf("T5201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band1bp)] = new string[] { "not contain the word [T5201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band1bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band1bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        // The substring tests are case-sensitive, so a name carrying de1-eg1-ef2
                        // in lower case fails this check.
                        if (Path.GetFileNameWithoutExtension(frmT5201Band1bp).IndexOf("DE1-EG1-EF2") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band1bp)] = new string[] { "not contain the word [DE1-EG1-EF2]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT5201Band1bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT5201Band1bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT5201Band2bp;
        /// <summary>
        /// Band2 slot of the T5201 group for sub-tab 1; the same optional rule, requiring T5201,
        /// MCU and DE1J-EG1J.
        /// </summary>
        public string frmT5201Band2bp
        {
            get
            {
                return _frmT5201Band2bp;
            }
            set
            {
                if (_frmT5201Band2bp == value) return;
                _frmT5201Band2bp = value;
                Errors[nameof(frmT5201Band2bp)] = null;
                if (!string.IsNullOrEmpty(frmT5201Band2bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT5201Band2bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT5201Band2bp).IndexOf("T5201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band2bp)] = new string[] { "not contain the word [T5201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band2bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band2bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        // DE1-EG1-EF2 does not contain DE1J-EG1J, so a Band1 file put into this
                        // slot fails here even though it passes the T5201 and MCU checks.
                        if (Path.GetFileNameWithoutExtension(frmT5201Band2bp).IndexOf("DE1J-EG1J") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band2bp)] = new string[] { "not contain the word [DE1J-EG1J]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT5201Band2bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT5201Band2bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT5201Band3bp;
        /// <summary>
        /// Band3 slot of the T5201 group for sub-tab 2; optional, requiring T5201, MCU and GH1.
        /// </summary>
        public string frmT5201Band3bp
        {
            get
            {
                return _frmT5201Band3bp;
            }
            set
            {
                if (_frmT5201Band3bp == value) return;
                _frmT5201Band3bp = value;
                Errors[nameof(frmT5201Band3bp)] = null;
                if (!string.IsNullOrEmpty(frmT5201Band3bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT5201Band3bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT5201Band3bp).IndexOf("T5201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band3bp)] = new string[] { "not contain the word [T5201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band3bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band3bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band3bp).IndexOf("GH1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band3bp)] = new string[] { "not contain the word [GH1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT5201Band3bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT5201Band3bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT5201Band1hh;
        /// <summary>
        /// Band1 slot checked against T5202 rather than T5201, with MCU and DE1-EG1-EF2 also
        /// required; CanMakeZip and MakeZip use it for tab 2 sub-tab 0, and ZipVerInvalidate reads
        /// it for both tabs 1 and 2.
        /// </summary>
        public string frmT5201Band1hh
        {
            get
            {
                return _frmT5201Band1hh;
            }
            set
            {
                if (_frmT5201Band1hh == value) return;
                _frmT5201Band1hh = value;
                // This setter raises PropertyChanged before validating, so a listener reacting to
                // the path change can still see the previous error state until ErrorsChanged
                // follows.
                RaisePropertyChanged();
                Errors[nameof(frmT5201Band1hh)] = null;
                if (!string.IsNullOrEmpty(frmT5201Band1hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT5201Band1hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT5201Band1hh).IndexOf("T5202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band1hh)] = new string[] { "not contain the word [T5202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band1hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band1hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band1hh).IndexOf("DE1-EG1-EF2") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band1hh)] = new string[] { "not contain the word [DE1-EG1-EF2]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT5201Band1hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT5201Band1hh));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT5201Band2hh;
        /// <summary>
        /// Band2 slot checked for T5202, MCU and DE1J-EG1J; optional like its T5201 partner, and
        /// notified before validation in the same way.
        /// </summary>
        public string frmT5201Band2hh
        {
            get
            {
                return _frmT5201Band2hh;
            }
            set
            {
                if (_frmT5201Band2hh == value) return;
                _frmT5201Band2hh = value;
                RaisePropertyChanged();
                Errors[nameof(frmT5201Band2hh)] = null;
                if (!string.IsNullOrEmpty(frmT5201Band2hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT5201Band2hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT5201Band2hh).IndexOf("T5202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band2hh)] = new string[] { "not contain the word [T5202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band2hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band2hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band2hh).IndexOf("DE1J-EG1J") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band2hh)] = new string[] { "not contain the word [DE1J-EG1J]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT5201Band2hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT5201Band2hh));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT5201Band3hh;
        /// <summary>
        /// Band3 slot checked for T5202, MCU and GH1; optional, with the same early
        /// PropertyChanged.
        /// </summary>
        public string frmT5201Band3hh
        {
            get
            {
                return _frmT5201Band3hh;
            }
            set
            {
                if (_frmT5201Band3hh == value) return;
                _frmT5201Band3hh = value;
                RaisePropertyChanged();
                Errors[nameof(frmT5201Band3hh)] = null;
                if (!string.IsNullOrEmpty(frmT5201Band3hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT5201Band3hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT5201Band3hh).IndexOf("T5202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band3hh)] = new string[] { "not contain the word [T5202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band3hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band3hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT5201Band3hh).IndexOf("GH1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT5201Band3hh)] = new string[] { "not contain the word [GH1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT5201Band3hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT5201Band3hh));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmDR3120mcu;
        /// <summary>
        /// DR3120 MCU slot for tab 3; optional, requiring DR3120 and MCU. The file dialog for this
        /// slot lists .mot files and MakeZip converts it with Mot2Bin.Conv.
        /// </summary>
        public string frmDR3120mcu
        {
            get
            {
                return _frmDR3120mcu;
            }
            set
            {
                if (_frmDR3120mcu == value) return;
                _frmDR3120mcu = value;
                RaisePropertyChanged();
                Errors[nameof(frmDR3120mcu)] = null;
                if (!string.IsNullOrEmpty(frmDR3120mcu))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmDR3120mcu, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmDR3120mcu).IndexOf("DR3120") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmDR3120mcu)] = new string[] { "not contain the word [DR3120]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmDR3120mcu).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmDR3120mcu)] = new string[] { "not contain the word [MCU]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmDR3120mcu)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmDR3120mcu));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmDR3120dsp;
        /// <summary>
        /// DR3120 DSP slot; optional, requiring DSP and DR3120. The DSP test runs first, so when
        /// both fail the DR3120 message is the one shown. MakeZip packs this file unconverted.
        /// </summary>
        public string frmDR3120dsp
        {
            get
            {
                return _frmDR3120dsp;
            }
            set
            {
                if (_frmDR3120dsp == value) return;
                _frmDR3120dsp = value;
                RaisePropertyChanged();
                Errors[nameof(frmDR3120dsp)] = null;
                if (!string.IsNullOrEmpty(frmDR3120dsp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmDR3120dsp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmDR3120dsp).IndexOf("DSP") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmDR3120dsp)] = new string[] { "not contain the word [DSP]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmDR3120dsp).IndexOf("DR3120") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmDR3120dsp)] = new string[] { "not contain the word [DR3120]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmDR3120dsp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmDR3120dsp));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmDR3120fpga;
        /// <summary>
        /// DR3120 FPGA slot; optional, requiring FPGA and DR3120, and packed unconverted like the
        /// DSP file.
        /// </summary>
        public string frmDR3120fpga
        {
            get
            {
                return _frmDR3120fpga;
            }
            set
            {
                if (_frmDR3120fpga == value) return;
                _frmDR3120fpga = value;
                RaisePropertyChanged();
                Errors[nameof(frmDR3120fpga)] = null;
                if (!string.IsNullOrEmpty(frmDR3120fpga))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmDR3120fpga, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmDR3120fpga).IndexOf("FPGA") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmDR3120fpga)] = new string[] { "not contain the word [FPGA]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmDR3120fpga).IndexOf("DR3120") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmDR3120fpga)] = new string[] { "not contain the word [DR3120]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmDR3120fpga)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmDR3120fpga));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmDT310xBand1;
        /// <summary>
        /// DT310x band 1 slot for tab 4 sub-tab 0. There is no empty guard, so an empty value still
        /// goes to FileNameCheck with false; a name that passes must contain DT310, MCU and
        /// DE2-DE2E-EE1-EE1E-FF1-FF1E.
        /// </summary>
        public string frmDT310xBand1
        {
            get
            {
                return _frmDT310xBand1;
            }
            set
            {
                if (_frmDT310xBand1 == value) return;
                _frmDT310xBand1 = value;
                RaisePropertyChanged();
                Errors[nameof(frmDT310xBand1)] = null;
                if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmDT310xBand1, false, true))
                {
                    if (Path.GetFileNameWithoutExtension(frmDT310xBand1).IndexOf("DT310") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmDT310xBand1)] = new string[] { "not contain the word [DT310]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmDT310xBand1).IndexOf("MCU") < 0)
                    {
                        Errors[nameof(frmDT310xBand1)] = new string[] { "not contain the word [MCU]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmDT310xBand1).IndexOf("DE2-DE2E-EE1-EE1E-FF1-FF1E") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmDT310xBand1)] = new string[] { "not contain the word [DE2-DE2E-EE1-EE1E-FF1-FF1E]" };
                    }
                }
                else
                {
                    Errors[nameof(frmDT310xBand1)] = new string[] { "file format error" };
                }
                RaiseErrorsChanged(nameof(frmDT310xBand1));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmDT310xBand2;
        /// <summary>
        /// DT310x band 2 slot for sub-tab 1; validated even when empty, requiring DT310, MCU and
        /// HH1.
        /// </summary>
        public string frmDT310xBand2
        {
            get
            {
                return _frmDT310xBand2;
            }
            set
            {
                if (_frmDT310xBand2 == value) return;
                _frmDT310xBand2 = value;
                RaisePropertyChanged();
                Errors[nameof(frmDT310xBand2)] = null;
                if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmDT310xBand2, false, true))
                {
                    if (Path.GetFileNameWithoutExtension(frmDT310xBand2).IndexOf("DT310") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmDT310xBand2)] = new string[] { "not contain the word [DT310]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmDT310xBand2).IndexOf("MCU") < 0)
                    {
                        Errors[nameof(frmDT310xBand2)] = new string[] { "not contain the word [MCU]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmDT310xBand2).IndexOf("HH1") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmDT310xBand2)] = new string[] { "not contain the word [HH1]" };
                    }
                }
                else
                {
                    Errors[nameof(frmDT310xBand2)] = new string[] { "file format error" };
                }
                RaiseErrorsChanged(nameof(frmDT310xBand2));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmCHG3N;
        /// <summary>
        /// Tab 5 slot accepting either CHG3N or CHG4N in the name, plus MCU; validated even when
        /// empty. MakeZip chooses the model part of the zip name from which of the two appears.
        /// </summary>
        public string frmCHG3N
        {
            get
            {
                return _frmCHG3N;
            }
            set
            {
                if (_frmCHG3N == value) return;
                _frmCHG3N = value;
                RaisePropertyChanged();
                Errors[nameof(frmCHG3N)] = null;
                if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmCHG3N, false, true))
                {
                    // The model error is set only when both names are absent, so a name with CHG4N
                    // alone passes this check.
                    if (Path.GetFileNameWithoutExtension(frmCHG3N).IndexOf("CHG3N") < 0
                        && Path.GetFileNameWithoutExtension(frmCHG3N).IndexOf("CHG4N") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmCHG3N)] = new string[] { "not contain the word [CHG3N or CHG4N]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmCHG3N).IndexOf("MCU") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmCHG3N)] = new string[] { "not contain the word [MCU]" };
                    }
                }
                else
                {
                    Errors[nameof(frmCHG3N)] = new string[] { "file format error" };
                }
                RaiseErrorsChanged(nameof(frmCHG3N));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmR3210N;
        /// <summary>
        /// Tab 6 slot, validated even when empty, requiring R3210N and MCU; like frmR5220 it raises
        /// PropertyChanged after ErrorsChanged.
        /// </summary>
        public string frmR3210N
        {
            get
            {
                return _frmR3210N;
            }
            set
            {
                if (_frmR3210N == value) return;
                _frmR3210N = value;
                Errors[nameof(frmR3210N)] = null;

                if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmR3210N, false, true))
                {
                    if (Path.GetFileNameWithoutExtension(frmR3210N).IndexOf("R3210N") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmR3210N)] = new string[] { "not contain the word [R3210N]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmR3210N).IndexOf("MCU") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmR3210N)] = new string[] { "not contain the word [MCU]" };
                    }
                }
                else
                {
                    Errors[nameof(frmR3210N)] = new string[] { "file format error" };
                }
                RaiseErrorsChanged(nameof(frmR3210N));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201de2bp;
        /// <summary>
        /// DE2 slot of the T3201 group for tab 7 sub-tab 0; optional. Besides T3201 and MCU it
        /// requires DE2C while IsATGC is set and DE2_ otherwise, which is why changing IsATGC
        /// clears this slot.
        /// </summary>
        public string frmT3201de2bp
        {
            get
            {
                return _frmT3201de2bp;
            }
            set
            {
                if (_frmT3201de2bp == value) return;
                _frmT3201de2bp = value;
                Errors[nameof(frmT3201de2bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201de2bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201de2bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201de2bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201de2bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201de2bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201de2bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        // With the flag off, a name carrying DE2C but no DE2_ fails; with it on, a
                        // name carrying DE2_ but no DE2C fails, so one file cannot satisfy both
                        // schemes unless it contains both strings.
                        if (IsATGC)
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3201de2bp).IndexOf("DE2C") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3201de2bp)] = new string[] { "not contain the word [DE2C]" };
                            }
                        }
                        else
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3201de2bp).IndexOf("DE2_") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3201de2bp)] = new string[] { "not contain the word [DE2]" };
                            }
                        }

                    }
                    else
                    {
                        Errors[nameof(frmT3201de2bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201de2bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201ee1bp;
        /// <summary>
        /// EE1 slot of the T3201 group for sub-tab 1; optional, requiring T3201, MCU and EE1,
        /// independent of IsATGC.
        /// </summary>
        public string frmT3201ee1bp
        {
            get
            {
                return _frmT3201ee1bp;
            }
            set
            {
                if (_frmT3201ee1bp == value) return;
                _frmT3201ee1bp = value;
                Errors[nameof(frmT3201ee1bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201ee1bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201ee1bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201ee1bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201ee1bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201ee1bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201ee1bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201ee1bp).IndexOf("EE1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201ee1bp)] = new string[] { "not contain the word [EE1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3201ee1bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201ee1bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201ef1bp;
        /// <summary>
        /// EF1 slot of the T3201 group for sub-tab 2; optional, requiring T3201, MCU, EF1 and then
        /// EF1C or EF1_ depending on IsATGC.
        /// </summary>
        public string frmT3201ef1bp
        {
            get
            {
                return _frmT3201ef1bp;
            }
            set
            {
                if (_frmT3201ef1bp == value) return;
                _frmT3201ef1bp = value;
                Errors[nameof(frmT3201ef1bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201ef1bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201ef1bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201ef1bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201ef1bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201ef1bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201ef1bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201ef1bp).IndexOf("EF1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201ef1bp)] = new string[] { "not contain the word [EF1]" };
                        }
                        // The flag-dependent test runs last, so its message replaces any earlier
                        // one when several checks fail.
                        if (IsATGC)
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3201ef1bp).IndexOf("EF1C") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3201ef1bp)] = new string[] { "not contain the word [EF1C]" };
                            }
                        }
                        else
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3201ef1bp).IndexOf("EF1_") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3201ef1bp)] = new string[] { "not contain the word [EF1]" };
                            }
                        }

                    }
                    else
                    {
                        Errors[nameof(frmT3201ef1bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201ef1bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201fg1bp;
        /// <summary>
        /// FG1 slot of the T3201 group for sub-tab 3; optional, requiring T3201, MCU and FG1C or
        /// FG1_ according to IsATGC.
        /// </summary>
        public string frmT3201fg1bp
        {
            get
            {
                return _frmT3201fg1bp;
            }
            set
            {
                if (_frmT3201fg1bp == value) return;
                _frmT3201fg1bp = value;
                Errors[nameof(frmT3201fg1bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201fg1bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201fg1bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201fg1bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201fg1bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201fg1bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201fg1bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (IsATGC)
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3201fg1bp).IndexOf("FG1C") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3201fg1bp)] = new string[] { "not contain the word [FG1C]" };
                            }
                        }
                        else
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3201fg1bp).IndexOf("FG1_") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3201fg1bp)] = new string[] { "not contain the word [FG1]" };
                            }
                        }

                    }
                    else
                    {
                        Errors[nameof(frmT3201fg1bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201fg1bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201gg1bp;
        /// <summary>
        /// GG1 slot of the T3201 group for sub-tab 4; optional, requiring T3201, MCU and GG1.
        /// </summary>
        public string frmT3201gg1bp
        {
            get
            {
                return _frmT3201gg1bp;
            }
            set
            {
                if (_frmT3201gg1bp == value) return;
                _frmT3201gg1bp = value;
                Errors[nameof(frmT3201gg1bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201gg1bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201gg1bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201gg1bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201gg1bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201gg1bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201gg1bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201gg1bp).IndexOf("GG1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201gg1bp)] = new string[] { "not contain the word [GG1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3201gg1bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201gg1bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201gh2bp;
        /// <summary>
        /// GH2 slot of the T3201 group for sub-tab 5; optional, requiring T3201, MCU and GH2.
        /// </summary>
        public string frmT3201gh2bp
        {
            get
            {
                return _frmT3201gh2bp;
            }
            set
            {
                if (_frmT3201gh2bp == value) return;
                _frmT3201gh2bp = value;
                Errors[nameof(frmT3201gh2bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201gh2bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201gh2bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201gh2bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201gh2bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201gh2bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201gh2bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201gh2bp).IndexOf("GH2") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201gh2bp)] = new string[] { "not contain the word [GH2]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3201gh2bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201gh2bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201hh1bp;
        /// <summary>
        /// HH1 slot of the T3201 group for sub-tab 6; optional, requiring T3201, MCU and HH1.
        /// </summary>
        public string frmT3201hh1bp
        {
            get
            {
                return _frmT3201hh1bp;
            }
            set
            {
                if (_frmT3201hh1bp == value) return;
                _frmT3201hh1bp = value;
                Errors[nameof(frmT3201hh1bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201hh1bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201hh1bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201hh1bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201hh1bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201hh1bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201hh1bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201hh1bp).IndexOf("HH1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201hh1bp)] = new string[] { "not contain the word [HH1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3201hh1bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201hh1bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201hh2bp;
        /// <summary>
        /// HH2 slot of the T3201 group for sub-tab 7; optional, requiring T3201, MCU and HH2. HH1
        /// is not a substring of HH2, so the last check tells the files of these two slots apart.
        /// </summary>
        public string frmT3201hh2bp
        {
            get
            {
                return _frmT3201hh2bp;
            }
            set
            {
                if (_frmT3201hh2bp == value) return;
                _frmT3201hh2bp = value;
                Errors[nameof(frmT3201hh2bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201hh2bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201hh2bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201hh2bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201hh2bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201hh2bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201hh2bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201hh2bp).IndexOf("HH2") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201hh2bp)] = new string[] { "not contain the word [HH2]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3201hh2bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201hh2bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3201jj1bp;
        /// <summary>
        /// JJ1 slot of the T3201 group for sub-tab 8; optional, requiring T3201, MCU and JJ1.
        /// </summary>
        public string frmT3201jj1bp
        {
            get
            {
                return _frmT3201jj1bp;
            }
            set
            {
                if (_frmT3201jj1bp == value) return;
                _frmT3201jj1bp = value;
                Errors[nameof(frmT3201jj1bp)] = null;
                if (!string.IsNullOrEmpty(frmT3201jj1bp))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3201jj1bp, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3201jj1bp).IndexOf("T3201") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201jj1bp)] = new string[] { "not contain the word [T3201]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201jj1bp).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201jj1bp)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3201jj1bp).IndexOf("JJ1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3201jj1bp)] = new string[] { "not contain the word [JJ1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3201jj1bp)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3201jj1bp));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202de2hh;
        /// <summary>
        /// DE2 slot of the T3202 group for tab 8 sub-tab 0, the counterpart of frmT3201de2bp with
        /// the same DE2C or DE2_ rule tied to IsATGC.
        /// </summary>
        public string frmT3202de2hh
        {
            get
            {
                return _frmT3202de2hh;
            }
            set
            {
                if (_frmT3202de2hh == value) return;
                _frmT3202de2hh = value;
                Errors[nameof(frmT3202de2hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202de2hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202de2hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202de2hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202de2hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202de2hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202de2hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (IsATGC)
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3202de2hh).IndexOf("DE2C") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3202de2hh)] = new string[] { "not contain the word [DE2C]" };
                            }
                        }
                        else
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3202de2hh).IndexOf("DE2_") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3202de2hh)] = new string[] { "not contain the word [DE2]" };
                            }
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202de2hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202de2hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202ee1hh;
        /// <summary>
        /// EE1 slot of the T3202 group; optional, requiring T3202, MCU and EE1.
        /// </summary>
        public string frmT3202ee1hh
        {
            get
            {
                return _frmT3202ee1hh;
            }
            set
            {
                if (_frmT3202ee1hh == value) return;
                _frmT3202ee1hh = value;
                Errors[nameof(frmT3202ee1hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202ee1hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202ee1hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202ee1hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202ee1hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202ee1hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202ee1hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202ee1hh).IndexOf("EE1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202ee1hh)] = new string[] { "not contain the word [EE1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202ee1hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202ee1hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202ef1hh;
        /// <summary>
        /// EF1 slot of the T3202 group; after T3202 and MCU it tests only EF1C or EF1_ according to
        /// IsATGC, with no separate EF1 test.
        /// </summary>
        public string frmT3202ef1hh
        {
            get
            {
                return _frmT3202ef1hh;
            }
            set
            {
                if (_frmT3202ef1hh == value) return;
                _frmT3202ef1hh = value;
                Errors[nameof(frmT3202ef1hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202ef1hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202ef1hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202ef1hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202ef1hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202ef1hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202ef1hh)] = new string[] { "not contain the word [MCU]" };
                        }

                        if (IsATGC)
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3202ef1hh).IndexOf("EF1C") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3202ef1hh)] = new string[] { "not contain the word [EF1C]" };
                            }
                        }
                        else
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3202ef1hh).IndexOf("EF1_") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3202ef1hh)] = new string[] { "not contain the word [EF1]" };
                            }
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202ef1hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202ef1hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202fg1hh;
        /// <summary>
        /// FG1 slot of the T3202 group; optional, requiring T3202, MCU and FG1C or FG1_ per IsATGC.
        /// </summary>
        public string frmT3202fg1hh
        {
            get
            {
                return _frmT3202fg1hh;
            }
            set
            {
                if (_frmT3202fg1hh == value) return;
                _frmT3202fg1hh = value;
                Errors[nameof(frmT3202fg1hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202fg1hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202fg1hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202fg1hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202fg1hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202fg1hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202fg1hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (IsATGC)
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3202fg1hh).IndexOf("FG1C") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3202fg1hh)] = new string[] { "not contain the word [FG1C]" };
                            }
                        }
                        else
                        {
                            if (Path.GetFileNameWithoutExtension(frmT3202fg1hh).IndexOf("FG1_") < 0)
                            {//2018.10.29納入
                                Errors[nameof(frmT3202fg1hh)] = new string[] { "not contain the word [FG1]" };
                            }
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202fg1hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202fg1hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202gg1hh;
        /// <summary>
        /// GG1 slot of the T3202 group; optional, requiring T3202, MCU and GG1.
        /// </summary>
        public string frmT3202gg1hh
        {
            get
            {
                return _frmT3202gg1hh;
            }
            set
            {
                if (_frmT3202gg1hh == value) return;
                _frmT3202gg1hh = value;
                Errors[nameof(frmT3202gg1hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202gg1hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202gg1hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202gg1hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202gg1hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202gg1hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202gg1hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202gg1hh).IndexOf("GG1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202gg1hh)] = new string[] { "not contain the word [GG1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202gg1hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202gg1hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202gh2hh;
        /// <summary>
        /// GH2 slot of the T3202 group; optional, requiring T3202, MCU and GH2.
        /// </summary>
        public string frmT3202gh2hh
        {
            get
            {
                return _frmT3202gh2hh;
            }
            set
            {
                if (_frmT3202gh2hh == value) return;
                _frmT3202gh2hh = value;
                Errors[nameof(frmT3202gh2hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202gh2hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202gh2hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202gh2hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202gh2hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202gh2hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202gh2hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202gh2hh).IndexOf("GH2") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202gh2hh)] = new string[] { "not contain the word [GH2]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202gh2hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202gh2hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202hh1hh;
        /// <summary>
        /// HH1 slot of the T3202 group; optional, requiring T3202, MCU and HH1.
        /// </summary>
        public string frmT3202hh1hh
        {
            get
            {
                return _frmT3202hh1hh;
            }
            set
            {
                if (_frmT3202hh1hh == value) return;
                _frmT3202hh1hh = value;
                Errors[nameof(frmT3202hh1hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202hh1hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202hh1hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202hh1hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202hh1hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202hh1hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202hh1hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202hh1hh).IndexOf("HH1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202hh1hh)] = new string[] { "not contain the word [HH1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202hh1hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202hh1hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202hh2hh;
        /// <summary>
        /// HH2 slot of the T3202 group; optional, requiring T3202, MCU and HH2.
        /// </summary>
        public string frmT3202hh2hh
        {
            get
            {
                return _frmT3202hh2hh;
            }
            set
            {
                if (_frmT3202hh2hh == value) return;
                _frmT3202hh2hh = value;
                Errors[nameof(frmT3202hh2hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202hh2hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202hh2hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202hh2hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202hh2hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202hh2hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202hh2hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202hh2hh).IndexOf("HH2") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202hh2hh)] = new string[] { "not contain the word [HH2]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202hh2hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202hh2hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmT3202jj1hh;
        /// <summary>
        /// JJ1 slot of the T3202 group; optional, requiring T3202, MCU and JJ1.
        /// </summary>
        public string frmT3202jj1hh
        {
            get
            {
                return _frmT3202jj1hh;
            }
            set
            {
                if (_frmT3202jj1hh == value) return;
                _frmT3202jj1hh = value;
                Errors[nameof(frmT3202jj1hh)] = null;
                if (!string.IsNullOrEmpty(frmT3202jj1hh))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmT3202jj1hh, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmT3202jj1hh).IndexOf("T3202") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202jj1hh)] = new string[] { "not contain the word [T3202]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202jj1hh).IndexOf("MCU") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202jj1hh)] = new string[] { "not contain the word [MCU]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmT3202jj1hh).IndexOf("JJ1") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmT3202jj1hh)] = new string[] { "not contain the word [JJ1]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmT3202jj1hh)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmT3202jj1hh));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmIEM;
        /// <summary>
        /// Tab 9 MCU slot, validated even when empty through FileNameCheck with false, requiring
        /// T3205 and MCU. CanMakeZip can still enable tab 9 with this slot empty if the FPGA slot
        /// holds a file, provided this entry is null.
        /// </summary>
        public string frmIEM
        {
            get
            {
                return _frmIEM;
            }
            set
            {
                if (_frmIEM == value) return;
                _frmIEM = value;
                Errors[nameof(frmIEM)] = null;
                if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmIEM, false, true))
                {
                    if (Path.GetFileNameWithoutExtension(frmIEM).IndexOf("T3205") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmIEM)] = new string[] { "not contain the word [T3205]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmIEM).IndexOf("MCU") < 0)
                    {
                        Errors[nameof(frmIEM)] = new string[] { "not contain the word [MCU]" };
                    }
                }
                else {
                    Errors[nameof(frmIEM)] = new string[] { "file format error" };
                }
                RaiseErrorsChanged(nameof(frmIEM));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmIEMfpga;
        /// <summary>
        /// Tab 9 FPGA slot; optional, requiring FPGA and T3205. It raises PropertyChanged once,
        /// before validation, and is packed without conversion.
        /// </summary>
        public string frmIEMfpga
        {
            get
            {
                return _frmIEMfpga;
            }
            set
            {
                if (_frmIEMfpga == value) return;
                _frmIEMfpga = value;
                RaisePropertyChanged();
                Errors[nameof(frmIEMfpga)] = null;
                if (!string.IsNullOrEmpty(frmIEMfpga))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmIEMfpga, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmIEMfpga).IndexOf("FPGA") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmIEMfpga)] = new string[] { "not contain the word [FPGA]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmIEMfpga).IndexOf("T3205") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmIEMfpga)] = new string[] { "not contain the word [T3205]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmIEMfpga)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmIEMfpga));
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmR3250;
        /// <summary>
        /// Tab 10 MCU slot, validated even when empty, requiring R3250 and MCU; MakeZip converts it
        /// with ConvHex2Bin.
        /// </summary>
        public string frmR3250
        {
            get
            {
                return _frmR3250;
            }
            set
            {
                if (_frmR3250 == value) return;
                _frmR3250 = value;
                Errors[nameof(frmR3250)] = null;
                if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmR3250, false, true))
                {
                    if (Path.GetFileNameWithoutExtension(frmR3250).IndexOf("R3250") < 0)
                    {//2018.10.29納入
                        Errors[nameof(frmR3250)] = new string[] { "not contain the word [R3250]" };
                    }
                    if (Path.GetFileNameWithoutExtension(frmR3250).IndexOf("MCU") < 0)
                    {
                        Errors[nameof(frmR3250)] = new string[] { "not contain the word [MCU]" };
                    }
                }
                else
                {
                    Errors[nameof(frmR3250)] = new string[] { "file format error" };
                }
                RaiseErrorsChanged(nameof(frmR3250));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        private string _frmIEMBpFpga;
        /// <summary>
        /// Tab 10 FPGA slot; optional, requiring FPGA and R3250. MakeZip packs a padded temp copy
        /// made by FpgaFill256 instead of the file itself. This setter raises PropertyChanged both
        /// before validation and again after ErrorsChanged.
        /// </summary>
        public string frmIEMBpFpga
        {
            get
            {
                return _frmIEMBpFpga;
            }
            set
            {
                if (_frmIEMBpFpga == value) return;
                _frmIEMBpFpga = value;
                RaisePropertyChanged();
                Errors[nameof(frmIEMBpFpga)] = null;
                if (!string.IsNullOrEmpty(frmIEMBpFpga))
                {
                    if (VeldaLix.Models.Gloval.GetInstance().FileNameCheck(frmIEMBpFpga, true, true))
                    {
                        if (Path.GetFileNameWithoutExtension(frmIEMBpFpga).IndexOf("FPGA") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmIEMBpFpga)] = new string[] { "not contain the word [FPGA]" };
                        }
                        if (Path.GetFileNameWithoutExtension(frmIEMBpFpga).IndexOf("R3250") < 0)
                        {//2018.10.29納入
                            Errors[nameof(frmIEMBpFpga)] = new string[] { "not contain the word [R3250]" };
                        }
                    }
                    else
                    {
                        Errors[nameof(frmIEMBpFpga)] = new string[] { "file format error" };
                    }
                }
                RaiseErrorsChanged(nameof(frmIEMBpFpga));
                this.RaisePropertyChanged();
                MakeZipCommand.RaiseCanExecuteChanged();
                ZipVerInvalidate();
            }
        }
        #endregion
        #region コンストラクト
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZipMakeViewModel()
        {
            // Construction only logs; Errors stays null and no slot is touched until Initialize
            // runs.
            try
            {
                Log.GetInstance().Out("ZipMakeViewModel() Construction", Log.Level.Debug);
            }
            catch (Exception ex)
            {
                Log.GetInstance().Out(ex.Message, Log.Level.Error);
            }
        }
        /// <summary>
        /// 画面表示で呼ばれる初期化処理
        /// </summary>
        public void Initialize()
        {
            
            // Runs when the screen is shown and must come before any slot assignment, because
            // every slot setter writes into Errors.
            try
            {
                Log.GetInstance().Out("ZipMakeViewModel Initialize()", Log.Level.Debug);
                // A fresh dictionary also discards any errors left by an earlier Initialize on the
                // same instance.
                Errors = new Dictionary<string, string[]>();

                //zip出力先の初期化
                OutputFolder = VeldaLix.Properties.Settings.Default.ZipOutPath;
                // An empty saved setting falls back to the Desktop folder, assigned through the
                // setter again so validation and the command re-query repeat.
                if(string.IsNullOrEmpty(OutputFolder))
                    OutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                // VerStr gets the 11-character seed, and ZipVerInvalidate then recomputes it from
                // whatever slots already hold paths on this instance.
                VerStr = "000.000.000";
                ZipVerInvalidate();
                // Each of the 36 slot keys is seeded with null so CanMakeZip's direct Errors[...]
                // lookups find a key even for slots never set; a missing key would throw
                // KeyNotFoundException there and be caught as a disabled command. OutputFolder is
                // reset to null too, overriding what its setter just recorded.
                Errors[nameof(OutputFolder)] = null;
                Errors[nameof(frmR5220)] = null;
                Errors[nameof(frmT5201Band1bp)] = null;
                Errors[nameof(frmT5201Band1hh)] = null;
                Errors[nameof(frmT5201Band2bp)] = null;
                Errors[nameof(frmT5201Band2hh)] = null;
                Errors[nameof(frmT5201Band3bp)] = null;
                Errors[nameof(frmT5201Band3hh)] = null;
                Errors[nameof(frmDR3120mcu)] = null;
                Errors[nameof(frmDR3120dsp)] = null;
                Errors[nameof(frmDR3120fpga)] = null;
                Errors[nameof(frmDT310xBand1)] = null;
                Errors[nameof(frmDT310xBand2)] = null;
                Errors[nameof(frmCHG3N)] = null;
                Errors[nameof(frmR3210N)] = null;
                Errors[nameof(frmT3201de2bp)] = null;
                Errors[nameof(frmT3201ee1bp)] = null;
                Errors[nameof(frmT3201ef1bp)] = null;
                Errors[nameof(frmT3201fg1bp)] = null;
                Errors[nameof(frmT3201gg1bp)] = null;
                Errors[nameof(frmT3201gh2bp)] = null;
                Errors[nameof(frmT3201hh1bp)] = null;
                Errors[nameof(frmT3201hh2bp)] = null;
                Errors[nameof(frmT3201jj1bp)] = null;
                Errors[nameof(frmT3202de2hh)] = null;
                Errors[nameof(frmT3202ee1hh)] = null;
                Errors[nameof(frmT3202ef1hh)] = null;
                Errors[nameof(frmT3202fg1hh)] = null;
                Errors[nameof(frmT3202gg1hh)] = null;
                Errors[nameof(frmT3202gh2hh)] = null;
                Errors[nameof(frmT3202hh1hh)] = null;
                Errors[nameof(frmT3202hh2hh)] = null;
                Errors[nameof(frmT3202jj1hh)] = null;
                Errors[nameof(frmIEM)] = null;
                Errors[nameof(frmIEMfpga)] = null;
                Errors[nameof(frmR3250)] = null;
                Errors[nameof(frmIEMBpFpga)] = null;
                // With the fresh dictionary the count logged is 37: OutputFolder plus the 36
                // slots.
                Log.GetInstance().Out(string.Format("ErrorsCount[{0}]", Errors.Count), Log.Level.Debug);
            }
            catch (Exception ss) { Log.GetInstance().Out(ss.Message, Log.Level.Error);}
        }
        #endregion
        /// <summary>
        /// パラメータで識別したファイルパスを返却
        /// </summary>
        /// <param name="aParam"></param>
        /// <returns></returns>
        public string GetFileStrFromParam(string aParam)
        {
            // Maps a slot's property name, as passed from the view through the command parameter,
            // to that slot's current path; the cases use nameof, so renaming a property keeps this
            // table in step.
            switch (aParam)
            {
                case nameof(frmR5220): return frmR5220;
                case nameof(frmT5201Band1bp): return frmT5201Band1bp;
                case nameof(frmT5201Band1hh): return frmT5201Band1hh;
                case nameof(frmT5201Band2bp): return frmT5201Band2bp;
                case nameof(frmT5201Band2hh): return frmT5201Band2hh;
                case nameof(frmT5201Band3bp): return frmT5201Band3bp;
                case nameof(frmT5201Band3hh): return frmT5201Band3hh;
                case nameof(frmDR3120mcu): return frmDR3120mcu;
                case nameof(frmDR3120dsp): return frmDR3120dsp;
                case nameof(frmDR3120fpga): return frmDR3120fpga;
                case nameof(frmDT310xBand1): return frmDT310xBand1;
                case nameof(frmDT310xBand2): return frmDT310xBand2;
                case nameof(frmCHG3N): return frmCHG3N;
                case nameof(frmR3210N): return frmR3210N;
                case nameof(frmT3201de2bp): return frmT3201de2bp;
                case nameof(frmT3201ee1bp): return frmT3201ee1bp;
                case nameof(frmT3201ef1bp): return frmT3201ef1bp;
                case nameof(frmT3201fg1bp): return frmT3201fg1bp;
                case nameof(frmT3201gg1bp): return frmT3201gg1bp;
                case nameof(frmT3201gh2bp): return frmT3201gh2bp;
                case nameof(frmT3201hh1bp): return frmT3201hh1bp;
                case nameof(frmT3201hh2bp): return frmT3201hh2bp;
                case nameof(frmT3201jj1bp): return frmT3201jj1bp;
                case nameof(frmT3202de2hh): return frmT3202de2hh;
                case nameof(frmT3202ee1hh): return frmT3202ee1hh;
                case nameof(frmT3202ef1hh): return frmT3202ef1hh;
                case nameof(frmT3202fg1hh): return frmT3202fg1hh;
                case nameof(frmT3202gg1hh): return frmT3202gg1hh;
                case nameof(frmT3202gh2hh): return frmT3202gh2hh;
                case nameof(frmT3202hh1hh): return frmT3202hh1hh;
                case nameof(frmT3202hh2hh): return frmT3202hh2hh;
                case nameof(frmT3202jj1hh): return frmT3202jj1hh;
                case nameof(frmIEM): return frmIEM;
                case nameof(frmIEMfpga): return frmIEMfpga;
                case nameof(frmR3250): return frmR3250;
                case nameof(frmIEMBpFpga): return frmIEMBpFpga;

            }
            // An unknown name yields an empty string rather than null.
            return string.Empty;
        }
        /// <summary>
        /// パラメータで識別したフィルターを返却
        /// </summary>
        /// <param name="aParam"></param>
        /// <returns></returns>
        public CommonFileDialogFilter GetFilterFromParam(string aParam)
        {
	        CommonFileDialogFilter filter;
            // Every branch of the switch below, default included, reassigns the filter, so this
            // first value never reaches the caller.
            filter = new CommonFileDialogFilter("firmware", "*.*");
            switch(aParam)
            {
                // The five slots offered .mot files are exactly those MakeZip passes to
                // Mot2Bin.Conv.
                case nameof(frmR5220):
                case nameof(frmCHG3N):
                case nameof(frmDR3120mcu):
                case nameof(frmR3210N):
                case nameof(frmIEM):
                    {
                        filter = new CommonFileDialogFilter("firmware", "*.mot");
                        break;
                    }
                // Both FPGA slots list .bit files; frmIEMfpga is packed as is and frmIEMBpFpga is
                // padded by FpgaFill256 first.
                case nameof(frmIEMfpga):
                case nameof(frmIEMBpFpga):
                    {
                        filter = new CommonFileDialogFilter("firmware", "*.bit");
                        break;
                    }
                // The DR3120 DSP and FPGA slots each get their own extension, and MakeZip packs
                // both without conversion.
                case nameof(frmDR3120dsp):
                    {
                        filter = new CommonFileDialogFilter("firmware", "*.ais");
                        break;
                    }
                case nameof(frmDR3120fpga):
                    {
                        filter = new CommonFileDialogFilter("firmware", "*.bin");
                        break;
                    }
                // The remaining slots, namely the T5201/T5202 pairs, DT310x, T3201, T3202 and
                // R3250 MCU, fall here with .hex, matching their ConvHex2Bin conversion in
                // MakeZip.
                default:
                    {
                        filter = new CommonFileDialogFilter("firmware", "*.hex");
                        break;
                    }
            }
            return filter;
        }
        /// <summary>
        /// パラメータで識別した既定のファイル名を返却
        /// </summary>
        /// <param name="aParam"></param>
        /// <returns></returns>
        public string GetDefOpenFileName(string aParam)
        {
            // Returns a file-name pattern per slot built from a fixed prefix, the model, the band
            // where there is one and the part, ending in a wildcard and an extension; unknown
            // names keep *.*.
            string name = "*.*";
            switch (aParam)
            {
                // frmR5220 and frmR3210N get only an extension pattern with no model text.
                case nameof(frmR5220):
                    {
                        name = "*.mot";
                        break;
                    }
                case nameof(frmCHG3N):
                    {
                        name = "LORVEVEX-CHG3N_MCU*.mot";
                        break;
                    }
                case nameof(frmDR3120mcu):
                    {
                        name = "LORVEVEX-DR3120_MCU*.hex";
                        break;
                    }
                case nameof(frmT5201Band1bp):
                    {
                        name = "LORVEVEX-T5201-DE1-EG1-EF2_MCU*.hex";
                        break;
                    }
                case nameof(frmT5201Band1hh):
                    {
                        name = "LORVEVEX-T5202-DE1-EG1-EF2_MCU*.hex";
                        break;
                    }
                case nameof(frmT5201Band2bp):
                    {
                        name = "LORVEVEX-T5201-DE1J-EG1J_MCU*.hex";
                        break;
                    }
                case nameof(frmT5201Band2hh):
                    {
                        name = "LORVEVEX-T5202-DE1J-EG1J_MCU*.hex";
                        break;
                    }
                case nameof(frmT5201Band3bp):
                    {
                        name = "LORVEVEX-T5201-GH1_MCU*.hex";
                        break;
                    }
                case nameof(frmT5201Band3hh):
                    {
                        name = "LORVEVEX-T5202-GH1_MCU*.hex";
                        break;
                    }
                case nameof(frmDT310xBand1):
                    {
                        name = "LORVEVEX-DT310X-DE2-DE2E-EE1-EE1E-FF1-FF1E_MCU*.hex";
                        break;
                    }
                case nameof(frmDT310xBand2):
                    {
                        name = "LORVEVEX-DT310X-HH1_MCU*.hex";
                        break;
                    }
                case nameof(frmDR3120dsp):
                    {
                        name = "LORVEVEX-DR3120_DSP*.hex";
                        break;
                    }
                case nameof(frmDR3120fpga):
                    {
                        name = "LORVEVEX-DR3120_FPGA*.hex";
                        break;
                    }
                case nameof(frmR3210N):
                    {
                        name = "*.mot";
                        break;
                    }
                // The T3201 and T3202 patterns join model, band and part with underscores, whereas
                // the T5201 and DT310x patterns above join them with hyphens.
                case nameof(frmT3201de2bp):
                    {
                        name = "LORVEVEX-T3201_DE2_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3201ee1bp):
                    {
                        name = "LORVEVEX-T3201_EE1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3201ef1bp):
                    {
                        name = "LORVEVEX-T3201_EF1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3201fg1bp):
                    {
                        name = "LORVEVEX-T3201_FG1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3201gg1bp):
                    {
                        name = "LORVEVEX-T3201_GG1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3201gh2bp):
                    {
                        name = "LORVEVEX-T3201_GH1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3201hh1bp):
                    {
                        name = "LORVEVEX-T3201_HH1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3201hh2bp):
                    {
                        name = "LORVEVEX-T3201_HH2_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3201jj1bp):
                    {
                        name = "LORVEVEX-T3201_JJ1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202de2hh):
                    {
                        name = "LORVEVEX-T3202_DE2_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202ee1hh):
                    {
                        name = "LORVEVEX-T3202_EE1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202ef1hh):
                    {
                        name = "LORVEVEX-T3202_EF1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202fg1hh):
                    {
                        name = "LORVEVEX-T3202_FG1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202gg1hh):
                    {
                        name = "LORVEVEX-T3202_GG1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202gh2hh):
                    {
                        name = "LORVEVEX-T3202_GH1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202hh1hh):
                    {
                        name = "LORVEVEX-T3202_HH1_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202hh2hh):
                    {
                        name = "LORVEVEX-T3202_HH2_MCU_*.hex";
                        break;
                    }
                case nameof(frmT3202jj1hh):
                    {
                        name = "LORVEVEX-T3202_JJ1_MCU_*.hex";
                        break;
                    }
                case nameof(frmIEM):
                    {
                        name = "LORVEVEX-T3205_MCU_*.mot";
                        break;
                    }
                case nameof(frmIEMfpga):
                    {
                        name = "LORVEVEX-T3205_FPGA*.bit";
                        break;
                    }
                case nameof(frmR3250):
                    {
                        name = "LORVEVEX-R3250_MCU_*.hex";
                        break;
                    }
                case nameof(frmIEMBpFpga):
                    {
                        name = "LORVEVEX-R3250_FPGA*.bit";
                        break;
                    }
            }
            return name;
        }
        /// <summary>
        /// Assigns a chosen path to the slot named by aParam through its property setter, so
        /// validation, notifications, the command re-query and the version refresh all run; an
        /// unknown name changes nothing.
        /// </summary>
        public void SetFirmFile(string aParam, string aPath)
        {
            switch (aParam)
            {
                case nameof(frmR5220): frmR5220 = aPath; break;
                case nameof(frmT5201Band1bp): frmT5201Band1bp = aPath; break;
                case nameof(frmT5201Band1hh): frmT5201Band1hh = aPath; break;
                case nameof(frmT5201Band2bp): frmT5201Band2bp = aPath; break;
                case nameof(frmT5201Band2hh): frmT5201Band2hh = aPath; break;
                case nameof(frmT5201Band3bp): frmT5201Band3bp = aPath; break;
                case nameof(frmT5201Band3hh): frmT5201Band3hh = aPath; break;
                case nameof(frmDR3120mcu): frmDR3120mcu = aPath; break;
                case nameof(frmDR3120dsp): frmDR3120dsp = aPath; break;
                case nameof(frmDR3120fpga): frmDR3120fpga = aPath; break;
                case nameof(frmDT310xBand1): frmDT310xBand1 = aPath; break;
                case nameof(frmDT310xBand2): frmDT310xBand2 = aPath; break;
                case nameof(frmCHG3N): frmCHG3N = aPath; break;
                case nameof(frmR3210N): frmR3210N = aPath; break;
                case nameof(frmT3201de2bp): frmT3201de2bp = aPath; break;
                case nameof(frmT3201ee1bp): frmT3201ee1bp = aPath; break;
                case nameof(frmT3201ef1bp): frmT3201ef1bp = aPath; break;
                case nameof(frmT3201fg1bp): frmT3201fg1bp = aPath; break;
                case nameof(frmT3201gg1bp): frmT3201gg1bp = aPath; break;
                case nameof(frmT3201gh2bp): frmT3201gh2bp = aPath; break;
                case nameof(frmT3201hh1bp): frmT3201hh1bp = aPath; break;
                case nameof(frmT3201hh2bp): frmT3201hh2bp = aPath; break;
                case nameof(frmT3201jj1bp): frmT3201jj1bp = aPath; break;
                case nameof(frmT3202de2hh): frmT3202de2hh = aPath; break;
                case nameof(frmT3202ee1hh): frmT3202ee1hh = aPath; break;
                case nameof(frmT3202ef1hh): frmT3202ef1hh = aPath; break;
                case nameof(frmT3202fg1hh): frmT3202fg1hh = aPath; break;
                case nameof(frmT3202gg1hh): frmT3202gg1hh = aPath; break;
                case nameof(frmT3202gh2hh): frmT3202gh2hh = aPath; break;
                case nameof(frmT3202hh1hh): frmT3202hh1hh = aPath; break;
                case nameof(frmT3202hh2hh): frmT3202hh2hh = aPath; break;
                case nameof(frmT3202jj1hh): frmT3202jj1hh = aPath; break;
                case nameof(frmIEM): frmIEM = aPath; break;
                case nameof(frmIEMfpga): frmIEMfpga = aPath; break;
                case nameof(frmR3250): frmR3250 = aPath; break;
                case nameof(frmIEMBpFpga): frmIEMBpFpga = aPath; break;
            }
        }
        #region ファイル選択
        /// <summary>
        /// Created lazily on first read and then reused, so the view always binds to the same
        /// command object.
        /// </summary>
        private ListenerCommand<string> _FileSelectCommand;
        /// <summary>
        /// ファイル選択
        /// </summary>
        public ListenerCommand<string> FileSelectCommand
        {
            get
            {
                if (_FileSelectCommand == null)
                {
                    // The string parameter is the slot's property name, forwarded unchanged to
                    // FileSelect.
                    _FileSelectCommand = new ListenerCommand<string>(FileSelect, CanFileSelect);
                }
                return _FileSelectCommand;
            }
        }
        /// <summary>
        /// ファイル選択
        /// </summary>
        public bool CanFileSelect()
        {
            // File selection is never disabled.
            return true;
        }
        /// <summary>
        /// ファイル選択
        /// </summary>
        /// <param name="parameter"></param>
        public void FileSelect(string parameter)
        {
            // Logs the slot name together with the filter returned for it before the dialog opens.
            Log.GetInstance().Out(string.Format("[{0}]の[{1}]ファイルを選択開始", parameter, GetFilterFromParam(parameter)), Log.Level.Debug);
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog aDialog  = 
                new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog("firmware file");
            // The slot's current path, or an empty string when unset or unknown, is handed to the
            // dialog as its default directory.
            aDialog.DefaultDirectory = GetFileStrFromParam(parameter);
            // A single filter from GetFilterFromParam limits the listing to that slot's extension.
            aDialog.Filters.Add(GetFilterFromParam(parameter));

            // Only an OK result writes back; cancelling leaves the slot, its error entry and
            // VerStr unchanged.
            if (aDialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                SetFirmFile(parameter, aDialog.FileName);
            }
        }
        #endregion
        #region 出力先
        /// <summary>
        /// Created lazily like the other commands; its CanExecute returns true in all cases.
        /// </summary>
        private ViewModelCommand _OutFolderCommand;
        /// <summary>
        /// 出力先
        /// </summary>
        public ViewModelCommand OutFolderCommand
        {
            get
            {
                if (_OutFolderCommand == null)
                {
                    _OutFolderCommand = new ViewModelCommand(OutFolder, CanOutFolder);
                }
                return _OutFolderCommand;
            }
        }
        /// <summary>
        /// 出力先
        /// </summary>
        public bool CanOutFolder()
        {
            return true;
        }
        /// <summary>
        /// 出力先選択
        /// </summary>
        public void OutFolder()
        {
            // The picker opens at the current OutputFolder.
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog aDialog =
    new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog("OutputFolder");
            aDialog.DefaultDirectory = OutputFolder;
            // Folder-picker mode makes FileName return the chosen folder path.
            aDialog.IsFolderPicker = true;

            if (aDialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                // Assigning through the setter revalidates emptiness and re-queries
                // MakeZipCommand; the new folder is persisted only by a successful MakeZip.
                OutputFolder = aDialog.FileName;
            
            }
        }
        #endregion
        #region zip作成
        /// <summary>
        /// Each slot, tab index, VerStr and OutputFolder setter calls RaiseCanExecuteChanged on
        /// this command when it runs, so its getter is also reached from those setters.
        /// </summary>
        private ListenerCommand<string> _MakeZipCommand;
        /// <summary>
        /// zip作成
        /// </summary>
        public ListenerCommand<string> MakeZipCommand
        {
            get
            {
                if (_MakeZipCommand == null)
                {
                    // Pairs MakeZip with CanMakeZip, which decides from OutputFolder, VerStr, the
                    // tab indexes, the slot paths and Errors.
                    _MakeZipCommand = new ListenerCommand<string>(MakeZip, CanMakeZip);
                }
                return _MakeZipCommand;
            }
        }
    
        /// <summary>
        /// zip作成
        /// </summary>
        public bool CanMakeZip()
        {
            // Any exception, such as a null VerStr before Initialize or a slot key missing from
            // Errors, is logged below and turned into false.
            try
            {
                // An empty output folder disables packing for every tab.
                if (string.IsNullOrEmpty(OutputFolder))
                    return false;
                // VerStr must keep its 11-character form; the 000.000.000 seed also has 11
                // characters, so this test alone does not require that a version was found.
                if (VerStr.Length != 11)
                    return false;
                switch (TabIdx)
                {
                    // Tab 0 needs its single slot filled and its error entry null.
                    case 0:
                        if (string.IsNullOrEmpty(frmR5220)) return false;
                        if (Errors[nameof(frmR5220)] != null) return false;
                        break;
                    // For tab 1 at least one member of the selected band pair must be filled, and
                    // the T5201 member's error entry is the one consulted.
                    case 1:
                        if (T5201TabIdx == 0)
                        {
                            if (string.IsNullOrEmpty(frmT5201Band1bp) && string.IsNullOrEmpty(frmT5201Band1hh))
                                return false;
                            if (Errors[nameof(frmT5201Band1bp)] != null)
                                return false;
                        }
                        else if (T5201TabIdx == 1)
                        {
                            if (string.IsNullOrEmpty(frmT5201Band2bp) && string.IsNullOrEmpty(frmT5201Band2hh))
                                return false;
                            if (Errors[nameof(frmT5201Band2bp)] != null)
                                return false;
                        }
                        else if (T5201TabIdx == 2)
                        {
                            if (string.IsNullOrEmpty(frmT5201Band3bp) && string.IsNullOrEmpty(frmT5201Band3hh))
                                return false;
                            if (Errors[nameof(frmT5201Band3bp)] != null)
                                return false;
                        }
                        break;
                    // Tab 2 applies the same emptiness test to the pairs and consults the error
                    // entry of the hh member of the selected pair.
                    case 2:
                        if (T5202TabIdx == 0)
                        {
                            if (string.IsNullOrEmpty(frmT5201Band1bp) && string.IsNullOrEmpty(frmT5201Band1hh))
                                return false;
                            if (Errors[nameof(frmT5201Band1hh)] != null)
                                return false;
                        }
                        else if (T5202TabIdx == 1)
                        {
                            if (string.IsNullOrEmpty(frmT5201Band2bp) && string.IsNullOrEmpty(frmT5201Band2hh))
                                return false;
                            if (Errors[nameof(frmT5201Band2hh)] != null)
                                return false;
                        }
                        else if (T5202TabIdx == 2)
                        {
                            if (string.IsNullOrEmpty(frmT5201Band3bp) && string.IsNullOrEmpty(frmT5201Band3hh))
                                return false;
                            if (Errors[nameof(frmT5201Band3hh)] != null)
                                return false;
                        }
                        break;
                    // Tab 3 needs at least one of the three DR3120 slots filled and no error in
                    // any of them; an empty optional slot has a null entry, so it does not block.
                    case 3:
                        if (string.IsNullOrEmpty(frmDR3120mcu) && string.IsNullOrEmpty(frmDR3120dsp) && string.IsNullOrEmpty(frmDR3120fpga))
                            return false;
                        if (Errors[nameof(frmDR3120mcu)] != null)
                            return false;
                        if (Errors[nameof(frmDR3120dsp)] != null)
                            return false;
                        if (Errors[nameof(frmDR3120fpga)] != null) 
                            return false;
                        break;
                    // Tab 4 checks only the band selected by DT310xTabIdx, which must be filled
                    // and free of errors.
                    case 4:
                        if (DT310xTabIdx == 0)
                        {
                            if (string.IsNullOrEmpty(frmDT310xBand1))
                                return false;
                            if (Errors[nameof(frmDT310xBand1)] != null)
                                return false;
                        }
                        else if (DT310xTabIdx == 1)
                        {
                            if (string.IsNullOrEmpty(frmDT310xBand2)) 
                                return false;
                            if (Errors[nameof(frmDT310xBand2)] != null)
                                return false;
                        }
                        break;
                    // Tabs 5 and 6 each require their one slot filled and valid.
                    case 5:
                        if (string.IsNullOrEmpty(frmCHG3N))
                            return false;
                        if (Errors[nameof(frmCHG3N)] != null)
                            return false;
                        break;
                    case 6:
                        if (string.IsNullOrEmpty(frmR3210N))
                            return false;
                        if (Errors[nameof(frmR3210N)] != null)
                            return false;
                        break;
                    // Tab 7 requires the slot chosen by T3201TabIdx filled and valid; for example
                    // with sub-tab 2 an empty frmT3201ef1bp returns false. A sub-tab index outside
                    // 0 to 8 adds no condition.
                    case 7:
                        if (T3201TabIdx == 0)
                        {
                            if (string.IsNullOrEmpty(frmT3201de2bp))
                                return false;
                            if (Errors[nameof(frmT3201de2bp)] != null)
                                return false;
                        }
                        else if (T3201TabIdx == 1)
                        {
                            if (string.IsNullOrEmpty(frmT3201ee1bp))
                                return false;
                            if (Errors[nameof(frmT3201ee1bp)] != null)
                                return false;
                        }
                        else if (T3201TabIdx == 2)
                        {
                            if (string.IsNullOrEmpty(frmT3201ef1bp))
                                return false;
                            if (Errors[nameof(frmT3201ef1bp)] != null)
                                return false;
                        }
                        else if (T3201TabIdx == 3)
                        {
                            if (string.IsNullOrEmpty(frmT3201fg1bp))
                                return false;
                            if (Errors[nameof(frmT3201fg1bp)] != null)
                                return false;
                        }
                        else if (T3201TabIdx == 4)
                        {

                            if (string.IsNullOrEmpty(frmT3201gg1bp))
                                return false; if (Errors[nameof(frmT3201gg1bp)] != null)
                                return false;
                        }
                        else if (T3201TabIdx == 5)
                        {
                            if (string.IsNullOrEmpty(frmT3201gh2bp))
                                return false;
                            if (Errors[nameof(frmT3201gh2bp)] != null)
                                return false;
                        }
                        else if (T3201TabIdx == 6)
                        {
                            if (string.IsNullOrEmpty(frmT3201hh1bp))
                                return false;
                            if (Errors[nameof(frmT3201hh1bp)] != null)
                                return false;
                        }
                        else if (T3201TabIdx == 7)
                        {
                            if (string.IsNullOrEmpty(frmT3201hh2bp))
                                return false;
                            if (Errors[nameof(frmT3201hh2bp)] != null)
                                return false;
                        }
                        else if (T3201TabIdx == 8)
                        {
                            if (string.IsNullOrEmpty(frmT3201jj1bp))
                                return false;
                            if (Errors[nameof(frmT3201jj1bp)] != null)
                                return false;
                        }
                        break;
                    // Tab 8 applies the same rule to the T3202 slot chosen by T3202TabIdx.
                    case 8:
                        if (T3202TabIdx == 0)
                        {
                            if (string.IsNullOrEmpty(frmT3202de2hh))
                                return false;
                            if (Errors[nameof(frmT3202de2hh)] != null)
                                return false;
                        }
                        else if (T3202TabIdx == 1)
                        {
                            if (string.IsNullOrEmpty(frmT3202ee1hh))
                                return false;
                            if (Errors[nameof(frmT3202ee1hh)] != null)
                                return false;
                        }
                        else if (T3202TabIdx == 2)
                        {
                            if (string.IsNullOrEmpty(frmT3202ef1hh))
                                return false; 
                            if (Errors[nameof(frmT3202ef1hh)] != null)
                                return false;
                        }
                        else if (T3202TabIdx == 3)
                        {
                            if (string.IsNullOrEmpty(frmT3202fg1hh))
                                return false;
                            if (Errors[nameof(frmT3202fg1hh)] != null)
                                return false;
                        }
                        else if (T3202TabIdx == 4)
                        {
                            if (string.IsNullOrEmpty(frmT3202gg1hh))
                                return false;
                            if (Errors[nameof(frmT3202gg1hh)] != null)
                                return false;
                        }
                        else if (T3202TabIdx == 5)
                        {
                            if (string.IsNullOrEmpty(frmT3202gh2hh))
                                return false;
                            if (Errors[nameof(frmT3202gh2hh)] != null)
                                return false;
                        }
                        else if (T3202TabIdx == 6)
                        {
                            if (string.IsNullOrEmpty(frmT3202hh1hh))
                                return false;
                            if (Errors[nameof(frmT3202hh1hh)] != null)
                                return false;
                        }
                        else if (T3202TabIdx == 7)
                        {
                            if (string.IsNullOrEmpty(frmT3202hh2hh))
                                return false;
                            if (Errors[nameof(frmT3202hh2hh)] != null)
                                return false;
                        }
                        else if (T3202TabIdx == 8)
                        {
                            if (string.IsNullOrEmpty(frmT3202jj1hh))
                                return false;
                            if (Errors[nameof(frmT3202jj1hh)] != null)
                                return false;
                        }
                        break;
                    // Tab 9 needs at least one of its two slots filled, and both error entries
                    // must be null.
                    case 9:
                        if (string.IsNullOrEmpty(frmIEM) && string.IsNullOrEmpty(frmIEMfpga))
                            return false;
                        if (Errors[nameof(frmIEM)] != null)
                            return false;
                        if (Errors[nameof(frmIEMfpga)] != null)
                            return false;
                        break;
                    // Tab 10 follows the tab 9 rule and also logs which entry blocked the command.
                    case 10:
                        if (string.IsNullOrEmpty(frmR3250) && string.IsNullOrEmpty(frmIEMBpFpga))
                            return false;
                        if (Errors[nameof(frmR3250)] != null)
                        {
                            // GetValue(0) reads the first message; setters store one-element
                            // arrays, so it is the only one.
                            Log.GetInstance().Out(string.Format("MakeZipDisable理由 frmR3250[{0}]", Errors[nameof(frmR3250)].GetValue(0)), Log.Level.Debug);
                            return false;
                        }
                        if (Errors[nameof(frmIEMBpFpga)] != null)
                        {
                            Log.GetInstance().Out(string.Format("MakeZipDisable理由 frmIEMBpFpga[{0}]", Errors[nameof(frmIEMBpFpga)].GetValue(0)), Log.Level.Debug);
                            return false;
                        }
                        break;
                    // A TabIdx outside 0 to 10 disables the command and is logged.
                    default:
                        Log.GetInstance().Out(string.Format("CanMakeZip TAB error[{0}]", TabIdx), Log.Level.Debug);
                        return false;
                }
                return true;
            }
            catch (Exception zm) { Log.GetInstance().Out(string.Format("CanMakeZip Exceptin[{0}]", zm.Message), Log.Level.Error); }
            // Reached only after an exception was caught above.
            return false;
        }
        /// <summary>
        /// hexからbin作成
        /// </summary>
        /// <param name="aPicHex"></param>
        /// <returns></returns>
        public string ConvHex2Bin(string aPicHex)
        {
            // Converts a hex firmware file into a binary copy in the user's temp folder using the
            // PicHex library and returns the new path, which MakeZip adds to the archive.
            string conPath = string.Empty;
            try
            {
                // No value passes from the import to MakeBinFile, so the binary written depends on
                // state the import leaves in the static FileAccess class; the two calls must stay
                // paired and in this order.
                PicHex.PicHexLib.FileAccess.ImportP24HEXFile(aPicHex);
                // The output name is the input file name with .hex replaced case-sensitively by
                // .bin, appended to GetTempPath, which ends with a separator; C:\fw\A_MCU.hex
                // becomes <temp>\A_MCU.bin.
                conPath = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(aPicHex).Replace(".hex", ".bin");
                PicHex.PicHexLib.FileAccess.MakeBinFile(conPath, 65536u);
                Log.GetInstance().Out(string.Format("TX転送用バイナリファイル作成終了{0}", conPath), Log.Level.Debug);
                // The temp path is recorded in the DelFileList held by the Gloval singleton.
                Gloval.GetInstance().DelFileList.Add(conPath);
                // Returned only when both library calls succeeded; a failure is logged and
                // rethrown as a new Exception prefixed with ConvHex2Bin, which MakeZip catches and
                // shows, and since conversions run before the archive is opened no zip has been
                // created at that point.
                return conPath;
            }
            catch (Exception cv) { Log.GetInstance().Out(string.Format("ConvHex2Bin Exceptin[{0}]", cv.Message), Log.Level.Error); throw new Exception("ConvHex2Bin" + cv.Message); }
        }
        /// <summary>
        /// Extracts an option token from a file name: split on underscores, require at least three
        /// parts, split the second part on hyphens and return the second piece. For P_Q-R_S.hex the
        /// parts are P, Q-R and S.hex, so R is returned; P_Q_S.hex has no hyphen in Q and yields an
        /// empty string.
        /// </summary>
        public string GetMpTpOptionStr(string aFullPath)
        {
            string retstr = string.Empty;
            try
            {
                // Only the file name is split, so underscores in folder names do not count.
                string[] split = Path.GetFileName(aFullPath).Split('_');
                // Fewer than three underscore parts, as in P_Q-R.hex with two, gives no option.
                if (split.Length < 3)
                {
                    return string.Empty;
                }
                string[] kai = split[1].Split('-');
                if (kai.Length < 2)
                {
                    return string.Empty;
                }
                // Only the second hyphen piece is returned; in P_Q-R-T_S.hex the T is dropped.
                return kai[1];
            }
            catch (Exception fn) { Log.GetInstance().Out(string.Format("GetMpTpOptionStr Exceptin[{0}]", fn.Message), Log.Level.Error); }
            // Reached after a caught exception, for example from a null path, and the empty result
            // adds no option to the zip name.
            return retstr;
        }
        /// <summary>
        /// zip作成
        /// </summary>
        /// <param name="parameter"></param>
        public void MakeZip(string parameter)
        {
            // Builds the archive for the active tab in three stages: choose the model name, band
            // suffix, option token and list of files (converting where needed), compose the zip
            // path from them and VerStr, then write the zip, its SHA-256 file and the saved
            // folder. An exception at any stage ends in an error dialog, and the folder setting is
            // saved only when all stages finished.
            try
            {
                string firmStr = string.Empty;
                string bandStr = string.Empty;
                string optionStr = string.Empty;
                // Paths to pack: converted files live in the temp folder, unconverted ones are
                // referenced where they are, and empty entries are skipped when writing.
                List<string> addList = new List<string>();
                // The tab and sub-tab choices follow the same mapping that CanMakeZip checked
                // before enabling the command.
                switch (TabIdx)
                {
                    case 0:
                        {
                            firmStr = "R5220";
                            // Mot2Bin.Conv's returned path is packed; its second argument is false
                            // for R5220 and DR3120 and true for CHG3N, R3210N and T3205.
                            addList.Add(Mot2Bin.Conv(frmR5220, false));
                            // The option token is taken from the original file name, not from the
                            // converted one.
                            optionStr = GetMpTpOptionStr(frmR5220);
                            break;
                        }
                    // T5201 packs the bp member of the selected band pair; the band text becomes
                    // the -band part of the zip name.
                    case 1:
                        {
                            firmStr = "T5201";
                            if (T5201TabIdx == 0)
                            {
                                bandStr = "DE1-EG1-EF2";
                                // An empty bp slot adds nothing, yet the option lookup below still
                                // runs and returns empty for it.
                                if (!string.IsNullOrEmpty(frmT5201Band1bp))
                                {
                                    addList.Add(ConvHex2Bin(frmT5201Band1bp));
                                }
                                optionStr = GetMpTpOptionStr(frmT5201Band1bp);
                            }
                            else if (T5201TabIdx == 1)
                            {
                                bandStr = "DE1J-EG1J";
                                if (!string.IsNullOrEmpty(frmT5201Band2bp))
                                {
                                    addList.Add(ConvHex2Bin(frmT5201Band2bp));
                                }
                                optionStr = GetMpTpOptionStr(frmT5201Band2bp);
                            }
                            else if (T5201TabIdx == 2)
                            {
                                bandStr = "GH1";
                                if (!string.IsNullOrEmpty(frmT5201Band3bp))
                                {
                                    addList.Add(ConvHex2Bin(frmT5201Band3bp));
                                }
                                optionStr = GetMpTpOptionStr(frmT5201Band3bp);
                            }
                            break;
                        }
                    // T5202 packs the hh member of each pair under the same band names.
                    case 2:
                        {
                            firmStr = "T5202";
                            if (T5202TabIdx == 0)
                            {
                                bandStr = "DE1-EG1-EF2";
                                if (!string.IsNullOrEmpty(frmT5201Band1hh))
                                {
                                    addList.Add(ConvHex2Bin(frmT5201Band1hh));
                                }
                                optionStr = GetMpTpOptionStr(frmT5201Band1hh);
                            }
                            else if (T5202TabIdx == 1)
                            {
                                bandStr = "DE1J-EG1J";
                                if (!string.IsNullOrEmpty(frmT5201Band2hh))
                                {
                                    addList.Add(ConvHex2Bin(frmT5201Band2hh));
                                }
                                optionStr = GetMpTpOptionStr(frmT5201Band2hh);
                            }
                            else if (T5202TabIdx == 2)
                            {
                                bandStr = "GH1";
                                if (!string.IsNullOrEmpty(frmT5201Band3hh))
                                {
                                    addList.Add(ConvHex2Bin(frmT5201Band3hh));
                                }
                                optionStr = GetMpTpOptionStr(frmT5201Band3hh);
                            }
                            break;
                        }
                    // DR3120 has no band; each filled slot is packed and its option token
                    // appended, so the tokens R and R from two files give RR in the zip name.
                    case 3:
                        {
                            firmStr = "DR3120";
                            if (!string.IsNullOrEmpty(frmDR3120mcu))
                            {
                                addList.Add(Mot2Bin.Conv(frmDR3120mcu, false));
                                optionStr += GetMpTpOptionStr(frmDR3120mcu);
                            }
                            if (!string.IsNullOrEmpty(frmDR3120dsp))
                            {
                                // The DSP and FPGA files go into the archive as they are, without
                                // conversion.
                                addList.Add(frmDR3120dsp);
                                optionStr += GetMpTpOptionStr(frmDR3120dsp);
                            }
                            if (!string.IsNullOrEmpty(frmDR3120fpga))
                            {
                                addList.Add(frmDR3120fpga);
                                optionStr += GetMpTpOptionStr(frmDR3120fpga);
                            }
                            break;
                        }
                    // DT310x packs only the selected band; CanMakeZip requires that slot to be
                    // filled, and this branch converts it with no emptiness test.
                    case 4:
                        {
                            firmStr = "DT3101-DT3102";
                            if (DT310xTabIdx == 0)
                            {
                                bandStr = "DE2-DE2E-EE1-EE1E-FF1-FF1E";
                                addList.Add(ConvHex2Bin(frmDT310xBand1));
                                optionStr = GetMpTpOptionStr(frmDT310xBand1);
                            }
                            else if (DT310xTabIdx == 1)
                            {
                                bandStr = "HH1";
                                addList.Add(ConvHex2Bin(frmDT310xBand2));
                                optionStr = GetMpTpOptionStr(frmDT310xBand2);
                            }
                            break;
                        }
                    case 5:
                        {
                            firmStr = "CHG3N";
                            // The model name switches to CHG4N when that text occurs in the file
                            // name at index 1 or later; IndexOf returns 0 for a match at the very
                            // start, which the strict comparison does not accept.
                            if (0 < Path.GetFileName(frmCHG3N).IndexOf("CHG4N"))
                            {
                                firmStr = "CHG4N";
                            }
                            addList.Add(Mot2Bin.Conv(frmCHG3N, true));
                            optionStr = GetMpTpOptionStr(frmCHG3N);
                            break;
                        }
                    case 6:
                        {
                            firmStr = "R3210N";
                            addList.Add(Mot2Bin.Conv(frmR3210N, true));
                            optionStr = GetMpTpOptionStr(frmR3210N);
                            break;
                        }
                    // T3201 picks one slot by T3201TabIdx; DE2, EF1 and FG1 gain a C in the band
                    // suffix while IsATGC is set, matching the names their setters required.
                    case 7:
                        {
                            firmStr = "T3201";
                            if (T3201TabIdx == 0)
                            {
                                bandStr = "DE2";
                                if (IsATGC)
                                    bandStr = "DE2C";
                                if (!string.IsNullOrEmpty(frmT3201de2bp))
                                    addList.Add(ConvHex2Bin(frmT3201de2bp));
                                optionStr = GetMpTpOptionStr(frmT3201de2bp);
                            }
                            else if (T3201TabIdx == 1)
                            {
                                bandStr = "EE1";
                                if (!string.IsNullOrEmpty(frmT3201ee1bp))
                                    addList.Add(ConvHex2Bin(frmT3201ee1bp));
                                optionStr = GetMpTpOptionStr(frmT3201ee1bp);
                            }
                            else if (T3201TabIdx == 2)
                            {
                                bandStr = "EF1";
                                if (IsATGC)
                                    bandStr = "EF1C";
                                if (!string.IsNullOrEmpty(frmT3201ef1bp))
                                    addList.Add(ConvHex2Bin(frmT3201ef1bp));
                                optionStr = GetMpTpOptionStr(frmT3201ef1bp);
                            }
                            else if (T3201TabIdx == 3)
                            {
                                bandStr = "FG1";
                                if (IsATGC)
                                    bandStr = "FG1C";
                                if (!string.IsNullOrEmpty(frmT3201fg1bp))
                                    addList.Add(ConvHex2Bin(frmT3201fg1bp));
                                optionStr = GetMpTpOptionStr(frmT3201fg1bp);
                            }
                            else if (T3201TabIdx == 4)
                            {
                                bandStr = "GG1";
                                if (!string.IsNullOrEmpty(frmT3201gg1bp))
                                    addList.Add(ConvHex2Bin(frmT3201gg1bp));
                                optionStr = GetMpTpOptionStr(frmT3201gg1bp);
                            }
                            else if (T3201TabIdx == 5)
                            {
                                bandStr = "GH2";
                                if (!string.IsNullOrEmpty(frmT3201gh2bp))
                                    addList.Add(ConvHex2Bin(frmT3201gh2bp));
                                optionStr = GetMpTpOptionStr(frmT3201gh2bp);
                            }
                            else if (T3201TabIdx == 6)
                            {
                                bandStr = "HH1";
                                if (!string.IsNullOrEmpty(frmT3201hh1bp))
                                    addList.Add(ConvHex2Bin(frmT3201hh1bp));
                                optionStr = GetMpTpOptionStr(frmT3201hh1bp);
                            }
                            else if (T3201TabIdx == 7)
                            {
                                bandStr = "HH2";
                                if (!string.IsNullOrEmpty(frmT3201hh2bp))
                                    addList.Add(ConvHex2Bin(frmT3201hh2bp));
                                optionStr = GetMpTpOptionStr(frmT3201hh2bp);
                            }
                            else if (T3201TabIdx == 8)
                            {
                                bandStr = "JJ1";
                                if (!string.IsNullOrEmpty(frmT3201jj1bp))
                                    addList.Add(ConvHex2Bin(frmT3201jj1bp));
                                optionStr = GetMpTpOptionStr(frmT3201jj1bp);
                            }
                            break;
                        }
                    // T3202 follows the same selection and suffix rules with its own slots.
                    case 8:
                        {
                            firmStr = "T3202";
                            if (T3202TabIdx == 0)
                            {
                                bandStr = "DE2";
                                if (IsATGC)
                                    bandStr = "DE2C";
                                if (!string.IsNullOrEmpty(frmT3202de2hh))
                                    addList.Add(ConvHex2Bin(frmT3202de2hh));
                                optionStr = GetMpTpOptionStr(frmT3202de2hh);

                            }
                            else if (T3202TabIdx == 1)
                            {
                                bandStr = "EE1";
                                if (!string.IsNullOrEmpty(frmT3202ee1hh))
                                    addList.Add(ConvHex2Bin(frmT3202ee1hh));
                                optionStr = GetMpTpOptionStr(frmT3202ee1hh);
                            }
                            else if (T3202TabIdx == 2)
                            {
                                bandStr = "EF1";
                                if (IsATGC)
                                    bandStr = "EF1C";
                                if (!string.IsNullOrEmpty(frmT3202ef1hh))
                                    addList.Add(ConvHex2Bin(frmT3202ef1hh));
                                optionStr = GetMpTpOptionStr(frmT3202ef1hh);

                            }
                            else if (T3202TabIdx == 3)
                            {
                                bandStr = "FG1";
                                if (IsATGC)
                                    bandStr = "FG1C";
                                if (!string.IsNullOrEmpty(frmT3202fg1hh))
                                    addList.Add(ConvHex2Bin(frmT3202fg1hh));
                                optionStr = GetMpTpOptionStr(frmT3202fg1hh);
                            }
                            else if (T3202TabIdx == 4)
                            {
                                bandStr = "GG1";
                                if (!string.IsNullOrEmpty(frmT3202gg1hh))
                                    addList.Add(ConvHex2Bin(frmT3202gg1hh));
                                optionStr = GetMpTpOptionStr(frmT3202gg1hh);
                            }
                            else if (T3202TabIdx == 5)
                            {
                                bandStr = "GH2";
                                if (!string.IsNullOrEmpty(frmT3202gh2hh))
                                    addList.Add(ConvHex2Bin(frmT3202gh2hh));
                                optionStr = GetMpTpOptionStr(frmT3202gh2hh);
                            }
                            else if (T3202TabIdx == 6)
                            {
                                bandStr = "HH1";
                                if (!string.IsNullOrEmpty(frmT3202hh1hh))
                                    addList.Add(ConvHex2Bin(frmT3202hh1hh));
                                optionStr = GetMpTpOptionStr(frmT3202hh1hh);
                            }
                            else if (T3202TabIdx == 7)
                            {
                                bandStr = "HH2";
                                if (!string.IsNullOrEmpty(frmT3202hh2hh))
                                    addList.Add(ConvHex2Bin(frmT3202hh2hh));
                                optionStr = GetMpTpOptionStr(frmT3202hh2hh);
                            }
                            else if (T3202TabIdx == 8)
                            {
                                bandStr = "JJ1";
                                if (!string.IsNullOrEmpty(frmT3202jj1hh))
                                    addList.Add(ConvHex2Bin(frmT3202jj1hh));
                                optionStr = GetMpTpOptionStr(frmT3202jj1hh);
                            }
                            break;
                        }
                    // T3205 packs the converted MCU image and the raw FPGA file; the FPGA token is
                    // appended, so with no MCU file the option comes from the FPGA name alone.
                    case 9:
                        {
                            firmStr = "T3205";
                            if (!string.IsNullOrEmpty(frmIEM))
                            {
                                addList.Add(Mot2Bin.Conv(frmIEM, true));
                                optionStr = GetMpTpOptionStr(frmIEM);
                            }
                            if (!string.IsNullOrEmpty(frmIEMfpga))
                            {
                                addList.Add(frmIEMfpga);
                                optionStr += GetMpTpOptionStr(frmIEMfpga);
                            }
                            break;
                        }
                    // R3250 converts its MCU hex file and packs a padded temp copy of its FPGA
                    // file in place of the original.
                    case 10:
                        {
                            firmStr = "R3250";
                            if (!string.IsNullOrEmpty(frmR3250))
                            {
                                addList.Add(ConvHex2Bin(frmR3250));
                                optionStr = GetMpTpOptionStr(frmR3250);
                            }
                            if (!string.IsNullOrEmpty(frmIEMBpFpga))
                            {
                                string fillfile = FpgaFill256(frmIEMBpFpga);
                                addList.Add(fillfile);
                                optionStr += GetMpTpOptionStr(frmIEMBpFpga);
                            }
                            break;
                        }
                    // Any other tab gives the model name NONE and an empty file list.
                    default: firmStr = "NONE"; break;
                }
                // The hyphen is added only when a band exists, so models without bands get no
                // stray separator.
                if (!string.IsNullOrEmpty(bandStr))
                {
                    bandStr = "-" + bandStr;
                }
                string zipPath = string.Empty;
                // With C:\out, model T3201, band -EE1, no option and version 001.002.003 the name
                // is C:\out\<prefix>-T3201-EE1_001.002.003.zip; an option R makes it
                // <prefix>-T3201-EE1-R_001.002.003.zip.
                if (string.IsNullOrEmpty(optionStr))
                {
                    zipPath = string.Format("{0}\\LORVEVEX-{1}{2}_{3}.zip",
                        OutputFolder,
                        firmStr,
                        bandStr,
                        VerStr);
                }
                else
                {
                    zipPath = string.Format("{0}\\LORVEVEX-{1}{2}-{3}_{4}.zip",
                        OutputFolder,
                        firmStr,
                        bandStr,
                        optionStr,
                        VerStr);
                }
                Log.GetInstance().Out(string.Format("MakeStart[{0}]", zipPath), Log.Level.Debug);
                // A missing output directory is created; only when it already exists can an old
                // zip of the same name be there, and that one is deleted because ZipFile.Open in
                // Create mode refuses to overwrite an existing file.
                if (!Directory.Exists(Path.GetDirectoryName(zipPath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
                }
                else if (File.Exists(zipPath)){
                    Log.GetInstance().Out(string.Format("すでに存在するZIPを削除[{0}", zipPath), Log.Level.Debug);
                    File.Delete(zipPath);
                }
                // Disposing the archive at the end of this block writes the central directory, so
                // the file is complete before it is hashed below.
                using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    // An entry named / is added first, ahead of the firmware files.
                    archive.CreateEntry("/");
                    foreach (string item in addList)
                    {
                        // Empty entries in the list are skipped rather than passed to
                        // CreateEntryFromFile.
                        if (!string.IsNullOrEmpty(item))
                        {
                            // Entries use only the file name, so the archive is flat; a
                            // ConvHex2Bin output keeps the input's base name with .bin.
                            ZipFileExtensions.CreateEntryFromFile(archive, item, Path.GetFileName(item));
                            Log.GetInstance().Out(string.Format("ZipAdd[{0}]", item), Log.Level.Debug);
                        }
                    }
                }
                // The finished zip path is published on Gloval.VmInstance.TargetZipFile.
                VeldaLix.Models.Gloval.VmInstance.TargetZipFile = zipPath;
                using (FileStream fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
                {
                    // The hash covers the complete zip bytes, read after the archive was closed.
                    byte[] checksum = System.Security.Cryptography.SHA256.Create().ComputeHash(fs);
                    // BitConverter gives upper-case hex pairs joined by hyphens; removing the
                    // hyphens and lowering gives 64 lowercase hex characters for the 32-byte
                    // SHA-256 digest.
                    string str = BitConverter.ToString(checksum).Replace("-", "").ToLower();
                    Log.GetInstance().Out("SHA256:" + str, Log.Level.Info);
                    // The checksum file sits beside the zip with .sha256 replacing .zip and is
                    // overwritten, not appended, on each run.
                    using (StreamWriter aStreamWriter = new StreamWriter(zipPath.Replace(".zip", ".sha256"), false))
                    {
                        aStreamWriter.WriteLine(str);
                    }
                }
                // The success dialog and the settings save happen only when no earlier step threw.
                Gloval.GetInstance().MsgModalInfo("Success");
                // The folder is remembered so the next Initialize starts there.
                VeldaLix.Properties.Settings.Default.ZipOutPath = OutputFolder;
                VeldaLix.Properties.Settings.Default.Save();
            }
            
            catch (Exception ex){
                // Conversion, I/O and hashing failures all end here as a modal error showing the
                // exception message; nothing written so far is removed here.
                string msg = string.Format("MakeZip Exception[{0}]", ex.Message);
                Gloval.GetInstance().MsgModalErr(msg);
            }
        }
        /// <summary>
        /// FPGA作成時に256byte境界であわせる必要があるための変換
        /// </summary>
        /// <param name="aPath"></param>
        /// <returns></returns>
        public string FpgaFill256(string aPath)
        {
            // Copies an FPGA file into the temp folder under the same name, padded with 0xFF bytes
            // up to the next multiple of 256, and returns the copy's path; a length that already
            // is a multiple is copied unpadded. Errors are logged and rethrown with a FpgaFill256
            // prefix for MakeZip to report.
            try
            {
                string name = Path.GetFileName(aPath);
                // The destination keeps only the file name, so two sources with the same name map
                // to one temp file.
                string dest = Path.Combine(System.IO.Path.GetTempPath(), name);
                // An earlier copy is removed first; FileMode.Create below would truncate it
                // anyway.
                if (File.Exists(dest))
                {

                    File.Delete(dest);
                }
                long lenfiller = 0;
                byte[] buf;
                // This stream is opened only to create or truncate the destination and is closed
                // before File.WriteAllBytes writes the padded contents.
                using (new FileStream(dest, FileMode.Create, FileAccess.Write))
                {
                    // FileShare.ReadWrite lets the source be read even while another process holds
                    // it open for writing.
                    using (FileStream source = File.Open(aPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // Padding is (256 - len % 256) % 256: a 1000-byte file has remainder 232,
                        // gains 24 bytes and becomes 1024; a 512-byte file has remainder 0, and
                        // the outer % 256 turns 256 into 0 so nothing is added.
                        lenfiller = source.Length + ((256 - (source.Length % 256)) % 256);
                        Log.GetInstance().Out(string.Format("ZipSize[{0}]->[{1}]([{2}])",
                            source.Length, lenfiller, (source.Length % 256)),Log.Level.Debug);
                        // The whole padded image is held in memory at once.
                        buf = new byte[lenfiller];
                        // Pre-filling with 0xFF makes every byte past the source data a padding
                        // byte once the read below fills the front.
                        for (int a = 0; a < lenfiller; a++)
                            buf[a] = 0xFF;
                        // The source is read into the front of the buffer in one call asking for
                        // its full length.
                        source.Read(buf, 0, (int)source.Length);
                    }
                }
                // WriteAllBytes replaces whatever the stream above created with the padded image.
                File.WriteAllBytes(dest, buf);
                // Logs len%256, which is 0 for each padded length.
                Log.GetInstance().Out(string.Format("len%256[{0}]", lenfiller % 256), Log.Level.Debug);
                Log.GetInstance().Out(string.Format("Fill256[{0}][{1}]",
                    aPath, dest), Log.Level.Debug);
                // The returned temp path is what MakeZip packs in place of the original FPGA file.
                return dest;
            }
            catch (Exception gx) { Log.GetInstance().Out(string.Format("FpgaFill256 Exceptin[{0}]", gx.Message), Log.Level.Error); throw new Exception("FpgaFill256" + gx.Message); }
        }
        #endregion
    }
}
