/*
 * Holds the application's shared state in one instance reached through GetInstance: the current
 * device's IP address, band and model, the firmware package's version and band, mode flags, two
 * view models and a list of temporary files. Its helper methods check firmware file names, map
 * model names to short codes, turn dotted versions into numbers, read the band out of a firmware
 * file name and decide whether a device band may take a firmware band. The message methods queue
 * dialogs onto the UI thread. Dispose releases the view models and deletes the temporary files
 * that Mot2Bin.Conv registers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using VeldaLix.ViewModels;

namespace VeldaLix.Models
{
    public class Gloval:IDisposable
    {
        /// <summary>
        /// Created eagerly when the class is first used. Together with the private constructor,
        /// this makes GetInstance hand every caller this same object, so every instance field below
        /// is process-wide state.
        /// </summary>
        private static Gloval _Instance = new Gloval();
        public Window MainWindowInstance;
        /// <summary>
        /// Static, unlike the other members, so it is reached through the type itself rather than
        /// through GetInstance.
        /// </summary>
        public static MainWindowViewModel VmInstance;
        /// <summary>
        /// Temporary files to remove in Dispose. Mot2Bin.Conv adds each .bin path it writes, so
        /// entries may repeat or may already be gone from disk.
        /// </summary>
        public List<String> DelFileList = new List<String>();
        /// <summary>
        /// Public lock object for callers to synchronize on; nothing in this class locks on it.
        /// </summary>
        public Object dataLock = new Object();
        /// <summary>
        /// Both view models live as long as the singleton and are disposed in Dispose(bool).
        /// </summary>
        public LocateWindowViewModel LocateWindowViewModel = new LocateWindowViewModel();
        public ZipMakeViewModel ZipMakeViewModel = new ZipMakeViewModel();

        public static Gloval GetInstance()
        {
            return _Instance;
        }

        private Gloval()
        {
            DelFileList.Clear();
        }

        private String _IpAddress;
        public String IpAddress
        {
            get { return _IpAddress; }
            set
            {
                if (_IpAddress == value) return;
                _IpAddress = value;
            }
        }

        private String _BandCode;
        public String BandCode
        {
            get { return _BandCode; }
            set
            {
                if (_BandCode == value) return;
                // The logged value is the one being replaced. Assigning the value already held
                // neither logs nor stores anything.
                Log.GetInstance().Out(String.Format("BandCode[{0}]", _BandCode), Log.Level.Debug);
                _BandCode = value;
            }
        }

        private String _ModelName;
        public String ModelName
        {
            get { return _ModelName; }
            set
            {
                if (_ModelName == value) return;
                Log.GetInstance().Out(String.Format("ModelName[{0}]", _ModelName), Log.Level.Debug);
                _ModelName = value;
            }
        }

        private bool _isIEM;
        public bool isIEM
        {
            get { return _isIEM; }
            set
            {
                if (_isIEM == value) return;
                Log.GetInstance().Out(String.Format("_isIEM[{0}]", _isIEM), Log.Level.Debug);
                _isIEM = value;
            }
        }


        private String _ZipVerion;
        public String ZipVerion
        {
            get { return _ZipVerion; }
            set
            {
                if (_ZipVerion == value) return;
                _ZipVerion = value;

            }
        }

        private String _ZipBand;
        public String ZipBand
        {
            get { return _ZipBand; }
            set
            {
                if (_ZipBand == value) return;
                _ZipBand = value;
            }
        }

        private String _FactBandStr;
        public String FactBandStr
        {
            get { return _FactBandStr; }
            set {
                // Every assignment clears IsSendOKBand, even one that repeats the same string, so
                // any earlier band confirmation recorded there is dropped.
                _FactBandStr = value;
                IsSendOKBand = false;
            }
        }

        private String _ErrReasonMsg;
        public String ErrReasonMsg
        {
            get { return _ErrReasonMsg; }
            set
            {
                if (_ErrReasonMsg == value)
                {
                    return;
                }
                _ErrReasonMsg = value;
            }
        }

        private bool _IsExistArgZip;
        public bool IsExistArgZip
        {
            get { return _IsExistArgZip; }
            set
            {
                _IsExistArgZip = value;
            }
        }

        private bool _IsRescueFlg;
        public bool IsRescueFlg
        {
            get { return _IsRescueFlg; }
            set
            {
                _IsRescueFlg = value;
            }
        }

        private Byte _UpdateBit;
        public Byte UpdateBit
        {
            get { return _UpdateBit; }
            set
            {
                _UpdateBit = value;
            }
        }

        /// <summary>
        /// Only the FactBandStr setter touches this flag in this class, and it only sets it to
        /// false.
        /// </summary>
        public bool IsSendOKBand = false;

        /// <summary>
        /// Does work only on the disposing path. It disposes both view models, then deletes each
        /// listed temporary file that still exists. Paths that are already gone are skipped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                LocateWindowViewModel.Dispose();
                ZipMakeViewModel.Dispose();

                foreach (String path in DelFileList)
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
            }
        }
        /// <summary>
        /// Runs the disposing path and tells the garbage collector not to call a finalizer for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checks a firmware path mostly by its name. The steps run in a fixed order, and the first
        /// failure logs and returns false. A null or empty path returns IsNullOK and skips every
        /// other check. chkExsit false skips only the disk lookup, so a name can be checked before
        /// the file exists.
        /// </summary>
        public bool FileNameCheck(string aPath, bool IsNullOK = false, bool chkExsit = true)
        {
            if (String.IsNullOrEmpty(aPath))
            {
                if (!IsNullOK)
                {
                    Log.GetInstance().Out(String.Format("FileNameCheck [{0}]はNULL", aPath), Log.Level.Debug);
                    return false;
                }
                return true;
            }
            if (chkExsit)
            {
                if (!File.Exists(aPath))
                {
                    Log.GetInstance().Out(String.Format("FileNameCheck：not exist error [{0}]", aPath), Log.Level.Debug);
                    return false;
                }
            }
            // The extension is upper-cased before it is compared, so .mot and .MOT both pass. Any
            // extension outside the listed set fails.
            String ext = System.IO.Path.GetExtension(aPath);
            if (ext.ToUpper() != ".BIN"
                && ext.ToUpper() != ".MOT"
                && ext.ToUpper() != ".AIS"
                && ext.ToUpper() != ".BIN"
                && ext.ToUpper() != ".HEX"
                && ext.ToUpper() != ".BIT")
            {
                Log.GetInstance().Out(String.Format("FileNameCheck：extension error [{0}]", ext), Log.Level.Debug);
                return false;
            }
            // The version tail must be 11 characters with dots at indexes 3 and 7, and what
            // remains after removing the dots must parse as an int. For example, 001.002.003
            // leaves 001002003, which parses to 1002003.
            string vstr = CMD.Right(System.IO.Path.GetFileNameWithoutExtension(aPath), 11);
            if (vstr.Length < 11 || vstr[3] != '.')
            {
                Log.GetInstance().Out(String.Format("FileNameCheck [{0}]verに「.」なし", aPath), Log.Level.Debug);
                return false;
            }
            if (vstr[7] != '.')
            {
                Log.GetInstance().Out(String.Format("FileNameCheck [{0}]verに「.」なし", aPath), Log.Level.Debug);
                return false;
            }
            string num = vstr.Replace(".", "");
            int verInt;
            if (!int.TryParse(num, out verInt))
            {
                Log.GetInstance().Out(String.Format("FileNameCheck [{0}]verが数字に変換できない", aPath), Log.Level.Debug);
                return false;
            }
            // The whole file name, extension included, must split on '_' into exactly three parts.
            // For example, A_B_001.002.003.bin passes, while A_001.002.003.bin gives two parts and
            // fails.
            String[] words = System.IO.Path.GetFileName(aPath).Split('_');
            if (words.Length != 3)
            {
                Log.GetInstance().Out(String.Format("FileNameCheck：デリミタが３以外 [{0}]", aPath), Log.Level.Debug);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a model name to a two-letter code using substring tests taken in order, so the
        /// first matching branch wins. For example, XX-DT3102 gives hh. An R3250 name also needs
        /// MCU or FPGA to give im or if, and MCU is tested first when both appear. A name matching
        /// nothing gives mc. aModel must not be null, because IndexOf is called on it.
        /// </summary>
        public String GetTwoWord(String aModel)
        {
            String ret = String.Empty;
            if (0 <= aModel.IndexOf("T5201") || 0 <= aModel.IndexOf("DT3101") || 0 <= aModel.IndexOf("T3201"))
            {
                ret = "bp";
            }
            else if (0 <= aModel.IndexOf("T5202") || 0 <= aModel.IndexOf("DT3102") || 0 <= aModel.IndexOf("T3202"))
            {
                ret = "hh";
            }
            else if (0 <= aModel.IndexOf("R3250") && 0 <= aModel.IndexOf("MCU"))//[MCU]を含む
            {
                ret = "im";
            }
            else if (0 <= aModel.IndexOf("R3250") && 0 <= aModel.IndexOf("FPGA"))//FPGA
            {
                ret = "if";
            }
            else if (0 <= aModel.IndexOf("DT310X"))
            {
                Log.GetInstance().Out(String.Format("GetTwoWord 想定外のMODELNAME([{0}]) ret[{1}]", aModel, ret), Log.Level.Debug);
                ret = "bp";
            }
            else
            {
                ret = "mc";
            }
            Log.GetInstance().Out(String.Format("GetTwoWord([{0}]) ret[{1}]", aModel, ret), Log.Level.Debug);
            return ret;
        }
        public UInt32 GetVerInt(String aVer)
        {
            UInt32 ret = 0;
            // Deletes the dots and parses the rest as one number, so 1.02.003 becomes 102003.
            // Segment widths are kept as written: 1.10 gives 110 while 2.0 gives 20. When parsing
            // fails, TryParse leaves 0, so 0 also stands for unreadable input.
            String ver = aVer.Replace(".", "");
            ver = ver.Trim();
            UInt32.TryParse(ver, out ret);
            Log.GetInstance().Out(String.Format("GetVerInt[{0}]→[{1}]", aVer, ret), Log.Level.Debug);
            return ret;
        }
        /// <summary>
        /// FWファイルから帯域型式を取り出す。
        /// </summary>
        /// <param name="aFilePath"></param>
        /// <returns></returns>
        public String GetBandFromFile(String aFilePath)
        {
            // The band comes from the part before the first '_', split on '-'. From
            // FW-T5201-DE1_x.bin the parts are FW, T5201 and DE1, and DE1 is returned; the same
            // position serves T3201 and T3202. When DT3102 is the third part, the band is the
            // fourth, as in A-B-DT3102-HH1_x. Any other shape returns an empty string.
            String aFileName = System.IO.Path.GetFileNameWithoutExtension(aFilePath);
            String[] words = aFileName.Split('_');
            if (words.Length < 2) { return String.Empty; }
            String[] pfList = words[0].Split('-');
            if (pfList.Length < 3) { return String.Empty; }
            if (pfList[1] == "T5201" || pfList[1] == "T5202")
            {
                return pfList[2];
            }

            if (pfList[1] == "T3201" || pfList[1] == "T3202")
            {
                return pfList[2];
            }


            if (pfList.Length > 3 && pfList[2] == "DT3102")
            {
                return pfList[3];
            }

            return String.Empty;
        }
        /// <summary>
        /// 機器の帯域とFWの帯域の組み合わせが書き込み可能か判定する。
        /// </summary>
        /// <param name="aRxBand"></param>
        /// <param name="aZipBand"></param>
        /// <returns></returns>
        public bool IsOkBand(String aRxBand, String aZipBand)
        {
            // Spaces and colons are removed from both bands before any comparison, so D:E 1 and
            // DE1 count as the same band.
            String aRxBandTrim = aRxBand.Replace(" ", "");
            String aZipBandTrim = aZipBand.Replace(" ", "");
            aRxBandTrim = aRxBandTrim.Replace(":", "");
            aZipBandTrim = aZipBandTrim.Replace(":", "");

            // With the IsTxBandNoGard setting on, every pair is accepted, ahead of all other
            // checks.
            if (Properties.Settings.Default.IsTxBandNoGard)
            {
                Log.GetInstance().Out(
                    String.Format("IsTxNoGard[{0}]オプションによりTXのガードなし", Properties.Settings.Default.IsTxBandNoGard)
                    , Log.Level.Debug);
                return true;
            }

            // Identical bands pass. A device that reports no band accepts any firmware band.
            if (aRxBandTrim == aZipBandTrim) { return true; }
            if (String.IsNullOrEmpty(aRxBandTrim))
            {
                return true;
            }
            // Besides their own band, DG1 and DF1 devices accept DE1, EG1 and EF2 firmware. Every
            // other pairing is logged as an error and rejected.
            if (aRxBandTrim == "DG1" || aRxBandTrim == "DF1")
            {
                if (aZipBandTrim == "DE1")
                {
                    return true;
                }
                if (aZipBandTrim == "EG1")
                {
                    return true;
                }
                if (aZipBandTrim == "EF2")
                {
                    return true;
                }
                Log.GetInstance().Out(String.Format("aRxBandTrim[{0}] aZipBandTrim[{1}] is Disable", aRxBandTrim, aZipBandTrim), Log.Level.Error);
                return false;
            }
            // Besides its own band, DG1J accepts only DE1J and EG1J firmware.
            if (aRxBandTrim == "DG1J")
            {
                if (aZipBandTrim == "DE1J")
                {
                    return true;
                }
                if (aZipBandTrim == "EG1J")
                {
                    return true;
                }
                Log.GetInstance().Out(String.Format("aRxBandTrim[{0}] aZipBandTrim[{1}] is Disable", aRxBandTrim, aZipBandTrim), Log.Level.Error);
                return false;
            }
            // Uses containment rather than equality: any device band containing HH1 accepts any
            // firmware band containing HH1.
            if (0 <= aRxBandTrim.IndexOf("HH1"))
            {
                if (0 <= aZipBandTrim.IndexOf("HH1"))
                {
                    return true;
                }
                Log.GetInstance().Out(String.Format("HH1 aRxBandTrim[{0}] aZipBandTrim[{1}] is Disable", aRxBandTrim, aZipBandTrim), Log.Level.Error);
                return false;
            }
            if (
                (aRxBandTrim == "DE2")
                || (aRxBandTrim == "EE1")
                || (aRxBandTrim == "FF1")
                || (aRxBandTrim == "DE2E")
                || (aRxBandTrim == "EE1E")
                || (aRxBandTrim == "FF1E")
                )
            {
                // Substring test: a DE2E device accepts DE2 or DE2E firmware, but a DE2 device
                // does not accept DE2E. Firmware of no band is not accepted.
                if (aZipBandTrim.Length > 0 && 0 <= aRxBandTrim.IndexOf(aZipBandTrim))//[DE2][DE2E]どちらもOKだけど、[DE2]にDE2Eは含まれない。
                {
                    return true;
                }
                Log.GetInstance().Out(String.Format("aRxBandTrim[{0}] aZipBandTrim[{1}] is Disable", aRxBandTrim, aZipBandTrim), Log.Level.Error);
                return false;
            }

            // A device band outside every group above is rejected unless it matched the firmware
            // band exactly.
            Log.GetInstance().Out(String.Format("IsOkBand err[{0}][{1}]", aRxBandTrim, aZipBandTrim), Log.Level.Error);
            Log.GetInstance().Out(String.Format("IsOkBand aRxBand[{0}]aZipBand[{1}] is chk Disable", aRxBandTrim, aZipBand), Log.Level.Debug);
            return false;
        }

        public bool IsFixIP()
        {
            // Fixed IP applies in rescue mode, or when the TechOption setting contains FixIP
            // anywhere in its text.
            if (IsRescueFlg) { return true; }
            if (0 <= VeldaLix.Properties.Settings.Default.TechOption.IndexOf("FixIP")) { return true; }
            return false;
        }

        public void MsgModalInfo(String a_str)
        {
            // BeginInvoke queues the dialog on the WPF dispatcher and returns at once. It can
            // therefore be called from worker threads, and the caller never waits for the user to
            // press OK.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageBox.Show(MainWindowInstance, a_str, "LORVEVEX Update Wizard", MessageBoxButton.OK, MessageBoxImage.Information);
            }));
        }
        public void MsgModalQ(String a_str)
        {
            // Shown the same queued way with a question icon. It offers only an OK button, and no
            // answer reaches the caller.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageBox.Show(MainWindowInstance, a_str, "LORVEVEX Update Wizard", MessageBoxButton.OK, MessageBoxImage.Question);
            }));
        }
        public void MsgModalErr(String a_str)
        {
            // The error is logged at once, before the dialog is queued, so the log has it even
            // though the dialog appears later.
            Log.GetInstance().Out("ErrDlg:" + a_str, Log.Level.Error);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageBox.Show(MainWindowInstance, a_str, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }));
        }
    }
}
