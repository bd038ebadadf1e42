/*
 * Wraps one discovered device row for the detail view: it copies the row's model, address, band
 * and check number into bindable properties, relays the row's change notifications and derives a
 * subnet mask from the address. Setting ChkNum is the central action: it zeroes the other rows
 * held by the parent view model, writes the value back to the row, publishes model, address and
 * band to the Gloval singleton, and builds a window title that includes a version read from the
 * device. Identifty and GetVer each open a command port to the row's address, send one text
 * command and close it, and failures surface as modal error messages.
 */
using VeldaLix.Models;
using VeldaLix.Properties;
using Livet;
using Livet.Commands;
using Livet.EventListeners.WeakEvents;
using System;
using System.Windows;
using System.Windows.Input;

namespace VeldaLix.ViewModels
{
    public sealed class DetailWindowViewModel : ViewModel
    {

        public void Initialize()
        {
            try
            {
                Log.GetInstance().Out($"User PUSH [setting] [{m_member.IpAdrRow}]", Log.Level.Info);
            }
            catch (Exception ex) { Log.GetInstance().Out(ex.Message, Log.Level.Error); }
        }

        /// <summary>
        /// Order matters here: both fields must be set before InitializeInput, because the ChkNum
        /// setter it may trigger reads m_VMparent and m_member.
        /// </summary>
        public DetailWindowViewModel(RowMember member, LocateWindowViewModel parent)
        {
            m_member = member;
            m_VMparent = parent;    //親のビューモデル

            ChkNum = 0;

            //入力系の初期化
            this.InitializeInput();
            // Each property name the row reports is re-raised under the same name on this view
            // model. Only IpAdrRow is also copied into IpAdr; ModelName, BandCode and ChkNum keep
            // the values taken in InitializeInput.
            m_weak = new PropertyChangedWeakEventListener(member, (o, e) =>
            {
                this.RaisePropertyChanged(e.PropertyName);

                //IPアドレスの変化を通知
                if (e.PropertyName == "IpAdrRow") { this.IpAdr = member.IpAdrRow; }
            });
            // Registering the listener here releases it when this view model is disposed.
            this.CompositeDisposable.Add(m_weak);

            //169.254の場合サブネットマスク255.255.0.0
            if (0 <= this.IpAdr.IndexOf("169.254"))
            {
                Subnet = "255.255.0.0";
            }
            else
            {
                Subnet = "255.255.255.0";
            }
        }


        /// <summary>
        /// This is the row model this view model mirrors, and it is the source and target of the
        /// copied values.
        /// </summary>
        private RowMember m_member;
        /// <summary>
        /// This is the owning list view model; the ChkNum setter walks its Members to clear the
        /// other rows.
        /// </summary>
        private LocateWindowViewModel m_VMparent;
        private PropertyChangedWeakEventListener m_weak;

        #region DeleteCommand
        private ViewModelCommand m_removeCommand;

        /// <summary>
        /// 行削除コマンド
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                // The command is created on first read and reused afterward; executing it asks the
                // row to remove itself from the main collection.
                if (m_removeCommand == null)
                    m_removeCommand = new ViewModelCommand(() => {
                        m_member.RemoveThisFromMainCollection();
                    });
                return m_removeCommand;
            }
        }
        #endregion

        public void IdetifyCommand()
        {
            try
            {
                // This method only writes a debug log entry; a failure while logging is shown as a
                // modal error instead of being rethrown.
                Log.GetInstance().Out($"Detail VM IdetifyCommand Start[{m_member.IpAdrRow}]", Log.Level.Debug);
            }
            catch (Exception ex)
            {
                string errMsg = $"IdetifyCommand() Exception[{ex.Message}]";
                Gloval.GetInstance().MsgModalErr(errMsg);
            }
        }

        #region NameプロパティをISO文字で表示するプロパティ
        public string ModelName
        {
            // Unlike IpAdr and BandCode, the setter below notifies on every assignment, even when
            // the value is unchanged.
            get { return _Name; }
            set
            {
                _Name = (value);
                RaisePropertyChanged();
            }
        }
        private string _Name;
        #endregion

        /// <summary>
        /// Computes the check number a row should get by default from its model string and receive
        /// band. It returns 0 when no target ZIP file is set and 1 when the ZIP file name contains
        /// the row's own model code. It returns 2 or 3 when ZipInModel names one of two paired
        /// models and IsOkBand accepts the band, and 0 otherwise. For example, a model whose code
        /// appears in TargetZipFile returns 1 before ZipInModel is examined.
        /// </summary>
        public int DefaultChkNum(string a_Model, string a_rxband)
        {
            if (Gloval.VmInstance.TargetZipFile == null)
            {
                return 0;
            }
            else
            {
                var ziband = Gloval.GetInstance().ZipBand;
                // isOkBand is computed once up front, though only the branches returning 2 or 3
                // consult it.
                bool isOkBand = Gloval.GetInstance().IsOkBand(a_rxband, ziband);

                if (a_Model == "LORVEVEX-DR3120" )
                {
                    if( 0 <= Gloval.VmInstance.TargetZipFile.IndexOf("DR3120")){ return 1; }
                    else if (0 <= Gloval.VmInstance.TargetZipFile.IndexOf("DT310")) { return 0; }
                }
                if (a_Model == "LORVEVEX-R5220")
                {
                    if (0 <= Gloval.VmInstance.TargetZipFile.IndexOf("R5220")) { return 1; }
                    else if( 0 <= Gloval.VmInstance.ZipInModel.IndexOf("T5201"))
                    {
                        if (isOkBand) { return 2; } else { return 0;}
                    }
                    else if (0 <= Gloval.VmInstance.ZipInModel.IndexOf("T5202") )
                    {
                        if (isOkBand) { return 3; } else { return 0; }
                    }
                }
                if (a_Model == "LORVEVEX-R3210N")
                {
                    if (0 <= Gloval.VmInstance.TargetZipFile.IndexOf("R3210N")) { return 1; }
                    else if (0 <= Gloval.VmInstance.ZipInModel.IndexOf("T3201")) { if (isOkBand) { return 2; } else { return 0; } }
                    else if (0 <= Gloval.VmInstance.ZipInModel.IndexOf("T3202")) { if (isOkBand) { return 3; } else { return 0; } }
                }
                // Either of these two model strings returns 1 if the ZIP file name contains either
                // of the two codes.
                if (a_Model == "LORVEVEX-CHG3N" || a_Model == "LORVEVEX-CHG4N")
                {
                    if (0 <= Gloval.VmInstance.TargetZipFile.IndexOf("CHG3N")) { return 1; }
                    else if (0<= Gloval.VmInstance.TargetZipFile.IndexOf("CHG4N")) { return 1; }
                }
                // For this model, a ZIP name matching one of the other two codes returns 2 without
                // the band check used by the branches above.
                if (a_Model == "LORVEVEX-T3205")
                {
                    if (0 <= Gloval.VmInstance.TargetZipFile.IndexOf("T3205")) { return 1; }
                    else if (0 <= Gloval.VmInstance.TargetZipFile.IndexOf("R3250")) { return 2; }
                    else if (0 <= Gloval.VmInstance.TargetZipFile.IndexOf("T3201")) { return 2; }
                }
                // This is reached when no model branch matched, or when a matching branch found
                // none of its codes.
                return 0;
            }
        }
        #region IpAdrプロパティ
        /// <summary>
        /// The setter skips notification when the value is unchanged; the listener in the
        /// constructor keeps it in step with the row's IpAdrRow.
        /// </summary>
        public string IpAdr
        {
            get
            { return _IpAdr; }
            set
            {
                if (_IpAdr == value)
                    return;
                _IpAdr = (value);
                RaisePropertyChanged();
            }
        }
        private string _IpAdr;
        #endregion


        #region BandCodeプロパティ
        public string BandCode
        {
            get
            { return _BandCode; }
            set
            {
                if (_BandCode == value)
                    return;
                _BandCode = (value);
                RaisePropertyChanged();
            }
        }
        private string _BandCode;
        #endregion

        #region ChkNumプロパティ
        /// <summary>
        /// 0 means not selected and 1 publishes the row's own model. 2 and 3 publish a different
        /// model name derived from the row's model string, paired with this row's address, and
        /// choose which field GetVer reads.
        /// </summary>
        public int ChkNum
        {
            get
            { return _ChkNum; }
            set
            {
                // This early return also ends the mutual clearing below, since assigning 0 to a
                // row that is already 0 returns here.
                if (_ChkNum == value)
                    return;

                //他のChkNumを0にする
                for (int i = 0; i < m_VMparent.Members.Count; i++)
                {
                    // Rows are compared with this instance, so every other row in the parent's
                    // list is set to 0 before this value is stored. Each of those assignments runs
                    // this same setter on that row.
                    if (!m_VMparent.Members[i].Equals(this))
                    {
                        m_VMparent.Members[i].ChkNum = 0;
                    }
                }
                _ChkNum = (value);
                RaisePropertyChanged();

                //モデルにも値をセット
                m_member.ChkNumRow = _ChkNum;

                //Glovalにも値をセット
                if (_ChkNum == 0)
                {
                    // Clearing marks isDevChk false and empties the shared model, address and
                    // band.
                    Gloval.VmInstance.isDevChk = false;
                    Gloval.GetInstance().ModelName = string.Empty;
                    Gloval.GetInstance().IpAddress = string.Empty;
                    Gloval.GetInstance().BandCode = string.Empty;
                }
                else if (_ChkNum == 2)
                {
                    // For 2, the published name depends on which of three codes the row's model
                    // string contains, with a fixed fallback otherwise. The shared BandCode is
                    // left as it was.
                    Gloval.VmInstance.isDevChk = true;
                    if (0 <= m_member.ModelNameRow.IndexOf("R5220")){ Gloval.GetInstance().ModelName = "LORVEVEX-T5201"; }
                    else if (0 <= m_member.ModelNameRow.IndexOf("R3210N")) { Gloval.GetInstance().ModelName = "LORVEVEX-T3201"; }
                    else if (0 <= m_member.ModelNameRow.IndexOf("T3205")) { Gloval.GetInstance().ModelName = "LORVEVEX-R3250"; }
                    else { Gloval.GetInstance().ModelName = "LORVEVEX-DT3101"; }
                    Gloval.GetInstance().IpAddress = m_member.IpAdrRow;
                }
                else if (_ChkNum == 3)
                {
                    // Value 3 works like 2 but maps to the second name of each pair, and only two
                    // codes are tested before the fallback.
                    Gloval.VmInstance.isDevChk = true;
                    if (0 <= m_member.ModelNameRow.IndexOf("R5220")) { Gloval.GetInstance().ModelName = "LORVEVEX-T5202"; }
                    else if (0 <= m_member.ModelNameRow.IndexOf("R3210N")) { Gloval.GetInstance().ModelName = "LORVEVEX-T3202"; }
                    else { Gloval.GetInstance().ModelName = "LORVEVEX-DT3102"; }
                        Gloval.GetInstance().IpAddress = m_member.IpAdrRow;
                }
                else
                {
                    // Any other value, including 1, publishes the row's own model, address and
                    // band.
                    Gloval.VmInstance.isDevChk = true;
                    Gloval.GetInstance().ModelName = m_member.ModelNameRow;
                    Gloval.GetInstance().IpAddress = m_member.IpAdrRow;
                    Gloval.GetInstance().BandCode = m_member.BandCodeRow;
                }

                //ChkNumをステータスバーに表示
                if (_ChkNum == 0) { Gloval.VmInstance.SetTitle(string.Empty); }
                else
                {
                    // A non-zero value also rebuilds the title: ZipVerion comes from the ZIP file
                    // name without extension, passed through CMD.Right with 11. GetVer is then
                    // called with the current ChkNum and opens a connection to the device, so each
                    // non-zero selection does network I/O on the setter's thread.
                    Gloval.GetInstance().ZipVerion = CMD.Right(System.IO.Path.GetFileNameWithoutExtension(Gloval.VmInstance.TargetZipFile), 11);
                    // For example, a device version of 001.002.003 and a ZipVerion of X give the
                    // suffix " 001.002.003→X", which is appended to the published model name.
                    string _buf = string.Format(" {0}→{1}", GetVer( _ChkNum), Gloval.GetInstance().ZipVerion);
                    Gloval.VmInstance.SetTitle(Gloval.GetInstance().ModelName + _buf);
                }

                Log.GetInstance().Out($"user select[{Gloval.GetInstance().ModelName}]", Log.Level.Debug);
            }
        }
        private int _ChkNum;
        #endregion

        #region サブネットプロパティ
        public string Subnet
        {
            get
            { return _subnet; }
            set
            {
                // The setter notifies on every assignment, including repeats of the same mask.
                _subnet = value;
                RaisePropertyChanged();
            }
        }
        private string _subnet;
        #endregion

        #region 入力初期化
        /// <summary>
        /// 入力系初期化
        /// </summary>
        private void InitializeInput()
        {
            // Assigning ChkNum runs its full setter, so a non-zero stored value also clears other
            // rows and updates Gloval and the title during construction.
            this.ChkNum = m_member.ChkNumRow;
            this.ModelName = m_member.ModelNameRow;
            this.IpAdr = m_member.IpAdrRow;
            this.BandCode = m_member.BandCodeRow;
        }
        #endregion

        #region IdentiftyCommand
        private ListenerCommand<string> _IdentiftyCommand;

        public ListenerCommand<string> IdentiftyCommand
        {
            get
            {
                if (_IdentiftyCommand == null)
                {
                    // The command is created once on first read; CanIdentifty returns true, so the
                    // command stays enabled.
                    _IdentiftyCommand = new ListenerCommand<string>(Identifty, CanIdentifty);
                }
                return _IdentiftyCommand;
            }
        }

        public bool CanIdentifty()
        {
            return true;

        }
        #endregion

        /// <summary>
        /// Sends one identify command to the row's address, using the port and timeout from
        /// Settings; the payload differs for two model families. A failed send shows RecvStr as the
        /// error text and a failed connection shows the address. Any exception is shown as a modal
        /// error.
        /// </summary>
        public void Identifty(string parameter)
        {
            Log.GetInstance().Out($"User PUSH [Identify] [{m_member.IpAdrRow}][{m_member.ModelNameRow}]", Log.Level.Info);
            try
            {
                //cmdポートにつなぐ
                PortModel cmdport = new PortModel();
                bool isConnect = cmdport.Open(m_member.IpAdrRow, Settings.Default.Port, Settings.Default.SockTimeOut);

                if (isConnect)
                {
                    //コマンドを送る
                    string _cmdStr = @"rdflp S 0000 00 NC ,1 " + "\r";

                    //CHG3は形式が違う
                    if (0 <= this.m_member.ModelNameRow.IndexOf("CHG3N") || 0 <= this.m_member.ModelNameRow.IndexOf("CHG4N")) { _cmdStr = @"rdflp S 0000 00 NC 1,1,1 " + "\r"; }

                    bool isSendOk = cmdport.SyncSend(_cmdStr);
                    if (false == isSendOk)
                    {
                        //メッセージ表示
                        string msg = $"{cmdport.RecvStr}";
                        Gloval.GetInstance().MsgModalErr(msg);
                    }
                    // The port is closed whether or not the send succeeded.
                    cmdport.Close();
                }
                else
                {
                    //メッセージ表示
                    string msg = $"ConnectError[{m_member.IpAdrRow}]";
                    Gloval.GetInstance().MsgModalErr(msg);
                }
            }
            catch (Exception ex)
            {
                //メッセージ表示
                string msg = $"[{ex.Message}]";
                Gloval.GetInstance().MsgModalErr(msg);
            }
        }
        /// <summary>
        /// Connects to the row's address, sends a version query and picks one double-quoted field
        /// from the reply by chkidx. It takes the 5th quoted value for 2, the 6th for 3 and the 2nd
        /// otherwise. It returns 000.000.000 when nothing usable was read. An exception skips that
        /// fallback, so ver is returned as it stood, normally empty.
        /// </summary>
        public string GetVer(int chkidx)
        {
            string ver = string.Empty;
            Log.GetInstance().Out($"GetVer [{m_member.IpAdrRow}][{m_member.ModelNameRow}]", Log.Level.Info);
            //cmdポートにつなぐ
            PortModel cmdport = new PortModel();
            try
            {
                    bool isConnect = cmdport.Open(m_member.IpAdrRow, Settings.Default.Port, Settings.Default.SockTimeOut);

                    if (isConnect)
                    {
                        //コマンドを送る
                        string _cmdStr = @"gveri O 0000 00 NC " + "\r";

                        bool isSendOk = cmdport.SyncSend(_cmdStr);
                        if (false == isSendOk)
                        {
                            //メッセージ表示
                            string msg = $"{cmdport.RecvStr}";
                            Gloval.GetInstance().MsgModalErr(msg);
                        }
                        else
                        {
                            //レスポンスのChkNumによってここに入る
                            if (chkidx==2)
                            {
                                // Splitting on the quote character puts quoted contents at odd
                                // indexes. For a "A" b "B" the parts are "a ", "A", " b ", "B" and
                                // an empty tail, so rs[3] is B; likewise rs[9] and rs[11] are the
                                // 5th and 6th quoted values.
                                var rs = cmdport.RecvStr.Split(new[] { '"' });
                                ver = rs[9];
                            }
                            else if(chkidx==3)
                            {
                                var rs = cmdport.RecvStr.Split(new[] { '"' });
                                ver = rs[11];
                            }
                        else
                            {
                                var rs = cmdport.RecvStr.Split(new[] { '"' });
                                ver = rs[3];
                            }
                        }
                        cmdport.Close();
                    }
                    // This fallback also covers a failed connection or a failed send, since ver is
                    // still empty in those cases.
                    if(string.IsNullOrWhiteSpace(ver))
                {
                    ver = "000.000.000";
                }
            }
            catch (Exception ex)
            {
                // Close is called again here because the exception may come after Open succeeded.
                cmdport.Close();
                //メッセージ表示
                string msg = $"[{ex.Message}]";
                Gloval.GetInstance().MsgModalErr(msg);
            }
            return ver;
        }
    }
}
