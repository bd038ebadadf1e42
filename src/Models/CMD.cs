using System.Linq;
using System.Text;

namespace VeldaLix.Models
{
    /// <summary>
    /// Command buffers that TcpControl sends through PortModel.SyncSend, in the wire format of
    /// FWData: the 19-byte header "ccccc S 0000 00 NC ", the parameters, then " \r". The Set
    /// methods fill the parameters of the shared buffers before they are sent.
    /// </summary>
    public static class CMD
    {
        // モード問い合わせ(54byteの応答)
        public static readonly byte[] CMD_GETMODE = Encoding.ASCII.GetBytes("gvern O 0000 00 NC \r");
        // TX進捗問い合わせ
        public static readonly byte[] CMD_TXPERCENT = Encoding.ASCII.GetBytes("rtxpc O 0000 00 NC \r");
        // ファクトリーバンド問い合わせ(wrbncで書いたバンドを読む)
        public static readonly byte[] CMD_GET_FACT_BAND_REQ = Encoding.ASCII.GetBytes("rdbnc O 0000 00 NC \r");
        // モード設定 m:モード bb:アップデートビット(16進2桁)
        public static readonly byte[] CMD_SETMODE = Encoding.ASCII.GetBytes("setmd S 0000 00 NC 0,00 \r");
        // ターゲット設定(wlfts 104byte)
        public static byte[] CMD_MCU_TARGET_SET;
        // データ転送(wlfds)
        public static byte[] CMD_MCU_DATA_SEND = new byte[0];

        // Index of the mode digit and of the two update-bit digits in CMD_SETMODE.
        private const int SETMODE_MODE_IDX = FWData.TCP_LEN_CMD_HED;
        private const int SETMODE_BIT_IDX = FWData.TCP_LEN_CMD_HED + 2;

        private static string mKind = "mc";
        private static string mTargetVer = new string(' ', FWData.TCP_LEN_VER_STR);
        private static string mTargetBand = string.Empty;
        private static byte[] mTotalSize = Encoding.ASCII.GetBytes("00000000");
        private static byte[] mCrc = Encoding.ASCII.GetBytes("00000000");

        static CMD()
        {
            MakeTargetSet();
        }

        /// <summary>
        /// Last len characters of str, or str itself when it is not longer than len.
        /// </summary>
        public static string Right(string str, int len)
        {
            if (str.Length <= len)
            {
                return str;
            }
            return str.Substring(str.Length - len);
        }

        public static void SetMode(byte mode)
        {
            CMD_SETMODE[SETMODE_MODE_IDX] = (byte)('0' + mode);
        }

        public static void SetUpdateBit(byte bit)
        {
            Encoding.ASCII.GetBytes(bit.ToString("X2"), 0, 2, CMD_SETMODE, SETMODE_BIT_IDX);
        }

        /// <summary>
        /// Two-letter target (mc, bp, hh, im, if) from Gloval.GetTwoWord.
        /// </summary>
        public static void SetKind(string kind)
        {
            mKind = kind;
            MakeTargetSet();
        }

        /// <summary>
        /// 11-character version plus a space.
        /// </summary>
        public static void SetTargetVer(string ver)
        {
            mTargetVer = ver;
            MakeTargetSet();
        }

        /// <summary>
        /// 4-character band, for example "DE2 ".
        /// </summary>
        public static void SetTargetBand(string band)
        {
            mTargetBand = band;
            MakeTargetSet();
        }

        /// <summary>
        /// Total size and CRC, each as 8 hex ASCII digits from CRC32.CalcFile.
        /// </summary>
        public static void SetTargetSet(byte[] size, byte[] crc)
        {
            mTotalSize = size;
            mCrc = crc;
            MakeTargetSet();
        }

        /// <summary>
        /// Builds the wlfds chunk of file at offset, as FWData builds the data-send request.
        /// </summary>
        public static void SetDataSendParam(int offset, int size, byte[] file)
        {
            FWData.GetSendData(new FWDataHeaderDev(), file, file.Length, offset, size, out CMD_MCU_DATA_SEND);
        }

        private static void MakeTargetSet()
        {
            FWData.TcpTargetSet data = new FWData.TcpTargetSet();
            data.Init();
            data.prm.target = Encoding.ASCII.GetBytes(mKind);
            data.prm.SetVer(Encoding.ASCII.GetBytes(mTargetVer));
            data.prm.SetBandCode(mTargetBand);
            data.prm.total_size = mTotalSize;
            data.prm.crc = mCrc;
            data.prm.meta = Enumerable.Repeat((byte)' ', FWData.TCP_LEN_META).ToArray();
            FWData.CopyStrctToByte(data, out CMD_MCU_TARGET_SET);
        }
    }
}
