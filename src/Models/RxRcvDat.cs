namespace VeldaLix.Models
{
    //TCP受信データ定義
    public static class RxRcvDat
    {
        public static string VersionStr;
        public enum eRxMode
        {
            /// <summary>
            /// None and NORMAL share 0, so a reset value cannot be told apart from a reported
            /// NORMAL mode.
            /// </summary>
            None = 0,
            NORMAL = 0,
            MENTE = 1,
            LODER = 2,
            SERVICE = 3,
            TX_UPDATE = 4,
        }
        public static eRxMode RxMode;

        public static string FactBandStr;
        public static string ModelStr;

        public static void Init()
        {
            VersionStr = string.Empty;
            RxMode = eRxMode.None;
            FactBandStr = string.Empty;
            ModelStr = string.Empty;
        }

    }
}
