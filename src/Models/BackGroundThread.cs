/*
 * Runs an endless background loop that keeps a shared list of discovered devices. When Gloval
 * reports a fixed IP, each two-second pass only tests whether a TCP connection to a fixed address
 * succeeds and stores the outcome in IsConDefIP. Otherwise, each one-second pass runs a UPnP
 * search through FindBy, unless WaitSec is still counting down. FindBy clears and refills
 * mBackGraundList while holding Gloval's dataLock.
 */
using System;
using System.Collections.Generic;

namespace VeldaLix.Models
{
    //クラスの説明：スレッド処理をするクラスです。
    static class BackGroundThread
    {
        /// <summary>
        /// Rebuilt from scratch by each search, under Gloval.GetInstance().dataLock.
        /// </summary>
        public static List<RowMember> mBackGraundList = new List<RowMember>();

        #region スレッド処理

        /// <summary>
        /// Seconds to hold off the search. While it is nonzero, each one-second pass logs the
        /// remaining count and decrements it instead of searching.
        /// </summary>
        static public uint WaitSec = 0;

        public static bool IsConDefIP = false;

        public static DateTime LastBackThreadMakeTime = new DateTime(2000, 1, 1, 1, 0, 0);
        public static DateTime LastMergeTime = new DateTime(2000, 1, 1, 1, 0, 0);

        public static void ThreadFunction()
        {
            Log.GetInstance().Out(String.Format("BackGroundThread Start"), Log.Level.Debug);
            IsConDefIP = false;
            Log.GetInstance().CoreDumpLogDelate();
            for (; ; )
            {
                // In fixed-IP mode the search and the WaitSec countdown are both skipped. The
                // connection is opened and closed only to record whether it succeeded.
                if (Gloval.GetInstance().IsFixIP())
                {
                    TcpControl tcpCtl = new TcpControl();
                    if (tcpCtl.Connect("192.168.0.20") == true)
                    {
                        IsConDefIP = true;
                        tcpCtl.DisConnect();
                    }
                    else
                    {
                        IsConDefIP = false;
                        tcpCtl.DisConnect();
                    }
                    System.Threading.Thread.Sleep(2000);
                    continue;
                }

                    if (WaitSec == 0)
                    {
                        FindBy();
                        Log.GetInstance().Out(String.Format("WIndowsAPI Search Done"), Log.Level.Debug);
                    }
                    else
                    {
                        Log.GetInstance().Out(String.Format("FindBy CountDown Last[{0}]Seccond", WaitSec), Log.Level.Debug);
                    }
                    System.Threading.Thread.Sleep(1000);

                    if(0 < WaitSec)
                    {
                        WaitSec--;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Counts occurrences of c by how much shorter the string gets when all of them are
        /// removed. Example: "a:b:c" with ':' gives 5 - 3 = 2.
        /// </summary>
        public static int CountChar(string s, char c)
        {
            return s.Length - s.Replace(c.ToString(), "").Length;
        }
        public static void FindBy()
        {
			try
			{
                UPNPLib.UPnPDeviceFinder udf = new UPNPLib.UPnPDeviceFinder();
                UPNPLib.UPnPDevices devs = (UPNPLib.UPnPDevices)udf.FindByType("urn:schemas-upnp-org:device:ATCUDevice:1", 0);

                // The list is emptied and refilled inside the lock. If an exception stops the
                // loop, the list keeps only the devices added before it and the error is logged
                // below.
                lock (Gloval.GetInstance().dataLock)
                {
                    mBackGraundList.Clear();

                    foreach (UPNPLib.UPnPDevice fDevice in devs)
                    {
                        RowMember device = new RowMember(null); //保持される UPnPDevice

                        // Only devices whose friendly name contains one of the two marker strings
                        // are kept.
                        if (0 <= fDevice.FriendlyName.IndexOf("LORVEVEX-") || 0 <= fDevice.FriendlyName.IndexOf("ATUC"))
                        {
							if (String.IsNullOrEmpty(fDevice.PresentationURL)) { continue; }

							string IPaddress = fDevice.PresentationURL.Replace("http://", "");
							IPaddress = IPaddress.Replace("/", "");

							string[] strs = IPaddress.Split(':');
							IPaddress = strs[0];

							device.ModelNameRow = fDevice.FriendlyName;         //表示する 型名などをセット
							device.IpAdrRow = IPaddress;                        //表示する IPアドレスをセット
							// When the model number has at least two colons, the band code is its
							// third colon-separated field, e.g. A:B:C gives C. Otherwise the band
							// code is empty.
							if (1 < CountChar(fDevice.ModelNumber, ':'))
							{
								string[] numstrs = fDevice.ModelNumber.Split(':');
								device.BandCodeRow = numstrs[2].Replace(":", "");//表示する 帯域コード をセット
							}
							else
							{
								device.BandCodeRow = string.Empty;//表示する 帯域コード をセット
							}
							device.ChkNumRow = 0;//表示する チェックナンバー をセット
							device.DelCounter = 0;//表示する 削除カウンター をセット

							mBackGraundList.Add(device);
							// Updated for each stored device, so it holds the time the latest
							// matching device was added.
							LastBackThreadMakeTime = DateTime.Now;
						}
                    }
                }
            }
			catch (Exception eErr)
			{
				Log.GetInstance().Out(String.Format("FindBy Exception[{0}]", eErr.Message), Log.Level.Error);
			}
        }
    }
}
