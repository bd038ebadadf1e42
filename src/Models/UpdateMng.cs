/*
 * Declares Win32 calls for showing a window and bringing it to the foreground, plus enums of step,
 * status and result codes.
 */
using System.Runtime.InteropServices;

namespace VeldaLix.Models
{
	internal static class NativeMethods
	{
        [DllImport("User32.dll")]
        public static extern int ShowWindow(System.IntPtr hWnd, int nCmdShow);
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(System.IntPtr hWnd);
        /// <summary>
        /// The value passed as nCmdShow to ShowWindow.
        /// </summary>
        public const int SW_SHOWNORMAL = 1;
	}

    public enum eProc
    {
        NONE,
        RX1,
        RX2,
        RX3,
        DSP,
        FPGA,
        TX1,
        TX2,
        TX3,
        RX4_FACT,
        IEM_START,
        IEMBP,
        IEM_VERIFY,
        IEMBP_FPGA,
        IEM_VERIFY_FPGA,
        RESETONLY
    }

    public enum eProcKind
    {
        /// <summary>
        /// Starting at -1 makes BOOTLODER 0, matching the numbers noted beside the members.
        /// </summary>
        NONE = -1,
        BOOTLODER, //0
        MCU_SEND, //1
        TXWAIT,   // TX MCUがファームウェアを取得する間待つ
        DSP_SEND, //3
        FPGA_SEND,//4
        NORMALUP, //5
        TX_SEND,  //6
        R5220_FACTLAST, //7
        WRITE_MAC,        
        IMEBP_SEND,
        IMEBP_VERIFY,
        IMEBP_ZERO,
        RESETONLY
    }

    public enum eStat
    {
        /// <summary>
        /// IDEL is first, so it is the default value of an eStat field.
        /// </summary>
        IDEL,
        RUNNING,
        OK_DONE,
        NG_DONE,
    }
    /// <summary>
    /// FALSE and TRUE are fixed at 0 and 1, so casting those ints gives the matching member; NONE
    /// is -1.
    /// </summary>
    public enum eProgSendResult
    {
        NONE = -1,
        FALSE = 0,
        TRUE = 1
    }

    public enum enumActKind
    {
        NONE = -1,
        CON1,
        GET_MODE1,
        GET_BAND,
        RESET1,
        CON2,
        GET_MODE2,
        TRANCE,
        RESET2,
        GET_TX,
        DSP_FPGA,
        DISCON,
        ZIPVER,
        WRITE_MAC,
        IMEBP_VERIFY,
        IMEBP_ZERO,
        TRANCE_BPFPGA,
        FNISH,
    };
}
