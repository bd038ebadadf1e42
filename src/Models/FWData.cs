/*
 * Builds and parses the fixed-width ASCII messages of a flash-write exchange. Constants give each
 * field width and message length, and nested sequential Pack = 1 structs mirror those bytes. Enums
 * and their mapping methods supply the command, continuation and target codes placed in the
 * structs. A request struct's SetData sets up the shared 19-byte command header, fills the
 * parameter part and ends the message with its footer bytes. The static Get* builders wrap this,
 * and their byte-array overloads marshal the struct through CopyStrctToByte, while CopyByteToStrct
 * fills a struct from a byte array. Checksum, byte-swap, version-text and log-format helpers sit
 * beside them.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;


namespace VeldaLix.Models
{
    /// <summary>
    /// Holds no instance state: every member is a constant, a nested type or a static method, so
    /// all message building goes through the nested structs and the static Get* builders.
    /// </summary>
    public class FWData
    {
        // フラッシュ管理領域アドレス
        public const uint MNG_ADDR_TOP = 0x007F0000;                            // 管理領域先頭
        public const uint MNG_DATA_SIZE = 0x00001000;                           // 管理データサイズ
        /// <summary>
        /// Each target's management block starts MNG_DATA_SIZE (0x1000) bytes after the one before.
        /// That gives 0x7F0000 for TX_HH, 0x7F1000 for TX_BP, 0x7F2000 for DSP and 0x7F3000 for
        /// FPGA, and GetTargetMngAddr hands these out by target.
        /// </summary>
        public const uint MNG_ADDR_TX_HH = MNG_ADDR_TOP;                        // TX HH管理領域
        public const uint MNG_ADDR_TX_BP = MNG_ADDR_TOP + MNG_DATA_SIZE;        // TX BP管理領域
        public const uint MNG_ADDR_DSP = MNG_ADDR_TOP + MNG_DATA_SIZE * 2;      // DSP管理領域
        public const uint MNG_ADDR_FPGA = MNG_ADDR_TOP + MNG_DATA_SIZE * 3;     // FPGA管理領域

        // コマンド毎の長さ(パラメータなどの可変部はMAXサイズとする)
        public const int TCP_LEN_CMD = 5;	// コマンド文字列長
        public const int TCP_LEN_MODEL_ID = 4;	// MODEL-ID
        public const int TCP_LEN_UNIT_NO = 2;	// 送信元ユニット番号
        public const int TCP_LEN_CONT_KIND = 2;	// 継続種別
        public const int TCP_LEN_TERGET = 2;	// ターゲット識別
        /// <summary>
        /// Eight characters, the width of an address written with ToString("X8"), as
        /// TcpFlashDumpPrm and TcpDataEraseFlashPrm do.
        /// </summary>
        public const int TCP_LEN_DEST_INFO = 8;	// フラッシュ書き込み開始アドレス
        /// <summary>
        /// Eight characters, the width SetTotalSize fills with eight uppercase hex digits.
        /// </summary>
        public const int TCP_LEN_TOTAL_SIZE = 8;	// ターゲットフルパスサイズ
        /// <summary>
        /// Eight characters, the width SetCrc32 fills with eight uppercase hex digits.
        /// </summary>
        public const int TCP_LEN_CRC32 = 8;	// CRC32チェック値
        public const int TCP_LEN_META = 40;  // META情報
        public const int TCP_LEN_DATA_BANDCODE = 6;	// データ書き込み帯域
        /// <summary>
        /// Eight hex digits from SetOffset, so a chunk at 2048 bytes goes out as "00000800".
        /// </summary>
        public const int TCP_LEN_OFFSET = 8;    // 今回先頭からの位置
        /// <summary>
        /// Four hex digits from SetSize, so a full 1024-byte chunk goes out as "0400".
        /// </summary>
        public const int TCP_LEN_DATA_SIZE = 4; // 今回データ長
        public const int TCP_LEN_DATA_MAX = 1024;  // データサイズ最大値
        public const int TCP_LEN_DATA_CHKSUM = 2;  // データチェックサム
        public const int TCP_LEN_MODEL_NAME_STR = 16;  // 16Byte
        /// <summary>
        /// 16 + 2 = 18 bytes: the 16-character name plus the comma and the end code named in the
        /// trailing note.
        /// </summary>
        public const int TCP_LEN_MODEL_NAME = TCP_LEN_MODEL_NAME_STR + 2;   // +2BYTE(","と終端コード)
        public const int TCP_LEN_VER_STR = 12;
        /// <summary>
        /// 12 + 2 = 14 bytes. That is exactly the quoted "nnn.nnn.nnn " text built by SetVer(int,
        /// int, int, int): a quote, eleven digits and dots, a space and a closing quote.
        /// </summary>
        public const int TCP_LEN_VER = TCP_LEN_VER_STR + 2;                 // +2BYTE(","と終端コード)
        public const int TCP_LEN_MAGIC_NUMBER = 4;   // マジックナンバー
        public const int TCP_LEN_RES_KIND = 3;  // 応答種別
        public const int TCP_LEN_ERR_CODE = 2;  // エラーコード
        public const int TCP_LEN_CONTAINER_ID = 4;  // コンテナID文字列
        // 以下の長さはヘッダ、フッタ込みの長さとする(プログラムでこの長さで送信)
        public const int TCP_LEN_CMD_HED = 19;   // コマンドHEADの長さ(可変パラは除く)
        public const int TCP_LEN_CMD_FOOT = 2; // コマンドFOOTの長さ(可変パラは除く)(デリミタ+CR)
        public const int TCP_LEN_CMD_FOOT_NOPARA = 1; // コマンドFOOTの長さ(可変パラは除く)(CR)
        /// <summary>
        /// 19 + 1024 + 14 + 2 = 1059, which equals Marshal.SizeOf of TcpDataSend: a 19-byte header,
        /// the 14-byte offset/size part and the 1026-byte data_foot array. It refers to
        /// TCP_LEN_DATA_SEND_PRM_HED, declared further down, which C# constants allow.
        /// </summary>
        public const int TCP_LEN_MAX = TCP_LEN_CMD_HED + TCP_LEN_DATA_MAX + TCP_LEN_DATA_SEND_PRM_HED + TCP_LEN_CMD_FOOT; // 最大メッセージ送信長
        /// <summary>
        /// 19 + 2 = 21: a command header and the space-CR footer with no parameter part between
        /// them.
        /// </summary>
        public const int TCP_LEN_MIN = TCP_LEN_CMD_HED + TCP_LEN_CMD_FOOT; // 最小メッセージ送信長
        //ZIPファイル内バージョン設定関連
        public const int TCP_LEN_ZIP_FILE_VER_SET_PRM = TCP_LEN_VER;   // 可変部の長さ14
        /// <summary>
        /// The 14-byte quoted version sits between the 19-byte header and the 2-byte footer, in the
        /// same order as the three fields of TcpZipFileVerSet.
        /// </summary>
        public const int TCP_LEN_TZIP_FILE_VER_SET = TCP_LEN_CMD_HED + TCP_LEN_ZIP_FILE_VER_SET_PRM + TCP_LEN_CMD_FOOT; // 送信メッセージ長35
        public const int TCP_RCV_REM_ZIP_FILE_VER_SET = 16;   // 受信メッセージ残り長さ(UDPの場合は16byte固定)
        //ターゲット設定関連
        public const int TCP_LEN_TARGET_SET_PRM = TCP_LEN_TERGET + 1 +
                                                  TCP_LEN_VER + 1 +
                                                  TCP_LEN_DATA_BANDCODE + 1 +
                                                  TCP_LEN_TOTAL_SIZE + 1 +
                                                  TCP_LEN_CRC32 + 1 +
                                                  TCP_LEN_META; // 可変部の長さ
        /// <summary>
        /// The parameter part is 2+1+14+1+6+1+8+1+8+1+40 = 83, where each +1 is a comma. The whole
        /// request is therefore 19 + 83 + 2 = 104 bytes, the marshaled size of TcpTargetSet.
        /// </summary>
        public const int TCP_LEN_TARGET_SET = TCP_LEN_CMD_HED + TCP_LEN_TARGET_SET_PRM + TCP_LEN_CMD_FOOT; // 送信メッセージ長
        public const int TCP_RCV_REM_TARGET_SET = 85;   // 受信メッセージ残り長さ(UDPの場合は16byte固定)
        //データ転送関連
        public const int TCP_LEN_DATA_SEND_PRM_HED = TCP_LEN_OFFSET + 1 + TCP_LEN_DATA_SIZE + 1;
        /// <summary>
        /// 1024 data bytes plus 2, the SizeConst of TcpDataSend.data_foot. SetData uses those 2
        /// bytes for the closing space and CR right after the chunk.
        /// </summary>
        public const int TCP_LEN_DATA_SEND_REM_MAX = TCP_LEN_DATA_MAX + TCP_LEN_DATA_CHKSUM; //1024 + 2
        //ベリファイ関連
        public const int TCP_LEN_FLASH_VERIFY_SET_PRM = TCP_LEN_TERGET + 1 + TCP_LEN_TOTAL_SIZE;   // 可変部の長さ
        /// <summary>
        /// 19 + 11 + 2 = 32 bytes.
        /// </summary>
        public const int TCP_LEN_FLASH_VERIFY_SET = TCP_LEN_CMD_HED + TCP_LEN_FLASH_VERIFY_SET_PRM + TCP_LEN_CMD_FOOT; // 送信メッセージ長
        public const int TCP_RCV_REM_FLASH_VERIFY_SET = 13;   // 受信メッセージ残り長さ(UDPの場合は16byte固定)
        //フラッシュ書き換えリセット要求関連
        public const int TCP_LEN_FLASH_ENTER_RESET_PRM = TCP_LEN_MAGIC_NUMBER * 2 + 1;   // マジックナンバー+応答期待+,
        public const int TCP_LEN_FLASH_ENTER_RESET = TCP_LEN_CMD_HED + TCP_LEN_FLASH_ENTER_RESET_PRM + TCP_LEN_CMD_FOOT; // 送信メッセージ長
        public const int TCP_RCV_REM_FLASH_ENTER_RESET = 11;   // 受信メッセージ残り長さ（暫定でベリファイと同じで送信）
        //External System Infomation Output 要求コマンド
        public const int TCP_LEN_REQ_NON_PARA = TCP_LEN_CMD_HED + TCP_LEN_CMD_FOOT_NOPARA;   // 送信メッセージ長
        public const int TCP_RCV_REM_REQ_NON_PARA = TCP_LEN_CMD_FOOT_NOPARA;   // 受信メッセージ残り長さ＝フッタの長さ
        //フラッシュダンプ要求関連
        public const int TCP_LEN_FLASH_DUMP_PRM = TCP_LEN_DEST_INFO;   // 可変部の長さ
        /// <summary>
        /// 19 + 8 + 2 = 29 bytes.
        /// </summary>
        public const int TCP_LEN_FLASH_DUMP = TCP_LEN_CMD_HED + TCP_LEN_FLASH_DUMP_PRM + TCP_LEN_CMD_FOOT; // 送信メッセージ長
        public const int TCP_RCV_REM_FLASH_DUMP = 11;   // 受信メッセージ残り長さ　暫定
        /// <summary>
        /// 5 + 1 + 3 + 1 = 10: the command, a space, the three-letter ACK/NAK token and a space. An
        /// ACK adds a CR (11 bytes); a NAK adds a 2-byte error code and a 2-byte footer (14 bytes),
        /// matching TcpAck and TcpNak.
        /// </summary>
        public const int TCP_LEN_HED_ACKNAK = TCP_LEN_CMD + 1 + TCP_LEN_RES_KIND + 1; // 応答ヘッダの長さ
        public const int TCP_LEN_ACK = TCP_LEN_HED_ACKNAK + TCP_LEN_CMD_FOOT_NOPARA; // 応答メッセージ長
        public const int TCP_LEN_NAK = TCP_LEN_HED_ACKNAK + TCP_LEN_ERR_CODE + TCP_LEN_CMD_FOOT; // 応答メッセージ長
        /// <summary>
        /// 5+1+4+1+2+1+2+1 = 17, two bytes shorter than the request header because TcpAnsHed has no
        /// hand byte and no delimiter after it. The model reply is 17 + 102 + 2 = 121 bytes. The
        /// dump reply is 17 + (8 + 1024 + 1) + 2 = 1052 bytes, the marshaled size of TcpAnsDump.
        /// </summary>
        public const int TCP_LEN_ANS_HED = TCP_LEN_CMD + 1 + TCP_LEN_MODEL_ID + 1 + TCP_LEN_UNIT_NO + 1 + TCP_LEN_CONT_KIND + 1; // 応答ヘッダの長さ
        public const int TCP_LEN_ANS_MODEL_PRM = 102;   // 可変部の長さ
        public const int TCP_LEN_ANS_MODEL = TCP_LEN_ANS_HED + TCP_LEN_ANS_MODEL_PRM + TCP_LEN_CMD_FOOT; // 応答メッセージ長
        public const int TCP_LEN_ANS_DUMP_PRM = TCP_LEN_DEST_INFO + TCP_LEN_DATA_MAX + 1;   // 可変部の長さ
        public const int TCP_LEN_ANS_DUMP = TCP_LEN_ANS_HED + TCP_LEN_ANS_DUMP_PRM + TCP_LEN_CMD_FOOT; // 応答メッセージ長
        //フラッシュの管理領域
        public const int TCP_LEN_MNG_VER = 4;                       // フラッシュメタデータに含まれるVer欄
        public const int TCP_LEN_MNG_RSV = 72;                      // フラッシュメタデータに含まれる予約欄
        //共通のデリミタ
        public const byte TCP_DELIMITER = (byte)' ';       // デリミタ
        public const byte TCP_SEPARATOR = (byte)',';       // デリミタ(区切り文字のみ)
        /// <summary>
        /// The version and band-code builders put this same quote character around their text
        /// through their format strings.
        /// </summary>
        public const byte TCP_SEP_STR = (byte)'\"';       // コモンで区切られた文字列の開始、終了
        public const byte TCP_TERMINATOR = (byte)0x0d;     // ターミネータ(CR)
        /// <summary>
        /// TcpCmdHed.Init writes this byte into the hand field, and every request header built here
        /// goes through that Init.
        /// </summary>
        public const byte TCP_SEQ_ACKNAK = (byte)'S';      // ACK/NAK時のコマンド先頭1文字
        public const byte TCP_SEQ_ANSWER = (byte)'O';      // ANSWER時のコマンド先頭1文字

        /// <summary>
        /// Three bytes each, the width of TcpAckNakHed.reskind and of TCP_LEN_RES_KIND.
        /// </summary>
        public static readonly byte[] TCP_ACK_ALY = new byte[] { (byte)'A', (byte)'C', (byte)'K' };
        public static readonly byte[] TCP_NAK_ALY = new byte[] { (byte)'N', (byte)'A', (byte)'K' };

        /// <summary>
        /// ファイルヘッダー(OwData)の長さ
        /// </summary>
        public const int FWFIL_HED_LEN_REL_VER = 4;        // フルセット１リリースVer文字列
        /// <summary>
        /// The 4- and 12-byte release-version widths match the rel_ver fields of ContainerHeaderStr
        /// and ContainerHeaderVerStringStr.
        /// </summary>
        public const int FWFIL_HED_LEN_REL_VER_STRING = 12;        // フルセット１リリースVer文字列
        public const int FWFIL_HED_LEN_RESERVE = 12;        // 予約エリア1
        public const int FWFIL_HED_LEN_META = 40;        // META情報
        public const int FWFIL_HED_DEV_LEN_RESERVE = 8;        // 予約エリア1
        /// <summary>
        /// The SetVer methods of TcpZipFileVerSetPrm and TcpTargetSetPrm compare the incoming
        /// version array with this length. A 4-byte array is formatted as numbers; any other length
        /// is decoded as text.
        /// </summary>
        public const int FWFIL_HED_DEV_LEN_OBJ_VER = 4;        // 各デバイスVer文字列
        public const int FWFIL_HED_DEV_LEN_OBJ_VER_STRING = 12;        // 各デバイスVer文字列
        public const int FWFIL_HED_DEV_LEN_META = 40;        // META情報

        // コマンド種別
        public enum emCmdKind
        {
            /// <summary>
            /// Each member maps to a five-letter command string through GetCmdKind and back through
            /// GetEnumCmdKind. Only that string, never the member's number, goes into a header.
            /// </summary>
            FLASH_RESET = 0,    //0x0000:フラッシュ書き換えリセット要求
            FLASH_W_START,      //0x0001:フラッシュ書き込み開始要求
            GET_MODEL,          //0x0002:モデル情報問い合わせ要求
            ZIP_FILE_VER_SET,   //0x0003:ZIPファイル内パージョン設定
            TARGET_SET,         //0x0004:ターゲット設定要求
            DATA_SEND,          //0x0005:データ転送要求
            FLASH_VERIFY,       //0x0006:フラッシュ書き込みベリファイ要求
            FLASH_W_END,        //0x0007:フラッシュ書き込み終了要求
            FLASH_ERASE,        //0x0008:フラッシュ消去要求
            FLASH_WRITE_DATA,   //0x0009:フラッシュデータ書込要求
            DEBUG_DUMP_FLASH,   //0x000a:ダンプ要求（フラッシュアドレス指定）(wlddf)
            DEBUG_DUMP_MAN,     //0x000b:ダンプ要求（マネージメントアドレス指定）(wlddm)
            DEBUG_CONTINUE,     //0x000c:継続要求(wlddc)
            DEBUG_ECHO,         //0x000d:エコーバック要求(wldde)
        }

        // 送信先の定義(上位4バイトがメインCPU識別子、下位4バイトがサブCPU識別子)
        public enum emDevKind
        {
            /// <summary>
            /// Header object_id values are cast straight to this enum. ToString(emDevKind) turns a
            /// member into the two-letter target code, and an object_id matching no member becomes
            /// two spaces in the message.
            /// </summary>
            DSP         = 0x00010000,   //送受信ボードメインCPU
            FPGA        = 0x00020000,   //送受信ボードサブCPU & 信号処理装置ボードサブCPU
            TX_HH       = 0x00030000,   //治療ヘッド
            TX_BP       = 0x00040000,   //医療機器制御ボード
            RX_MCU      = 0x00050000,   //受信ボード
            BPFPGA      = 0x00060000,   //信号処理装置ボードメインCPU
        }

        //フラッシュのサイズ種別定義
        public enum emEraseFlashMode
        {
            /// <summary>
            /// SetMode sends the member's integer as one ASCII digit, so SECTER goes out as '0',
            /// SIZE32K as '1' and SIZE64K as '2'.
            /// </summary>
            SECTER = 0,         // セクタ単位消去
            SIZE32K,            // 32K分消去
            SIZE64K,            // 64K分消去
        }

        // メッセージ継続種別
        public enum emMsgCont
        {
            /// <summary>
            /// GetSendData picks the member from the chunk's position in the image.
            /// ToString(emMsgCont) then writes it as NC, CS, CM or CE into the header's two-byte
            /// cont field.
            /// </summary>
            NO_CONTINUE = 0,    // 非継続
            CONTINUE_START,     // 継続先頭
            CONTINUE_MID,       // 継続途中
            CONTINUE_END        // 継続最終
        }


        /// <summary>
        /// 共通の構造体の長さ
        /// </summary>
        // コマンドヘッダの定義(5+1+1+1+4+1+2+1+2+1)
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpCmdHed
        {
            /// <summary>
            /// Marshals to 19 bytes. After Init(DATA_SEND, NO_CONTINUE) the bytes read "wlfds S
            /// 0000 00 NC " with a trailing space. The marshaler needs cmd, model_id, unit_no and
            /// cont to hold at least their SizeConst lengths, and Init fills each of them to
            /// exactly that length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] cmd;      // コマンド文字列
            public byte dlm0;       // デリミタ
            public byte hand;       // ACK/NAK時は'S'、ANSWER時は'O'
            public byte dlm1;       // デリミタ
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] model_id; // モデルID
            public byte dlm2;       // デリミタ
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] unit_no;  // 送信元ユニット番号
            public byte dlm3;       // デリミタ
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] cont;     // 継続種別
            public byte dlm4;       // デリミタ

            /// <summary>
            /// Sets every field, so a zero-initialized header is complete after this one call. The
            /// default arguments describe a single, unsplit data chunk.
            /// </summary>
            public void Init(
                emCmdKind cmdKind = emCmdKind.DATA_SEND,                                            // コマンド種別
                emMsgCont msgKind = emMsgCont.NO_CONTINUE                                           // 継続種別
                )
            {
                SetCmd(cmdKind);                                                                    // コマンド種別設定
                SetMsgCont(msgKind);                                                                // 継続種別設定
                // model_id and unit_no are fixed strings of exactly 4 and 2 ASCII digits, their
                // SizeConst widths.
                this.model_id = Encoding.UTF8.GetBytes("0000");                                     // モデル種別設定(0固定)
                this.unit_no = Encoding.UTF8.GetBytes("00");                                        // モデル識別設定(0固定)
                this.dlm0 = this.dlm1 = this.dlm2 = this.dlm3 = this.dlm4 = TCP_DELIMITER;   // デリミタ固定(スペース)
                this.hand = TCP_SEQ_ACKNAK;                                                         // 'S'固定
            }
            /// <summary>
            /// GetCmdKind returns five characters for every input, including its five-space
            /// fallback, so cmd always fills its 5-byte slot.
            /// </summary>
            public void SetCmd(emCmdKind cmdKind) { this.cmd = Encoding.UTF8.GetBytes(GetCmdKind(cmdKind)); }           // コマンド種別設定
            /// <summary>
            /// ToString(emMsgCont) returns two characters for every input, so cont always fills its
            /// 2-byte slot.
            /// </summary>
            public void SetMsgCont(emMsgCont msgKind) { this.cont = Encoding.UTF8.GetBytes(FWData.ToString(msgKind)); }        // 継続種別設定
        };

        // コマンドフッタ(共通部)の定義(1+1)
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpCmdFoot
        {
            /// <summary>
            /// These two bytes, a space and then a CR, close every fixed-size request here except
            /// TcpReqNonPara and TcpDataSend.
            /// </summary>
            public byte deli0;      // デリミタ
            public byte endc;       // ターミネータ(CR)

            public void Init()
            {
                this.deli0 = TCP_DELIMITER; // デリミタ固定(スペース)
                this.endc = TCP_TERMINATOR;  // ターミネータ(CR)
            }
        };

        // ゾントアイルバージョン設定パラメータ
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpZipFileVerSetPrm
        {
            /// <summary>
            /// Holds the whole quoted version. On the numeric path SetVer produces exactly the 14
            /// bytes declared here.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_ZIP_FILE_VER_SET_PRM)]
            public byte[] zip_ver;   // 14d

            /// <summary>
            /// Chooses the format by length: a 4-byte array is treated as numeric bytes, and any
            /// other length as Shift_JIS text wrapped in quotes. A null array throws on the Length
            /// read.
            /// </summary>
            public void SetVer(byte[] veraly)
            {
                if (veraly.Length == FWFIL_HED_DEV_LEN_OBJ_VER)
                {
                    SetVer(veraly[0], veraly[1], veraly[2], veraly[3]);
                }
                else
                {
                    // With 12 single-byte characters of text, the two added quotes give the 14
                    // bytes the field holds.
                    string verstr = Encoding.GetEncoding("Shift_JIS").GetString(veraly);
                    verstr = String.Format("\"{0:12}\"", verstr);
                    zip_ver = Encoding.UTF8.GetBytes(verstr);
                }

            }
            /// <summary>
            /// Only a, b and c are printed, each as at least three digits, so bytes {1, 2, 3, 4}
            /// give "\"001.002.003 \"", 14 bytes. Byte values never exceed three digits, so the
            /// byte-array path always yields 14 bytes.
            /// </summary>
            public void SetVer(int a, int b, int c, int d)
            {
                string verstr = "\"" + a.ToString("D3") + "." +
                                       b.ToString("D3") + "." +
                                       c.ToString("D3") + " \"";
                zip_ver = Encoding.UTF8.GetBytes(verstr);
            }
        };

        // ゾントアイルバージョン ヘッダの定義 19(TcpCmdHed)+14(TcpZipFileVerSetPrm)+2 = 35
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpZipFileVerSet
        {
            public TcpCmdHed hed;                                                                   // コマンドHEADの定義(可変パラは除く)19
            public TcpZipFileVerSetPrm prm;                                                         // ヘッダパラメータ部
            public TcpCmdFoot foot;                                                                 // コマンドFOOTの定義(可変パラは除く)2

            /// <summary>
            /// Sets only the header and footer; prm.zip_ver stays unset until SetVer runs, which is
            /// why SetData calls Init and then SetVer.
            /// </summary>
            public void Init()
            {
                this.hed.Init(emCmdKind.ZIP_FILE_VER_SET, emMsgCont.NO_CONTINUE);                   // 送信コマンドヘッダ設定
                this.foot.Init();                                                                   // 送信コマンドフッタ
            }
            /// <summary>
            /// ZIPファイル内バージョン設定データ組み立て
            /// </summary>
            /// <param name="o_ver"></param>
            /// <returns></returns>
            public int SetData(byte[] o_ver)
            {
                this.Init();
                this.prm.SetVer(o_ver);
                // Marshal.SizeOf reads the declared layout, not the arrays' current lengths, so
                // the result is 19 + 14 + 2 = 35 whatever SetVer produced.
                return Marshal.SizeOf(this.hed) + Marshal.SizeOf(this.prm)                          // バッファの決定
                    + Marshal.SizeOf(this.foot);
            }
        };
        /// <summary>
        /// ターゲットセットパラメータ部お定義
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpTargetSetPrm
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_TERGET)]
            public byte[] target;   // 2d
            public byte sep0;       // 1d
            /// <summary>
            /// Holds either the numeric quoted version or the quoted Shift_JIS text, whichever
            /// SetVer picked by input length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_VER)]
            public byte[] frm_ver;  // 14d
            public byte sep1;       // 1d
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_DATA_BANDCODE)]
            public byte[] bandcode;  // 6d
            public byte sep2;       // 1d
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_TOTAL_SIZE)]
            public byte[] total_size;  // 8d
            public byte sep3;       // 1d
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_CRC32)]
            public byte[] crc;          // 8d
            public byte sep4;       // 1d
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_META)]
            public byte[] meta;   // 40d

            /// <summary>
            /// ターゲットセット設定用
            /// </summary>
            /// <param name="devKind"></param>
            public void SetTarget(emDevKind devKind)
            {
                // ToString(emDevKind) returns two characters for every input, so target always
                // matches its 2-byte width.
                target = Encoding.UTF8.GetBytes(FWData.ToString(devKind));
            }
            /// <summary>
            /// Follows the same length rule and formatting as TcpZipFileVerSetPrm.SetVer, writing
            /// into frm_ver instead of zip_ver.
            /// </summary>
            public void SetVer(byte[] veraly)
            {
                if (veraly.Length == FWFIL_HED_DEV_LEN_OBJ_VER)
                {
                    SetVer(veraly[0], veraly[1], veraly[2], veraly[3]);
                }
                else
                {
                    string verstr = Encoding.GetEncoding("Shift_JIS").GetString(veraly);
                    verstr = String.Format("\"{0:12}\"", verstr);
                    frm_ver = Encoding.UTF8.GetBytes(verstr);
                }
            }
            public void SetVer(int a, int b, int c, int d)
            {
                string verstr =  "\"" + a.ToString("D3") + "." +
                                        b.ToString("D3") + "." +
                                        c.ToString("D3") + " \"";
                frm_ver = Encoding.UTF8.GetBytes(verstr);
            }
            /// <summary>
            /// A null or empty code becomes four spaces. The code is then left-aligned in a
            /// 4-character slot between quotes, so "AB" becomes "\"AB  \"" and the default "\"
            /// \"", both 6 bytes. A code longer than four characters is not cut and gives a longer
            /// array.
            /// </summary>
            public void SetBandCode(string bndcd="")
            {
                if(string.IsNullOrEmpty( bndcd)) { bndcd = "    "; }
                string strnum = String.Format("\"{0,-4}\"", bndcd);
                bandcode= Encoding.UTF8.GetBytes(strnum);
            }
            public void SetTotalSize(uint size)
            {
                // Eight uppercase hex digits with leading zeros, so 0x1234 becomes "00001234". Any
                // uint fits in eight digits, so the field is always 8 bytes.
                string strnum = size.ToString("X8");
                total_size = Encoding.UTF8.GetBytes(strnum);
            }
            public void SetCrc32(uint crcdat)
            {
                // The message carries the CRC as eight hex digits, while the debug log line below
                // prints the same value in decimal.
                string strnum = crcdat.ToString("X8");
                crc = Encoding.UTF8.GetBytes(strnum);
                Log.GetInstance().Out(string.Format("ターゲットセットのCRC[{0}]", crcdat), Log.Level.Debug);
            }
        };


        // ターゲットセット(ターゲット、バンド、ボード数、容量、バージョン、CRC32カウント)の定義 19(TcpCmdHed)+83(TcpTargetSetPrm)+2 = 104
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpTargetSet
        {
            public TcpCmdHed hed;                                                                   // コマンドHEADの定義(可変パラは除く)19
            public TcpTargetSetPrm prm;                                                             // ヘッダパラメータ部
            public TcpCmdFoot foot;                                                                 // コマンドFOOTの定義(可変パラは除く)2

            /// <summary>
            /// Besides the header and footer, this writes the five commas between target, version,
            /// band code, size, CRC and meta. The prm setters do not touch those commas, so SetData
            /// calls Init before them.
            /// </summary>
            public void Init()
            {
                this.hed.Init(emCmdKind.TARGET_SET, emMsgCont.NO_CONTINUE);
                this.prm.sep0 = this.prm.sep1 = this.prm.sep2 = this.prm.sep3 = this.prm.sep4 = TCP_SEPARATOR;
                this.foot.Init();                                                                   // 送信コマンドフッタ
            }
            /// <summary>
            /// ターゲットセットデータ組み立て
            /// </summary>
            /// <param name="devkind"></param>
            /// <param name="o_ver"></param>
            /// <param name="o_size"></param>
            /// <param name="o_crc"></param>
            /// <param name="o_meta"></param>
            /// <param name="bndcd">帯域(省略時は空白)</param>
            /// <returns></returns>
            public int SetData(emDevKind devkind, byte[] o_ver, uint o_size, uint o_crc, byte[] o_meta, string bndcd = "")
            {
                this.Init();
                // The setters fill separate fields, so their order does not matter, but each must
                // run before marshaling.
                this.prm.SetTarget(devkind);
                this.prm.SetVer(o_ver);
                this.prm.SetBandCode(bndcd);
                this.prm.SetTotalSize(o_size);
                this.prm.SetCrc32(o_crc);
                // A fresh 40-byte array receives the first TCP_LEN_META bytes of o_meta.
                // Buffer.BlockCopy throws if o_meta is shorter than 40 bytes, and bytes past 40
                // are ignored.
                this.prm.meta = new byte[TCP_LEN_META];
                System.Buffer.BlockCopy(o_meta, 0, this.prm.meta, 0, TCP_LEN_META);

                // Layout sizes add up to 19 + 83 + 2 = 104 bytes.
                return Marshal.SizeOf(this.hed) + Marshal.SizeOf(this.prm)                          // バッファの決定
                    + Marshal.SizeOf(this.foot);
            }
        };

        /// <summary>
        /// Builds a request for a command that takes no parameters: the header with the given
        /// command, then a CR, 20 bytes in all.
        /// </summary>
        public static int GetNonParaCmd(emCmdKind cmd_kind ,out byte[] buf)
        {
            // Each byte-array builder below follows the same path: it builds the struct through
            // its sibling overload, then marshals the whole struct with CopyStrctToByte and
            // returns the array length.
            buf = null;
            TcpReqNonPara data;
            GetNonParaCmd(cmd_kind,out data);
            CopyStrctToByte(data, out buf);
            return buf.Length;
        }
        public static int GetNonParaCmd(emCmdKind cmd_kind, out TcpReqNonPara data)
        {
            data = new TcpReqNonPara();
            data.SetData(cmd_kind);
    		// Marshal.SizeOf of TcpReqNonPara is 20, the same value its SetData returns as
    		// TCP_LEN_REQ_NON_PARA.
    		return Marshal.SizeOf(data);
        }


        // ゾントアイルバージョン設定パケット組み立て
        public static int GetZipFileVerSet(ObjectHeaderStr Header, out byte[] buf)
        {
            // Only obj_ver is taken from the header; no other header field affects this message.
            buf = null;
            TcpZipFileVerSet data;
            GetZipFileVerSet(Header, out data);
            CopyStrctToByte(data, out buf);
            return buf.Length;
        }

        // ゾントアイルバージョン設定パケット組み立て
        public static int GetZipFileVerSet(ObjectHeaderStr Header, out TcpZipFileVerSet data)
        {
            // SetData sets the header and footer itself, so the zero-initialized struct needs no
            // setup first. The return value is the 35-byte layout size.
            data = new TcpZipFileVerSet();
            data.SetData(Header.obj_ver);
            return Marshal.SizeOf(data);
        }

        public static int GetZipFileVerSet(FWDataHeaderDev Header, out byte[] buf)
        {
            buf = null;
            TcpZipFileVerSet data;
            GetZipFileVerSet(Header, out data);
            CopyStrctToByte(data, out buf);
            return buf.Length;
        }


        public static int GetZipFileVerSet(FWDataHeaderDev Header,out TcpZipFileVerSet data)
        {
            // Works like the ObjectHeaderStr overload; the length of Header.obj_ver decides
            // between numeric and text formatting in SetVer.
            data = new TcpZipFileVerSet();
			data.SetData(Header.obj_ver);
			return Marshal.SizeOf(data);
        }

        public static int GetTargetSet(ObjectHeaderStr Header, out byte[] buf)
        {
            buf = null;
            TcpTargetSet data;
            GetTargetSet(Header, out data);
            CopyStrctToByte(data, out buf);
            return buf.Length;
        }
        public static int GetTargetSet(ObjectHeaderStr Header, out TcpTargetSet data)
        {
            data = new TcpTargetSet();
            // object_id is cast to emDevKind without a check, so an unknown value ends up as two
            // spaces in the target field. obj_ver, obj_size, crc32 and meta fill the remaining
            // parameter fields.
            data.SetData((emDevKind)Header.object_id, Header.obj_ver,
                                                        Header.obj_size,
                                                        Header.crc32, Header.meta);
            return Marshal.SizeOf(data);
        }

        // ターゲットセット設定パケット組み立て
        public static int GetTargetSet(FWDataHeaderDev Header, out byte[] buf)
        {
            buf = null;
            TcpTargetSet data;
            GetTargetSet(Header, out data);
            CopyStrctToByte(data, out buf);
            return buf.Length;
        }

        // ターゲットセット設定パケット組み立て
        public static int GetTargetSet(FWDataHeaderDev Header, out TcpTargetSet data)
        {
            // Uses the same field mapping as the ObjectHeaderStr overload, including the unchecked
            // cast of object_id.
            data = new TcpTargetSet();
            data.SetData((emDevKind)Header.object_id, Header.obj_ver,
                                                            Header.obj_size,
                                                            Header.crc32, Header.meta);
            return Marshal.SizeOf(data);
        }

        // データ転送パケット組み立て
        public static int GetSendData(ObjectHeaderStr Header, byte[] frmdata, int frmsize, int offset, int sndSize, out byte[] buf)
        {
            buf = null;
            TcpDataSend data;
            // len counts only the bytes actually used: 19 + 14 + chunk size + 2.
            int len = GetSendData((emDevKind)Header.object_id, frmdata, frmsize, offset, sndSize, out data);
            // data_foot holds only chunk + 2 bytes, but the marshaler needs the 1026 bytes
            // declared by SizeConst, so the array is grown by the difference. A 452-byte chunk
            // gives len 487 against 1059, growing data_foot from 454 to 1026 bytes. Array.Resize
            // keeps the existing bytes, so the space and CR stay right after the chunk.
            if (len < Marshal.SizeOf(data))
            {
                Array.Resize(ref data.data_foot, data.data_foot.Length + Marshal.SizeOf(data) - len);    // 構造体サイズまで領域を確保
            }
            // Only the first len bytes of the marshaled struct are copied out. This drops the
            // padding, so the message ends with the chunk's space and CR.
            CopyStrctToByte(data, out buf, len);
            return buf.Length;
        }

        // データ転送パケット組み立て
        public static int GetSendData(FWDataHeaderDev Header, byte[] frmdata, int frmsize, int offset, int sndSize, out byte[] buf)
        {
            buf = null;
            TcpDataSend data;
            // Uses the same chunking, padding and truncation as the ObjectHeaderStr overload.
            int len = GetSendData((emDevKind)Header.object_id, frmdata, frmsize, offset, sndSize, out data);
            if (len < Marshal.SizeOf(data))
            {
                Array.Resize(ref data.data_foot, data.data_foot.Length + Marshal.SizeOf(data) - len);    // 構造体サイズまで領域を確保
            }
            CopyStrctToByte(data, out buf, len);
            return buf.Length;
        }

        // データ転送パケット組み立て(継続種別を判定)
        public static int GetSendData(emDevKind devKind, byte[] frmdata, int frmsize, int offset, int sndSize, out TcpDataSend data)
        {
            data = new TcpDataSend();
            // remain is measured before any trimming: with frmsize 2500, offset 2048 and sndSize
            // 1024 it is 2500 - 3072 = -572.
            int remain = frmsize - (offset + sndSize);                          // 今回送信後の残りサイズ
            if (remain <= 0)
            {
                // The last chunk is cut to what is left, 2500 - 2048 = 452 bytes in that example,
                // and remain is clamped to 0.
                sndSize = frmsize - offset;                                     // 最終データは残り全部
                remain = 0;
            }
            emMsgCont msgCont = emMsgCont.NO_CONTINUE;
            // The continuation code depends on position. At offset 0 it is CS if data is left, or
            // NC if the whole image fits in one chunk; a later chunk is CM if data is left, or CE
            // if it finishes the image. With frmsize 1024, offset 0 and sndSize 1024, remain is 0,
            // which gives NC.
            if (offset == 0)
            {
                msgCont = (remain > 0) ? emMsgCont.CONTINUE_START : emMsgCont.NO_CONTINUE;
            }
            else
            {
                msgCont = (remain > 0) ? emMsgCont.CONTINUE_MID : emMsgCont.CONTINUE_END;
            }
            // offset also serves as the start index into frmdata, which must hold the whole image,
            // because SetData copies the chunk from that position.
            return data.SetData(msgCont, (uint)offset, (uint)sndSize, frmdata);
        }

        // ベリファイ要求パケット組み立て
        public static int GetFrashVerify(ObjectHeaderStr Header, out byte[] buf)
        {
            buf = null;
            TcpFlashVerifySet data;
            // Only object_id and crc32 go into the verify request; size, version and meta are not
            // sent.
            GetFrashVerify((emDevKind)Header.object_id, Header.crc32, out data);
            CopyStrctToByte(data, out buf);
            return buf.Length;
        }

        // ベリファイ要求パケット組み立て
        public static int GetFrashVerify(FWDataHeaderDev Header, out byte[] buf)
        {
            buf = null;
            TcpFlashVerifySet data;
            GetFrashVerify((emDevKind)Header.object_id, Header.crc32, out data);
            CopyStrctToByte(data, out buf);
            return buf.Length;
        }

        // ベリファイ要求パケット組み立て
        public static int GetFrashVerify(emDevKind devkind, uint crc, out TcpFlashVerifySet data)
        {
            data = new TcpFlashVerifySet();
            // Returns the fixed TCP_LEN_FLASH_VERIFY_SET (32) from SetData rather than measuring
            // the struct.
            return data.SetData(devkind, crc);
        }

        // フラッシュダンプ要求パケット組み立て
        public static int GetFlashDump(uint addr, out byte[] buf)
        {
            buf = null;
            TcpFlashDump data;
            GetFlashDump(addr, out data);
            CopyStrctToByte(data, out buf);
            return buf.Length;
        }

        // フラッシュダンプ要求パケット組み立て
        public static int GetFlashDump(uint addr, out TcpFlashDump data)
        {
            // Returns the 29-byte layout size; SetData writes addr into the request as eight hex
            // digits.
            data = new TcpFlashDump();
            data.SetData(addr);
            return Marshal.SizeOf(data);
        }

        /// <summary>
        /// データ転送ヘッダパパラメーター部
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpDataSendPrmHed
        {
            /// <summary>
            /// Start of this chunk within the whole image, written as eight hex digits.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_OFFSET)]
            public byte[] offset;   // 今回先頭からの位置 8d
            public byte sep0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_DATA_SIZE)]
            public byte[] datsize;   // 今回データ長 4d
            public byte sep1;
            /// <summary>
            /// For example, an offset of 2048 goes out as "00000800".
            /// </summary>
            public void SetOffset(uint offSet)
            {
                string strnum = offSet.ToString("X8");
                offset = Encoding.UTF8.GetBytes(strnum);
                // Both setters write both commas, so the separators are in place whichever setter
                // runs.
                this.sep0 = this.sep1 = TCP_SEPARATOR;
            }
            public void SetSize(uint datSize)
            {
                // Four uppercase hex digits: 1024 becomes "0400" and 452 becomes "01C4".
                string strnum = datSize.ToString("X4");
                datsize = Encoding.UTF8.GetBytes(strnum);
                this.sep0 = this.sep1 = TCP_SEPARATOR;
            }
        } // end of PrmHed


        // データ転送ヘッダパパラメーター部
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpDataSendPrmFoot
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_DATA_CHKSUM)]
            public byte[] chksum;   // チェックサム 2d
        } // end of Prm_foot

        // 送信(残りのデータ)を定義する
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpDataSend
        {
            /// <summary>
            /// The header and parameter fields are private, so only SetData can set them, but
            /// marshaling still writes them in declared order.
            /// </summary>
            private TcpCmdHed hed;      // コマンドHEADの定義(可変パラは除く)19
            private TcpDataSendPrmHed prm;      // ヘッダパラメータ部
            /// <summary>
            /// Carries the chunk bytes followed by a space and a CR. SetData sizes the array to
            /// chunk + 2, which is shorter than the declared 1026 for any chunk under 1024 bytes,
            /// so the GetSendData byte-array builders pad it before marshaling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_DATA_SEND_REM_MAX)]
            public byte[] data_foot;
            // データ部
            public void Init(emMsgCont msgCont)     // 継続フラグ
            {
                // Sets only the header; SetData repeats this call itself, so it does not depend on
                // Init.
                hed.Init(emCmdKind.DATA_SEND, msgCont);         // 送信コマンドヘッダ設定 
            }
            /// <summary>
            /// データセット
            /// </summary>
            /// <param name="msgCont"></param>
            /// <param name="offSet"></param>
            /// <param name="datSize"></param>
            /// <param name="dat"></param>
            /// <returns></returns>
            public int SetData(emMsgCont msgCont, uint offSet, uint datSize, byte[] dat)
            {
                hed.Init(emCmdKind.DATA_SEND, msgCont);         // 送信コマンドヘッダ設定
                prm.SetOffset(offSet);                          // パラメータ設定１
                prm.SetSize(datSize);                           // パラメータ設定２

                // Sized to the chunk plus the 2-byte footer, for example 454 bytes for a 452-byte
                // chunk.
                data_foot = new byte[datSize + 2];

                // Copies datSize bytes of dat starting at offSet, so dat is the whole image, not
                // just the chunk. Buffer.BlockCopy throws if dat ends before offSet + datSize.
                Buffer.BlockCopy(dat, (int)offSet, data_foot, 0, (int)datSize); // データ転送(データ)設定
                
                // A space and a CR form the footer inside the payload array.
                data_foot[datSize] = TCP_DELIMITER;
                data_foot[datSize+1] = TCP_TERMINATOR;
                
                // The result is 19 + 14 + chunk + 2, for example 487 for a 452-byte chunk, the
                // byte count the builders copy out.
                return Marshal.SizeOf(hed)                                      // バッファの決定
                                    + Marshal.SizeOf(prm) + data_foot.Length;
            }
        }; // End of Tcp_data_send

        //フラッシュ書き込みベリファイ設定可変部
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpFlashVerifySetPrm
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] target;
            public byte sep0;
            /// <summary>
            /// Eight uppercase hex digits of the CRC, set by SetCrc32.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] crc;

            /// <summary>
            /// ターゲットセット設定用
            /// </summary>
            /// <param name="devKind"></param>
            public void SetTarget(emDevKind devKind)
            {
                // Writes the two-letter target code together with the single comma that separates
                // it from the CRC field.
                target = Encoding.UTF8.GetBytes(FWData.ToString(devKind));
                sep0 = TCP_SEPARATOR;
            }
            /// <summary>
            /// ベリファイ要求のCRCチェック用
            /// </summary>
            /// <param name="crcdat"></param>
            public void SetCrc32(uint crcdat)
            {
                string strnum = crcdat.ToString("X8");
                crc = Encoding.UTF8.GetBytes(strnum);
                Log.GetInstance().Out(string.Format("ベリファイ要求(CRCチェック要求)CRC[{0}]", crcdat), Log.Level.Debug);
            }
        };

        // フラッシュ書き込みベリファイ設定(ターゲット、CRC32)の定義 19(TcpCmdHed)+11(TcpFlashVerifySetPrm)+2 = 32
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpFlashVerifySet
        {
            public TcpCmdHed hed;                                                                   // コマンドHEADの定義(可変パラは除く)19
            public TcpFlashVerifySetPrm prm;                                                        // ヘッダパラメータ部
            public TcpCmdFoot foot;                                                                 // コマンドFOOTの定義(可変パラは除く)2
            /// <summary>
            /// Sets only the header. SetData sets the header, parameters and footer itself and does
            /// not depend on Init.
            /// </summary>
            public void Init()
            {
                this.hed.Init(emCmdKind.FLASH_VERIFY, emMsgCont.NO_CONTINUE);                       // 送信コマンドヘッダ設定
            }

            /// <summary>
            /// ベリファイ要求組み立て
            /// </summary>
            /// <param name="devKind"></param>
            /// <param name="crcdat"></param>
            /// <returns></returns>
            public int SetData(emDevKind devKind, uint crcdat)
            {
                hed.Init(emCmdKind.FLASH_VERIFY, emMsgCont.NO_CONTINUE);                            // 送信コマンドヘッダ設定
                prm.SetTarget(devKind);                                                             // ターゲット部
                prm.SetCrc32(crcdat);                                                               // フラッシュ書き込みCRC設定
                foot.Init();                                                                        // コマンドフッタ設定
                // Returns the constant 32, which equals the marshaled size 19 + 11 + 2.
                return TCP_LEN_FLASH_VERIFY_SET;                                                    // バッファの大きさを返す
            }
        }


        /// <summary>
        /// Two 4-character hex fields and a trailing space, 9 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpFlashEnterResetPrm
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_MAGIC_NUMBER)]
            public byte[] magicno1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = TCP_LEN_MAGIC_NUMBER)]
            public byte[] magicno2;
            public byte dlm0;
            public void SetMagicNo(uint no1, uint no2)
            {
                // X4 pads to at least four digits, and only the first four characters are kept.
                // 0x1A becomes "001A", while 0x12345 prints "12345" and keeps "1234".
                string strnum = no1.ToString("X4");
                magicno1 = new byte[TCP_LEN_MAGIC_NUMBER];
                Buffer.BlockCopy(Encoding.UTF8.GetBytes(strnum), 0, magicno1, 0, TCP_LEN_MAGIC_NUMBER);
                strnum = no2.ToString("X4");
                magicno2 = new byte[TCP_LEN_MAGIC_NUMBER];
                Buffer.BlockCopy(Encoding.UTF8.GetBytes(strnum), 0, magicno2, 0, TCP_LEN_MAGIC_NUMBER);
                // The trailing byte is a space rather than a comma, and the common footer follows
                // it.
                dlm0 = TCP_DELIMITER;
            }
        };

        /// <summary>
        /// フラッシュ書き換えリセット要求定義
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpFlashEnterReset
        {
            public TcpCmdHed hed;
            public TcpFlashEnterResetPrm prm;
            public TcpCmdFoot foot;
            public void Init()
            {
                hed.Init(emCmdKind.FLASH_RESET, emMsgCont.NO_CONTINUE);                             // 送信コマンドヘッダ設定
            }
            public int SetData(uint no1, uint no2)
            {
                hed.Init(emCmdKind.FLASH_RESET, emMsgCont.NO_CONTINUE);                             // 送信コマンドヘッダ設定
                prm.SetMagicNo(no1, no2);
                foot.Init();
                // Returns the constant 30 = 19 + 9 + 2, the marshaled size of this struct.
                return TCP_LEN_FLASH_ENTER_RESET;                                                   // バッファの大きさを返す
            }

        }

        /// <summary>
        /// フラッシュ消去要求定義
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpDataEraseFlashPrm
        {
            /// <summary>
            /// The erase start address as eight hex digits, followed by a comma and the one-digit
            /// mode.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] address;   // 8d(フラッシュ書き込み開始アドレス)
            public byte sep0;
            public byte mode;       // 1d(フラッシュ消去方法)

            public void SetAddress(uint addr)
            {
                string strnum = addr.ToString("X8");
                address = Encoding.UTF8.GetBytes(strnum);                                        // データ転送(オフセット)設定
                sep0 = TCP_SEPARATOR;
            }
            public void SetMode(emEraseFlashMode md)
            {
                // Only the first character of the integer text is kept, which covers the three
                // defined modes.
                byte[] strnum = Encoding.UTF8.GetBytes(((int)md).ToString());
                mode = strnum[0];                                // データ転送(モード)設定
                sep0 = TCP_SEPARATOR;
            }
        };

        /// <summary>
        /// フラッシュ消去要求定義
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpDataEraseFlash
        {
            /// <summary>
            /// The header and parameter fields are private, so only SetData can fill them.
            /// </summary>
            TcpCmdHed hed;      // コマンドHEADの定義(可変パラは除く)19
            TcpDataEraseFlashPrm prm;      // ヘッダパラメータ部
            public TcpCmdFoot foot;      // コマンドFOOTの定義(可変パラは除く)2

            public void Init()
            {
                hed.Init(emCmdKind.FLASH_ERASE, emMsgCont.NO_CONTINUE);         // 送信コマンドヘッダ設定
            }
            /// <summary>
            /// The mode defaults to SECTER, so a call with only an address sends '0'.
            /// </summary>
            public int SetData(uint addr, emEraseFlashMode md = emEraseFlashMode.SECTER)
            {
                hed.Init(emCmdKind.FLASH_ERASE, emMsgCont.NO_CONTINUE);         // 送信コマンドヘッダ設定
                prm.SetAddress(addr);                                           // パラメータ設定３
                prm.SetMode(md);                                                // パラメータ設定４
                foot.Init();
                // Layout sizes: 19 + (8 + 1 + 1) + 2 = 31 bytes.
                return Marshal.SizeOf(hed)  // バッファの決定
                                    + Marshal.SizeOf(prm) + Marshal.SizeOf(foot);
            }
        }; // End of Tcp_data_erase_flash

        //データキャリッジリターン応答専用
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpReqNonPara
        {
            /// <summary>
            /// The header is followed directly by a CR, 20 bytes, with no space before the
            /// terminator, unlike the common footer.
            /// </summary>
            public TcpCmdHed hed;      // コマンドHEADの定義(可変パラは除く)19
            public byte endc;       // ターミネータ(CR)
            public int SetData(emCmdKind cmd_kind)
            {
                hed.Init(cmd_kind, emMsgCont.NO_CONTINUE);         // 送信コマンドヘッダ設定
                this.endc=TCP_TERMINATOR;
                return TCP_LEN_REQ_NON_PARA;                                    // バッファの大きさを返す
            }
        };

        /// <summary>
        /// フラッシュダンプ要求パラメータ定義
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpFlashDumpPrm
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] dmpaddr;   // 8d(ダンプ開始アドレス)
            /// <summary>
            /// Eight uppercase hex digits, so 0x007F0000 gives "007F0000".
            /// </summary>
            public void SetAddr(uint addr)
            {
                string strnum = addr.ToString("X8");
                this.dmpaddr = Encoding.UTF8.GetBytes(strnum);                  // ダンプアドレス設定
            }
        };
        /// <summary>
        /// フラッシュダンプ要求定義
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpFlashDump
        {
            /// <summary>
            /// All three fields are private. SetData is the only way to fill them, and Init alone
            /// leaves the address and footer unset.
            /// </summary>
            TcpCmdHed hed;      // コマンドHEADの定義(可変パラは除く)19
            TcpFlashDumpPrm prm;      // ヘッダパラメータ部
            TcpCmdFoot foot;      // コマンドFOOTの定義(可変パラは除く)2

            public void Init()
            {
                hed.Init(emCmdKind.DEBUG_DUMP_FLASH, emMsgCont.NO_CONTINUE);         // 送信コマンドヘッダ設定
            }
            /// <summary>
            /// Returns the fixed length 29.
            /// </summary>
            public int SetData(uint addr)
            {
                hed.Init(emCmdKind.DEBUG_DUMP_FLASH, emMsgCont.NO_CONTINUE);         // 送信コマンドヘッダ設定
                prm.SetAddr(addr);                                                // パラメータ設定３
                this.foot.Init();
                return TCP_LEN_FLASH_DUMP;                                        // バッファの大きさを返す
            }

        }; // End of TcpFlashDump

        /// <summary>
        /// 128 bytes: three uint fields, 4 version bytes, 40 meta bytes and 72 reserve bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpDumpTargetMngData
        {
            public uint fw_addr;     // アドレス
            public uint fw_size;     // ターゲットサイズ
            public uint crc32;       // チェックサム
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] version;      // ターゲットバージョン 4byte
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] meta;         // メタ情報 40byte
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
            public byte[] reserve;      // 予約エリア 72byte
            /// <summary>
            /// Allocates each array at its SizeConst length, so the struct can be marshaled right
            /// after Init.
            /// </summary>
            public void Init()
            {
                this.version = new byte[TCP_LEN_MNG_VER];
                this.meta = new byte[TCP_LEN_META];
                this.reserve = new byte[TCP_LEN_MNG_RSV];
                this.fw_addr = this.fw_size = this.crc32 = 0;
            }
            /// <summary>
            /// Copies a DumpTargetMngData into this layout: version and meta in full, only the
            /// first 72 of the source's 76 reserve bytes, then fw_size and crc32, while fw_addr
            /// stays 0. dat's arrays must be allocated, as its Init or CopyByteToStrct leave them,
            /// or Array.Copy throws.
            /// </summary>
            public void Init(DumpTargetMngData dat)
            {
                this.Init();
                System.Array.Copy(dat.version, this.version, this.version.Length);
                System.Array.Copy(dat.meta, this.meta, this.meta.Length);
                System.Array.Copy(dat.reserve, this.reserve, this.reserve.Length);
                this.fw_size = dat.fw_size;
                this.crc32 = dat.crc32;
            }
        };
		/// <summary>
		/// ダンプデータ返却データ格納構造体
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DumpTargetMngData  // それぞれのコンテナが持つヘッダ
		{
			/// <summary>
			/// Also 128 bytes: two uint fields, 4 version bytes, 40 meta bytes and 76 reserve
			/// bytes. It has no fw_addr, and its four extra reserve bytes keep the total equal to
			/// TcpDumpTargetMngData.
			/// </summary>
			public uint fw_size;     // ターゲットサイズ
			public uint crc32;       // チェックサム
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] version;      // ターゲットバージョン 4byte
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
			public byte[] meta;         // メタ情報 40byte
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 76)]
			public byte[] reserve;      // 予約エリア 76byte
			public void Init()
			{
				this.version    = new byte[TCP_LEN_MNG_VER];
				this.meta       = new byte[TCP_LEN_META];
				// 4 * 19 = 76 bytes, matching the reserve SizeConst.
				this.reserve    = new byte[ 4*19 ]; // 4*19
				this.fw_size = this.crc32 = 0;
			}
		};

		/// <summary>
		/// Swaps byte order: the byte at shift is placed count bytes up from the bottom, so
		/// 0x12345678 becomes 0x78563412. The final cast to int makes a result with a high top byte
		/// negative: 0x000000FF gives 0xFF000000, which is -16777216.
		/// </summary>
		public static int ReverseInt(uint data)
        {
            byte[] buf = new byte[4];
            uint reverse = 0x00000000;
            for (int count = 0; count < 4; count++)
            {
                int shift = 32 - 8 * (count + 1);
                uint mask = 0xFFu << 8 * count;
                buf[count] = unchecked((byte)(data >> shift & 0xFF));
                reverse |= unchecked((uint)(buf[count] << 8 * count & mask));
            }
            return unchecked((int)reverse);
        }
        /// <summary>
        /// チェックサム算出
        /// </summary>
        /// <param name="buf">CRCチェック対象データ</param>
        /// <param name="cnt">CRCチェックデータ長</param>
        /// <returns>1バイトチェックサム</returns>
        public static byte CalcSum(byte[] buf, uint offset, uint cnt, byte sum = 0x00, bool rtnsum = false)
        {
            // Adds buf[offset] through buf[offset + cnt - 1] to the seed in a 32-bit total. With
            // rtnsum false it returns the low byte of the one's complement, so {0x01, 0x02, 0x03}
            // gives 0xF9; with rtnsum true it returns the raw low byte, 0x06. Feeding a raw result
            // back as sum continues the same checksum over another block, because only the low
            // byte counts.
            uint cal = sum;
            for (uint i = offset; i < offset + cnt; i++)
            {
                cal += buf[i];
            }
            // With cnt 0 the loop is skipped, and the seed alone is returned, complemented unless
            // rtnsum is true.
            if (rtnsum == false)
            {
                cal = (~cal & 0x000000ff);
            }
            return (byte)(cal & 0x000000FF);
        }

        public static void CopyStrctToByte<T>(T src, out byte[] dest, int dstsize = 0) where T : struct
        {
            // Marshals src into unmanaged memory of its full layout size and copies out the first
            // dstsize bytes. A dstsize of 0 means the whole struct, and the GetSendData builders
            // pass a smaller value to drop the unused tail of the data array.
            int tsize = Marshal.SizeOf(src);
            dstsize = (dstsize == 0) ? Marshal.SizeOf(src) : dstsize;
            dest = new byte[dstsize];
            IntPtr p = Marshal.AllocHGlobal(tsize);
            try
            {
                // false because the freshly allocated block holds no earlier structure whose
                // references would need releasing.
                Marshal.StructureToPtr(src, p, false);
                Marshal.Copy(p, dest, 0, dstsize);  // 指定されたメモリのバイト配列、返却
            }
            finally
            {
                // The unmanaged block is freed even when marshaling throws, for example on an
                // array shorter than its SizeConst.
                Marshal.FreeHGlobal(p);
            }
        }

        /// <summary>
        /// Reads bytes starting at srcidx into a new struct. The copy length is capped at the
        /// struct size minus srcidx; the struct bytes past the copied ones read as 0.
        /// </summary>
        public static void CopyByteToStrct<T>(byte[] src, out T dest, int srcidx = 0, int copysize = 0) where T : struct
        {
            dest = new T();
            // A copysize of 0 or less means the full struct size.
            int tsize = (copysize <= 0) ? Marshal.SizeOf(dest) : copysize;
            // The cap is measured against the struct, not against src. For a 17-byte struct with
            // srcidx 5 and no copysize, tsize becomes 12.
            if (tsize > (Marshal.SizeOf(dest) - srcidx)) { tsize = Marshal.SizeOf(dest) - srcidx; }
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(dest));
            try
            {
                // The block is zeroed first because AllocHGlobal memory is not cleared. This is
                // what makes struct bytes not covered by the copy read as 0.
                Marshal.Copy(new byte[Marshal.SizeOf(dest)], 0, p, Marshal.SizeOf(dest));
                // Marshal.Copy throws if src holds fewer than srcidx + tsize bytes.
                Marshal.Copy(src, srcidx, p, tsize);                    // 指定されたメモリのバイト配列、返却
                // PtrToStructure creates each ByValArray field at its SizeConst length from these
                // bytes, so the returned struct's arrays are always allocated.
                dest = (T)Marshal.PtrToStructure(p, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }
        /// <summary>
        /// コマンド文字列に合わせて送受コマンドの情報を文字列に整形
        /// </summary>
        /// <param name="src"></param>
        /// <param name="idx"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string GetStringCommLog(byte[] src, int idx = 0, int len = 0)
        {
            // A len of 0 means the rest of src from idx. Any length ends up as the same escaped
            // text from GetAscBinStr.
            if (len == 0)
            {
                len = src.Length - idx;
            }
            if (len > 5)
            {
                return GetAscBinStr(src, idx, len) ;
            }
            return GetAscBinStr(src, idx, len);
        }

        public static string GetAscBinStr(byte[] dat, int datidx, int datlen)
        {
            string rtn = string.Empty;
            // A datlen of 0 or less means through the end of dat.
            if (datlen <= 0)
            {
                datlen = dat.Length- datidx;
            }
            for (int i = datidx; i < (datlen + datidx); i++)
            {
                // Printable ASCII 0x20–0x7E is kept, and every other byte is written as <XX>, so
                // "wlfds" followed by a CR renders as wlfds<0D>.
                if ((dat[i] >= 0x20) && (dat[i] <= 0x7e))
                    rtn += ((char)dat[i]).ToString();
                else
                    rtn += String.Format("<{0}>", dat[i].ToString("X2"));
            }
            return rtn;
        }
        /// <summary>
        /// Writes every byte as &lt;XX&gt; whatever its value, so {0x0D, 0x41} gives
        /// &lt;0D&gt;&lt;41&gt;.
        /// </summary>
        public static string GetBinStr(byte[] dat, int datidx, int datlen, int splen = 0)
        {
            string rtn = string.Empty;
            for (int i = 0; i < datlen; i++)
            {
                rtn += String.Format("<{0}>", dat[datidx + i].ToString("X2"));
            }
            return rtn;
        }

        #region コマンド種別文字操作処理

        /// <summary>
        /// Every result is five characters, the width of TcpCmdHed.cmd.
        /// </summary>
        public static string GetCmdKind(emCmdKind cmdKind)
        {
            switch (cmdKind)
            {
                case emCmdKind.FLASH_RESET: return "wlrst";
                case emCmdKind.FLASH_W_START: return "wlfws";
                case emCmdKind.GET_MODEL: return "wlgmi";
                case emCmdKind.ZIP_FILE_VER_SET: return "szifv";
                case emCmdKind.TARGET_SET: return "wlfts";
                case emCmdKind.DATA_SEND: return "wlfds";
                case emCmdKind.FLASH_VERIFY: return "wlfvs";
                case emCmdKind.FLASH_W_END: return "wlfwe";
                case emCmdKind.FLASH_ERASE: return "wlerf";
                case emCmdKind.FLASH_WRITE_DATA: return "wlwdf";
                case emCmdKind.DEBUG_DUMP_FLASH: return "wlddf";
                case emCmdKind.DEBUG_DUMP_MAN: return "wlddm";
                case emCmdKind.DEBUG_CONTINUE: return "wlddc";
                case emCmdKind.DEBUG_ECHO: return "wldde";
                // Five spaces keep the header's 5-byte command slot filled for a value outside the
                // enum.
                default: return "     ";
            }
        }

        /// <summary>
        /// Reverses GetCmdKind, except that the default branch returns DEBUG_CONTINUE.
        /// </summary>
        public static emCmdKind GetEnumCmdKind(string cmdKind)
        {
            switch (cmdKind)
            {
                case "wlrst": return emCmdKind.FLASH_RESET;
                case "wlfws": return emCmdKind.FLASH_W_START;
                case "wlgmi": return emCmdKind.GET_MODEL;
                case "szifv": return emCmdKind.ZIP_FILE_VER_SET;
                case "wlfts": return emCmdKind.TARGET_SET;
                case "wlfds": return emCmdKind.DATA_SEND;
                case "wlfvs": return emCmdKind.FLASH_VERIFY;
                case "wlfwe": return emCmdKind.FLASH_W_END;
                case "wlerf": return emCmdKind.FLASH_ERASE;
                case "wlwdf": return emCmdKind.FLASH_WRITE_DATA;
                case "wlddf": return emCmdKind.DEBUG_DUMP_FLASH;
                case "wlddm": return emCmdKind.DEBUG_DUMP_MAN;
                case "wldde": return emCmdKind.DEBUG_ECHO;
                // "wlddc" reaches DEBUG_CONTINUE only through this default, as does any
                // unrecognized string, including five spaces.
                default: return emCmdKind.DEBUG_CONTINUE;
            }
        }
        #endregion

        #region メッセージ継続種別文字操作処理
        /// <summary>
        /// Two-character codes sized for the cont field of TcpCmdHed.
        /// </summary>
        public static string ToString(emMsgCont msgKind)
        {
            switch (msgKind)
            {
                case emMsgCont.NO_CONTINUE: return "NC";
                case emMsgCont.CONTINUE_START: return "CS";
                case emMsgCont.CONTINUE_MID: return "CM";
                case emMsgCont.CONTINUE_END: return "CE";
                // Two spaces keep the cont slot at two bytes for a value outside the enum.
                default: return "  ";
            }
        }
        #endregion



        #region 送信先情報文字操作処理

        // 送信先の定義
        public static string ToString(emDevKind devKind)
        {
            // Two-letter target codes sized for the target fields of TcpTargetSetPrm and
            // TcpFlashVerifySetPrm.
            switch (devKind)
            {
                case emDevKind.DSP:      return "ds";
                case emDevKind.FPGA:     return "fp";
                case emDevKind.BPFPGA:   return "if";
                case emDevKind.TX_HH:    return "hh";
                case emDevKind.TX_BP:    return "bp";
                case emDevKind.RX_MCU:   return "mc";
                default:return "  ";
            }
        }
        public static emDevKind GetTergetKind(string devKindstr)
        {
            // Matches substrings of the upper-cased name, in this order. A name containing both
            // R3250 and FPGA is BPFPGA; otherwise FPGA, DSP, MCU and TX_BP are tried in turn. For
            // example, "main_dsp.bin" gives DSP.
            if (devKindstr.ToUpper().IndexOf("R3250") >= 0)
            {
                if (devKindstr.ToUpper().IndexOf("FPGA") >= 0)
                {
                    return emDevKind.BPFPGA;
                }
            }
            // An R3250 name without FPGA falls through to here and goes through the remaining
            // checks like any other name.
            if (devKindstr.ToUpper().IndexOf("FPGA") >= 0)
            {
                return emDevKind.FPGA;
            }
            if (devKindstr.ToUpper().IndexOf("DSP") >= 0)
            {
                return emDevKind.DSP;
            }
            if (devKindstr.ToUpper().IndexOf("MCU") >= 0)
            {
                return emDevKind.RX_MCU;
            }
            if (devKindstr.ToUpper().IndexOf("TX_BP") >= 0)
            {
                return emDevKind.TX_BP;
            }
            // A name matching none of the checks becomes TX_HH, so "image.bin" gives TX_HH.
            return emDevKind.TX_HH;
        }
        /// <summary>
        /// ターゲット種別をもとにアドレスを返す
        /// </summary>
        /// <param name="devKind"></param>
        /// <returns></returns>
        public static int GetTargetAddr(emDevKind devKind)
        {
            // FPGA and BPFPGA share the start address 0x00100000.
            switch (devKind)
            {
                case emDevKind.DSP: return 0;
                case emDevKind.FPGA: return 0x00100000;
                case emDevKind.BPFPGA: return 0x00100000;
                case emDevKind.TX_HH: return 0x00500000;
                case emDevKind.TX_BP: return 0x00580000;
                // RX_MCU and values outside the enum return -1, which is why the return type is
                // signed.
                default: return -1;
            }
        }

        /// <summary>
        /// ターゲット種別をもとに管理領域アドレスを返す
        /// </summary>
        /// <param name="devKind"></param>
        /// <returns></returns>
        public static uint GetTargetMngAddr(emDevKind devKind)
        {
            // BPFPGA shares the FPGA management block.
            switch (devKind)
            {
                case emDevKind.DSP: return MNG_ADDR_DSP;
                case emDevKind.FPGA: return MNG_ADDR_FPGA;
                case emDevKind.BPFPGA: return MNG_ADDR_FPGA;
                case emDevKind.TX_HH: return MNG_ADDR_TX_HH;
                case emDevKind.TX_BP: return MNG_ADDR_TX_BP;
                // RX_MCU and values outside the enum return 0.
                default: return 0;
            }
        }

        #endregion

        #region 表示名前操作(Tcp文字とは 異なる気がする)
        /// <summary>
        /// Readable names, kept separate from the two-letter message codes of ToString(emDevKind);
        /// unknown values give two spaces.
        /// </summary>
        public static string GetTargetName(emDevKind devKind)
        {
            switch (devKind)
            {
                case emDevKind.DSP: return "DSP";
                case emDevKind.FPGA: return "FPGA";
                case emDevKind.BPFPGA: return "BPFPGA";
                case emDevKind.TX_HH: return "TX HH";
                case emDevKind.TX_BP: return "TX BP";
                case emDevKind.RX_MCU: return "RX MCU";
                default: return "  ";
            }
        }

        #endregion

        #region バージョン文字列編集処理
        public static string GetVerString(byte[] alyver, bool verstring)
        {
            string verstr = String.Empty;
            // A null array gives an empty string.
            if (alyver == null) { return verstr; }
            if (verstring) // 文字列形式で表示したい場合
            {
                // The text form decodes the bytes as Shift_JIS, as used for 12-byte version
                // strings.
                verstr = System.Text.Encoding.GetEncoding("Shift_JIS").GetString(alyver);
            }
            else
            {
                foreach (byte num in alyver)
                {
                    if (verstr != string.Empty)
                        verstr += ".";
                    verstr += num.ToString("D3");
                }
            }
            return verstr;
        }
        #endregion


        #region FWData_Value_Func.cの移植(一部FWDataXmlの注意を参照する/もともとクラスだから)

        public static class EnumSize<T> where T : struct, IConvertible
        {
            /// <summary>
            /// The number of values Enum.GetValues reports for T, computed once per closed type on
            /// first use; for example, 4 for emMsgCont.
            /// </summary>
            public static int Count { get; } = Enum.GetValues(typeof(T)).Length;
        }
        #endregion


        #region フラッシュライタのメタデータのデータ形式
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ContainerHeaderStr
        {
            /// <summary>
            /// Marshals to 4 + 4 + 4 + 12 + 40 = 64 (0x40) bytes, matching the offsets in the field
            /// notes.
            /// </summary>
            public uint container_id;   // 00H~03H 全体の識別＝4byte コンテナバージョン
            public uint obj_num;        // コンテナ (FWのかたまり)に含まれるデバイス数 04H~07H 	= 全体のByte数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] rel_ver;      // 08H~0BH (コンテナ)リリースバージョン情報
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] reserve;      // 0CH~17H (コンテナ)リリースバージョンstring保存　多分アスキー保存
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] meta;         // 18H~3FH メタ情報(コンテナ)
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ContainerHeaderVerStringStr
        {
            /// <summary>
            /// Same fields as ContainerHeaderStr but with a 12-byte release version, so later
            /// fields shift and the total is 72 (0x48) bytes.
            /// </summary>
            public uint container_id;   // 00H~03H 全体の識別＝4byte コンテナバージョン
            public uint obj_num;        // コンテナ (FWのかたまり)に含まれるデバイス数 04H~07H 	= 全体のByte数
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] rel_ver;      // 08H~13H (コンテナ)リリースバージョンstring保存　多分アスキー保存
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] reserve;      // 14H~1FH 何でも上げる (使用不可)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] meta;         // 20H~47H メタ情報(コンテナ)40byte unicode 20byte
        }
        //ターゲットセット

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ObjectHeaderStr //0x40
        {
            /// <summary>
            /// 4 + 8 + 4 + 4 + 4 + 40 = 64 bytes. The Get* builders read object_id, obj_size,
            /// crc32, obj_ver and meta from it, and the 4-byte obj_ver selects the numeric format
            /// in SetVer.
            /// </summary>
            public uint object_id;          // 00~03H  機材区分(ターゲット) チップ区分(FPGA等) 4BYTE
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] reserve;      // 04H~0BH  なにもなし 
            public uint obj_size;           //0CH0FH ターゲットサイズ
            public uint crc32;              //10H13H   crc
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] obj_ver;          // 14H~17H ターゲットバージョン
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] meta;             // メタ情報
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ObjectHeaderVerStringStr
        {
            /// <summary>
            /// Same fields as ObjectHeaderStr with a 12-byte text version, 72 bytes in all.
            /// </summary>
            public uint object_id;          // 00~03H  機材区分(ターゲット) チップ区分(FPGA等) 4BYTE
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] reserve;      // 04H~0BH  なにもなし 
            public uint obj_size;           // 0C~0FH ターゲットサイズ
            public uint crc32;              // 10H~13H   crc
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] obj_ver;          //14H~1FH ターゲットバージョン
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] meta;             // メタ情報
        }

        // -------------------------------------------
        // ACK定義
        // -------------------------------------------
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpAck
        {
            /// <summary>
            /// A 10-byte ACK/NAK header plus a CR, 11 bytes, equal to TCP_LEN_ACK.
            /// </summary>
            public TcpAckNakHed hed;

            public byte endc;       // ターミネータ(CR)
        }

        // -------------------------------------------
        // ACK/NAK共通ヘッダ
        // -------------------------------------------
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpAckNakHed
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] cmd;    // コマンド
            public byte dlm0;     // デリミタ
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] reskind;  // 応答種別 ACK/NAK
            public byte dlm1;     // デリミタ
        }

        // -------------------------------------------
        // ANSWER(ダンプ)データ定義
        // -------------------------------------------
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpAnsDump
        {
            /// <summary>
            /// 17 + 1033 + 2 = 1052 bytes, equal to TCP_LEN_ANS_DUMP.
            /// </summary>
            public TcpAnsHed hed;
            public TcpAnsDumpPrm prm;
            public TcpCmdFoot foot;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpAnsDumpPrm
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] addr;     // ダンプアドレス     8d
            /// <summary>
            /// A full TCP_LEN_DATA_MAX block of dump bytes follows the 8-character address with no
            /// separator between them.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] data;     // ダンプデータ      1024d
            public byte dlm0;     // デリミタ
        }


        // -------------------------------------------
        // ANSWER下位共通ヘッダ
        // -------------------------------------------
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpAnsHed
        {
            /// <summary>
            /// 17 bytes: laid out like TcpCmdHed but without the hand byte and the delimiter after
            /// it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public byte[] cmd;      // コマンド
            public byte dlm0;       // デリミタ
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] model_id; // モデルID
            public byte dlm1;       // デリミタ
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] unit_no;  // 送信元ユニット番号
            public byte dlm2;       // デリミタ
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] cont;     // 継続種別
            public byte dlm3;       // デリミタ
        }

        // -------------------------------------------
        // ANSWERモデル情報応答データ定義
        // -------------------------------------------
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpAnsModel
        {
            public TcpAnsHed hed;
            public TcpAnsModelPrm prm;
            public TcpCmdFoot foot;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpAnsModelPrm
        {
            /// <summary>
            /// The fields total 4 + 5 × 14 + 1 = 75 bytes, and each version slot is TCP_LEN_VER
            /// wide.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] container_id;     // コンテナID
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] dsp_ver;          // DSPバージョン
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] fpga_ver;         // FPGAバージョン
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] txhh_ver;         // TX-HHバージョン
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] txbp_ver;         // TX-BPバージョン
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] mcu_ver;          // MCUバージョン
            public byte dlm0;              // デリミタ
        }
        #region NAK定義

        // -------------------------------------------
        // NAK定義
        // -------------------------------------------
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TcpNak
        {
            /// <summary>
            /// 10 + 2 + 2 = 14 bytes, equal to TCP_LEN_NAK.
            /// </summary>
            public TcpAckNakHed hed;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] errcode; // エラーコード
            public TcpCmdFoot foot;
        }

        #endregion
        #endregion
    }
}
