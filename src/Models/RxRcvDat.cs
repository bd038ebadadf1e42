namespace VeldaLix.Models
{
    //TCP受信データ定義
    public static class RxRcvDat
    {
        public static string VersionStr;
        public enum eRxMode
        {
            /// <summary>
            /// None is the reset value, apart from every mode a device reports.
            /// </summary>
            None = -1,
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
