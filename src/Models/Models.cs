/*
 * Holds firmware container data and the command packets built from it. A container comes either
 * from a structured file, whose headers use a plain layout or a version-string layout, or from a
 * single raw DSP/FPGA image. Either way, SetData normalizes the headers into FWDataHeaderContainer
 * and FWDataHeaderDev, and the payloads go into dicDevData keyed by device kind. MakeCmdList then
 * turns that dictionary into begin, per-device and end lists of FWSendData, splitting each payload
 * into chunks. LogFileEz formats packets and log lines as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace VeldaLix.Models
{
    /// <summary>
    /// Normalized container header. The bool constructor sizes rel_ver at 12 bytes for the
    /// version-string layout or 4 for the plain one, and meta at 40. A bare new
    /// FWDataHeaderContainer() binds to the parameterless constructor, which leaves both arrays
    /// null.
    /// </summary>
    public class FWDataHeaderContainer
    {
        public UInt32 container_id;
        public UInt32 obj_num;
        public Byte[] rel_ver;
        public Byte[] meta;
        public FWDataHeaderContainer()
        {
        }

        public FWDataHeaderContainer(bool bverstr = true)
        {
            if (bverstr)
            {
                this.rel_ver = new Byte[12];
            }
            else
            {
                this.rel_ver = new Byte[4];
            }
            this.meta = new Byte[40];
        }
    }

    /// <summary>
    /// Holds the raw header in whichever layout was read, plus the normalized Header that the
    /// read-only properties forward to. Until SetData runs, those properties return Header's
    /// defaults.
    /// </summary>
    public class FWDataContainer
    {
        public FWData.ContainerHeaderStr HeaderOld;
        public FWData.ContainerHeaderVerStringStr HeaderVer;
        public FWDataHeaderContainer Header;
        public UInt32 container_id { get { return this.Header.container_id; } }
        public UInt32 obj_num { get { return this.Header.obj_num; } }
        public Byte[] rel_ver { get { return this.Header.rel_ver; } }
        public Byte[] meta { get { return this.Header.meta; } }

        public FWDataContainer()
        {
            this.Header = new FWDataHeaderContainer();
        }

        public FWDataContainer(bool bverstr=true)
        {
            this.Header = new FWDataHeaderContainer(bverstr);
        }

        /// <summary>
        /// The version-string layout is copied as is, while the integers of the plain layout pass
        /// through FWData.ReverseInt. The byte arrays are assigned by reference, so Header shares
        /// them with the raw struct.
        /// </summary>
        public void SetData(bool bverstr)
        {
            if (bverstr)
            {
                this.Header.container_id = this.HeaderVer.container_id;
                this.Header.obj_num = this.HeaderVer.obj_num;
                this.Header.rel_ver = this.HeaderVer.rel_ver;
                this.Header.meta = this.HeaderVer.meta;
            }
            else
            {
                this.Header.container_id = (uint)FWData.ReverseInt(this.HeaderOld.container_id);
                this.Header.obj_num = (uint)FWData.ReverseInt(this.HeaderOld.obj_num);
                this.Header.rel_ver = this.HeaderOld.rel_ver;
                this.Header.meta = this.HeaderOld.meta;
            }
        }
    }

    /// <summary>
    /// Normalized object header, sized like FWDataHeaderContainer: obj_ver is 12 or 4 bytes and
    /// meta is 40.
    /// </summary>
    public class FWDataHeaderDev
    {
        public UInt32 object_id;
        public UInt32 obj_size;
        public UInt32 crc32;
        public Byte[] obj_ver;
        public Byte[] meta;

        public FWDataHeaderDev()
        {
        }

        public FWDataHeaderDev(bool bverstr=true)
        {
            if (bverstr)
            {
                this.obj_ver = new Byte[12];
            }
            else
            {
                this.obj_ver = new Byte[4];
            }
            this.meta = new Byte[40];
        }
    }

    /// <summary>
    /// One device object: its raw header in either layout, the normalized Header, and the payload
    /// bytes in FrmData.
    /// </summary>
    public class FWDataDev
    {
        public const uint cuiDataSize = 4000000;
        public FWData.ObjectHeaderStr HeaderOld;
        public FWData.ObjectHeaderVerStringStr HeaderVer;
        public FWDataHeaderDev Header;
        public Byte[] FrmData;
        public UInt32 object_id { get { return this.Header.object_id; } }
        public UInt32 obj_size { get { return this.Header.obj_size; } }
        public UInt32 crc32 { get { return this.Header.crc32; } }
        public Byte[] obj_ver { get { return this.Header.obj_ver; } }
        public String obj_ver_str { get { return Encoding.ASCII.GetString(this.Header.obj_ver); } }
        public Byte[] meta { get { return this.Header.meta; } }

        public FWDataDev()
        {
            this.Header = new FWDataHeaderDev();
        }

        public FWDataDev(bool bverstr=true)
        {
            this.Header = new FWDataHeaderDev(bverstr);
        }

        /// <summary>
        /// Same normalization as FWDataContainer.SetData, with crc32 also passed through ReverseInt
        /// in the plain layout.
        /// </summary>
        public void SetData(bool bverstr)
        {
            if (bverstr)
            {
                this.Header.object_id = this.HeaderVer.object_id;
                this.Header.obj_size = this.HeaderVer.obj_size;
                this.Header.crc32 = this.HeaderVer.crc32;
                this.Header.obj_ver = this.HeaderVer.obj_ver;
                this.Header.meta = this.HeaderVer.meta;
            }
            else
            {
                this.Header.object_id = (uint)FWData.ReverseInt(this.HeaderOld.object_id);
                this.Header.obj_size = (uint)FWData.ReverseInt(this.HeaderOld.obj_size);
                this.Header.crc32 = (uint)FWData.ReverseInt(this.HeaderOld.crc32);
                this.Header.obj_ver = this.HeaderOld.obj_ver;
                this.Header.meta = this.HeaderOld.meta;
            }
        }
    }

    /// <summary>
    /// One command packet. SetSendData fills sendData and sendDataLen using the FWData builder
    /// chosen by cmdKind, and stores rcvto in resTOTime.
    /// </summary>
    public class FWSendData
    {
        public FWData.emCmdKind cmdKind;
        public Byte[] sendData;
        public int sendDataLen;
        public int resTOTime;
        public FWSendData()
        {
            this.cmdKind = FWData.emCmdKind.DATA_SEND;
            this.sendDataLen = this.resTOTime = 0;
        }

        public FWSendData(FWData.emCmdKind cmd_kind, int rcvto, FWDataDev devdat = null, int offset = 0,int sndSize = 0)
        {
            this.SetSendData(cmd_kind, rcvto, devdat, offset, sndSize);
        }

        public void SetSendData(FWData.emCmdKind cmd_kind, int rcvto, FWDataDev devdat = null, int offset = 0, int sndSize = 0)
        {
            this.cmdKind = cmd_kind;
            this.resTOTime = rcvto;   
            // The four kinds that need a device object return early when it is null. sendData and
            // sendDataLen are then left as they were, which is null and 0 for a new object.
            if (cmdKind == FWData.emCmdKind.DATA_SEND)
            {
                if (devdat == null)
                {
                    return;
                }
                // Builds the chunk of FrmData that starts at offset and is sndSize bytes long,
                // passing obj_size as the total.
                this.sendDataLen = FWData.GetSendData(devdat.Header, devdat.FrmData, (int)devdat.Header.obj_size, offset, sndSize, out sendData);
            }
            else if (cmdKind == FWData.emCmdKind.ZIP_FILE_VER_SET)
            {
                if (devdat == null)
                {
                    return;
                }
                this.sendDataLen = FWData.GetZipFileVerSet(devdat.Header, out sendData);
            }
            else if (cmdKind == FWData.emCmdKind.TARGET_SET)
            {
                if (devdat == null)
                {
                    return;
                }
                this.sendDataLen = FWData.GetTargetSet(devdat.Header, out sendData);
            }
            else if (cmdKind == FWData.emCmdKind.FLASH_VERIFY)
            {
                if (devdat == null)
                {
                    return;
                }
                this.sendDataLen = FWData.GetFrashVerify(devdat.Header, out sendData);
            }
            else if (cmdKind == FWData.emCmdKind.DEBUG_DUMP_FLASH)
            {
                // DEBUG_DUMP_FLASH needs no device; offset is passed on as its uint argument.
                this.sendDataLen = FWData.GetFlashDump((uint)offset, out sendData);
            }
            else
            {
                // Every other kind is built by the builder that takes no parameters.
                this.sendDataLen = FWData.GetNonParaCmd(cmd_kind, out sendData);
            }
        }
    }

    /// <summary>
    /// Contents of one firmware file plus the command lists made from it. The constructor calls
    /// both clear methods, so every collection starts non-null.
    /// </summary>
    public class FWFlData
    {
        public string FilePath;
        public string Typename;
        public FWDataContainer Header;
        public SortedDictionary<FWData.emDevKind, FWDataDev> dicDevData;
        public List<FWSendData> lsCmdBegin;
        public SortedDictionary<FWData.emDevKind, List<FWSendData>> dicCmdDevData;
        public List<FWSendData> lsCmdEnd;

        public FWFlData()
        {
            this.ClearDataList();
            this.ClearCmdList();
        }

        /// <summary>
        /// Wraps a raw image as a version-string object. The version text is encoded in shift-jis,
        /// and the CRC is seeded with uint.MaxValue and XORed with it afterwards. meta is set to 40
        /// spaces and object_id to the kind. The payload is copied, so later changes to data do not
        /// reach FrmData. On an exception the method logs and returns false, but datdev is still
        /// assigned.
        /// </summary>
        public bool GetDevData(FWData.emDevKind kd,Byte[] data,string verstring, out FWDataDev datdev)
        {
            datdev = new FWDataDev();
            try
            {
                datdev.HeaderVer = new FWData.ObjectHeaderVerStringStr();
                datdev.HeaderVer.obj_ver = Encoding.GetEncoding("shift-jis").GetBytes(verstring);
                datdev.HeaderVer.crc32 = CRC32.GetInstance().getMemCRC32(uint.MaxValue, data, (uint)data.Length) ^ uint.MaxValue;
                datdev.HeaderVer.meta = Enumerable.Repeat((Byte)0x20, 40).ToArray<byte>();
                datdev.HeaderVer.object_id = (uint)kd;
                datdev.HeaderVer.obj_size = (uint)data.Length;
                datdev.FrmData = new byte[data.Length];
                Buffer.BlockCopy(data, 0, datdev.FrmData, 0, data.Length);
                datdev.SetData(true);
                return true;

            }
            catch (Exception eErr)
            {
                Log.GetInstance().Out(String.Format("GetDevData Exception {0}", eErr.Message));
                return false;
            }
        }

        public bool ReadContainerFile(string filepath,out string err_msg)
        {
            err_msg = string.Empty;
            try
            {
                // The appended space brings an 11-character version piece to 12 characters, the
                // rel_ver size of the version-string layout.
                String verstr = CMD.Right(System.IO.Path.GetFileNameWithoutExtension(filepath), 11);
                verstr += " ";
                this.ClearDataList();
                this.FilePath = filepath;
                this.Header.HeaderVer = new FWData.ContainerHeaderVerStringStr();
                this.Header.HeaderVer.rel_ver = System.Text.Encoding.GetEncoding("shift-jis").GetBytes(verstr);
                this.Typename = Gloval.GetInstance().ModelName;
                // Only DSP, FPGA and BPFPGA file names are read as raw images. For any other name
                // no object is added and obj_num becomes 0, yet the method still returns true.
                FWData.emDevKind tergetKind = FWData.GetTergetKind(System.IO.Path.GetFileName(filepath));
                if ((tergetKind == FWData.emDevKind.DSP) ||
                    (tergetKind == FWData.emDevKind.FPGA) ||
                    (tergetKind == FWData.emDevKind.BPFPGA))
                {
                    var fs = new FileStream(filepath, FileMode.Open, FileAccess.Read);
                    // Disposing the BinaryReader also closes fs.
                    using (BinaryReader br = new BinaryReader(fs))
                    {
                        Byte[] dat = br.ReadBytes((int)fs.Length);
                        FWDataDev datdev;
                        this.GetDevData(tergetKind, dat, verstr,out datdev);
                        this.dicDevData.Add(tergetKind, datdev);
                    }
                }
                this.Header.HeaderVer.obj_num = (uint)this.dicDevData.Keys.Count;
                this.Header.SetData(true);
                return true;
            }
            catch (Exception err)
            {
                // The error text carries the exception message followed by this method's name.
                err_msg = String.Format("{0}＞＞{1}", err.Message, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }

        public static bool IsASCII(string target)
        {
            // Matches only non-empty strings made entirely of printable ASCII, from space to
            // tilde; an empty string returns false.
            return (new System.Text.RegularExpressions.Regex("^[ -~]+$")).IsMatch(target);
        }

        /// <summary>
        /// Parses one container header, then obj_num pairs of object header and payload, using the
        /// layout chosen by bverstring. tmpoffset sums the values each Read returns and is compared
        /// with the file length before each header and before each payload. A failed check returns
        /// false with err_msg empty and keeps the objects read so far. A duplicate object id makes
        /// Add throw, which is caught and reported through err_msg.
        /// </summary>
        public bool ReadContainerFile(string filepath,bool bverstring,out string err_msg)
        {
            err_msg = string.Empty;
            try
            {
                long flsize;
                int ii;
                FileInfo fi = new FileInfo(filepath);
                flsize = fi.Length;
                Item.StructuredFile tmpFs = new Item.StructuredFile();
                using (tmpFs)
                {
                    long tmpoffset = 0;
                    tmpFs.Open(filepath, FileMode.Open);
                    this.ClearDataList();
                    this.FilePath = filepath;
                    if (bverstring)
                    {
                        tmpoffset += tmpFs.Read<FWData.ContainerHeaderVerStringStr>(out this.Header.HeaderVer);
                    }
                    else
                    {
                        tmpoffset += tmpFs.Read<FWData.ContainerHeaderStr>(out this.Header.HeaderOld);
                    }
                    this.Header.SetData(bverstring);
                    for (ii = 0; ii < this.Header.obj_num; ii++)
                    {
                        if (tmpoffset > flsize)
                        {
                            return false;
                        }
                        FWDataDev tmpdat = new FWDataDev();
                        if (bverstring)
                        {
                            tmpoffset += tmpFs.Read<FWData.ObjectHeaderVerStringStr>(out tmpdat.HeaderVer);
                        }
                        else
                        {
                            tmpoffset += tmpFs.Read<FWData.ObjectHeaderStr>(out tmpdat.HeaderOld);
                        }
                        tmpdat.SetData(bverstring);

                        // Objects whose id is not an emDevKind are not stored; their payload is
                        // read past so that the next object header is read from its place.
                        if(!Enum.IsDefined(typeof(FWData.emDevKind), (int)tmpdat.Header.object_id))
                        {
                            tmpoffset += tmpFs.Read(new byte[tmpdat.Header.obj_size], 0, (int)tmpdat.Header.obj_size);
                            continue;
                        }
                        // A payload longer than the bytes left after its header ends the read
                        // before any memory is allocated for it.
                        if (tmpdat.Header.obj_size > (flsize - tmpoffset))
                        {
                            return false;
                        }
                        tmpdat.FrmData = new byte[tmpdat.Header.obj_size];
                        tmpoffset += tmpFs.Read(tmpdat.FrmData, 0, (int)tmpdat.Header.obj_size);
                        this.dicDevData.Add((FWData.emDevKind)tmpdat.Header.object_id, tmpdat);
                    }
                    return true;
                }
            }
            catch (Exception err)
            {
                err_msg = String.Format("{0}＞＞{1}", err.Message, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }

        /// <summary>
        /// New instances replace the old ones rather than being cleared, so references taken
        /// earlier keep the old data.
        /// </summary>
        public void ClearDataList()
        {
            this.FilePath = string.Empty;
            this.Header = new FWDataContainer();
            this.dicDevData = new SortedDictionary<FWData.emDevKind, FWDataDev>();
        }

        public void ClearCmdList()
        {
            this.lsCmdBegin = new List<FWSendData>();
            this.dicCmdDevData = new SortedDictionary<FWData.emDevKind, List<FWSendData>>();
            this.lsCmdEnd = new List<FWSendData>();
        }

        /// <summary>
        /// The packets are queued in this order: FLASH_W_START and GET_MODEL; then, for each device
        /// in ascending kind order, TARGET_SET, the DATA_SEND chunks and FLASH_VERIFY; and finally
        /// FLASH_W_END. An exception is logged and leaves the lists as far as they were built.
        /// </summary>
        public void MakeCmdList()
        {
            try
            {
                this.ClearCmdList();
                this.lsCmdBegin.Add(new FWSendData(FWData.emCmdKind.FLASH_W_START, 5000));
                this.lsCmdBegin.Add(new FWSendData(FWData.emCmdKind.GET_MODEL, 2000));

                foreach (KeyValuePair<FWData.emDevKind, FWDataDev> devdata in this.dicDevData)
                {
                    dicCmdDevData.Add(devdata.Key, new List<FWSendData>());   // list追加
                    FWDataDev dat = devdata.Value;
                    dicCmdDevData[devdata.Key].Add(new FWSendData(FWData.emCmdKind.TARGET_SET, 1000, dat));
                    // Example: with chunk size M and obj_size 2M + r, where 0 < r < M, chunks
                    // start at 0, M and 2M with lengths M, M and r. An obj_size of 0 gives no
                    // DATA_SEND at all.
                    for (int iTotal = 0; (iTotal < dat.Header.obj_size); iTotal += FWData.TCP_LEN_DATA_MAX)
                    {
                        int length = FWData.TCP_LEN_DATA_MAX;
                        // uint minus int is computed as long, so the difference can go negative
                        // here, and then the last chunk is cut to what remains.
                        if ((dat.Header.obj_size - (iTotal + length)) < 0)
                        {
                            length = (int)(dat.Header.obj_size - iTotal);
                        }
                        dicCmdDevData[devdata.Key].Add(new FWSendData(FWData.emCmdKind.DATA_SEND, 5000, dat, iTotal, length));
                    }
                    dicCmdDevData[devdata.Key].Add(new FWSendData(FWData.emCmdKind.FLASH_VERIFY, 40000, dat));
                }
                // FLASH_W_END is left out only when the path contains R3250_FPGA at an index above
                // zero; lsCmdEnd then stays empty.
                if (0 < this.FilePath.IndexOf("R3250_FPGA"))
                {
                    Log.GetInstance().Out(string.Format("IME-BP-FPGAなので終了IPコマンドを送らない[{0}]", this.FilePath));
                }
                else 
                {
                    Log.GetInstance().Out(String.Format("IME-BP-FPGA以外は終了IPコマンドを送る[{0}]", this.FilePath));
                    lsCmdEnd.Add(new FWSendData(FWData.emCmdKind.FLASH_W_END, 500));
                }
            }
            catch (Exception eErr)
            {
                Log.GetInstance().Out(String.Format("MakeCmdList  Exception [{0}]", eErr.Message));
            }
        }
    }

    class LogFileEz
    {
        public enum emLogKind
        {
            LOG = 0,        // [LOG］
            OPE,            // [操作］
            ERR,            // [エラー］
            EXCP,           // [例外］
            SND,            // [送信］
            RCV             // [受信］
        }

        /// <summary>
        /// Labels are padded with full-width spaces to three characters, and an unknown kind gives
        /// three blanks, so log columns line up.
        /// </summary>
        static public String getLogKindStr(emLogKind kd)
        {
            switch (kd)
            {
                case emLogKind.LOG:
                    return "ログ　";
                case emLogKind.OPE:
                    return "操作　";
                case emLogKind.ERR:
                    return "エラー";
                case emLogKind.EXCP:
                    return "例外　";
                case emLogKind.SND:
                    return "送信　";
                case emLogKind.RCV:
                    return "受信　";
                default:
                    return "　　　";
            }
        }

        static public String writeLog(emLogKind kd, string str, bool comlog = false)
        {
            // The full line is returned either way, but lines containing "wlfds" or "NAK" are not
            // passed to Log.
            String tmpstr = getLogKindStr(kd) + " " + str + System.Environment.NewLine;
            if ((tmpstr.IndexOf("wlfds") < 0) && (tmpstr.IndexOf("NAK") < 0))
            {
                Log.GetInstance().Out(tmpstr, Log.Level.Info);
            }

            return tmpstr;
        }

        /// <summary>
        /// The first five bytes are read as a command name. If mapping that name to a kind and back
        /// does not give the same text, the whole packet is dumped in hex. Otherwise the leading
        /// bytes are shown as ASCII, and the last two bytes are always shown in hex between angle
        /// brackets. dat must hold at least seven bytes.
        /// </summary>
        static public string GetSndRcvlogStr(byte[] dat, int datlen, int splen= 0)
        {
            string tmpstr = string.Empty;

            byte[] tmp = new byte[5];
            Array.Copy(dat, 0, tmp, 0, 5);
            String tgtstr = Encoding.ASCII.GetString(tmp);
            FWData.emCmdKind enumCmd = FWData.GetEnumCmdKind(tgtstr);

            if (FWData.GetCmdKind(enumCmd) != tgtstr)
            {
                return GetBinStr(dat, datlen, splen);
            }

            // By default, everything except the last two bytes is text. Example: a DATA_SEND reply
            // of 40 bytes shows bytes 0–32 as text, then bytes 33–37 as hex (40 - 33 - 2 = 5),
            // then bytes 38–39.
            int waribiki = datlen - 2;
            if ((dat[6] == FWData.TCP_SEQ_ACKNAK) || (dat[6] == FWData.TCP_SEQ_ANSWER))    // 受信
            {
                if (enumCmd == FWData.emCmdKind.DATA_SEND)
                {
                    waribiki = 33;
                }
                else if (enumCmd == FWData.emCmdKind.TARGET_SET)
                {
                    waribiki = 62;
                }
            }
            else if (enumCmd == FWData.emCmdKind.DEBUG_DUMP_FLASH)
            {
                waribiki = 26;
            }

            tmp = new byte[waribiki];
            Array.Copy(dat, 0, tmp, 0, waribiki);
            tmpstr = Encoding.ASCII.GetString(tmp);
            if (waribiki != datlen-2)
            {
                tmpstr += "<";
                tmpstr += GetBinStr(dat, datlen - waribiki - 2, splen, waribiki);
                tmpstr += ">";
            }

            tmpstr += "<";
            tmpstr += GetBinStr(dat, 2, 0, datlen-2);
            tmpstr += ">";
            return tmpstr;
        }

        /// <summary>
        /// Hex-dumps datlen bytes starting at idx, separated by '-'. When splen &gt; 0, each group
        /// of splen bytes starts a new line with its 4-digit hex offset relative to idx. Example:
        /// 01 02 03 with splen 2 gives "\r\n0000&gt;&gt;01-02\r\n0002&gt;&gt;03".
        /// </summary>
        static public string GetBinStr(byte[] dat, int datlen, int splen = 0, int idx = 0)
        {
            string tmpstr = string.Empty;
            for (int ii = idx; ii < (datlen + idx); ii++)
            {
                if ((splen > 0) && ((ii == idx) || ((ii - idx) % splen) == 0))
                {
                    tmpstr += string.Format("\r\n{0}>>", (ii - idx).ToString("X4"));
                }
                else if (ii > idx)
                {
                    tmpstr += @"-";
                }
                tmpstr += dat[ii].ToString("X2");
            }
            return tmpstr;
        }

        /// <summary>
        /// Takes the 12 characters starting at index 11 of a fixed-layout line, and returns empty
        /// unless the line is longer than 23 characters.
        /// </summary>
        static public String GetLogTimeStr(String str)
        {
            if (str.Length > 23)
            {
                return str.Substring(11, 12);
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Takes the 3 characters at index 24, and returns empty unless the line is longer than 27
        /// characters.
        /// </summary>
        static public String GetLogKindStr(String str)
        {
            if (str.Length > 27)
            {
                return str.Substring(24, 3);
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns everything from index 27 on, and returns empty unless the line is longer than 30
        /// characters.
        /// </summary>
        static public String GetLogDataStr(String str)
        {
            if (str.Length > 30)
            {
                return str.Substring(27);
            }
            else
                return string.Empty;
        }
    }
}
