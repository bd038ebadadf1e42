/*
 * Wraps one shared log4net logger so that the rest of the program writes through a single
 * instance. Out writes at the chosen level and also pushes the text into lastmsg on the WPF
 * dispatcher, which raises a change notification for bound views. LogFileOnly writes to the log
 * only. LogDelate reads KeepDays from the log4net configuration section, records the first file
 * appender's path in CurrentLogFile and prunes that folder. ErrSnap copies that file into the temp
 * folder as an .errlog, and CoreDumpLogDelate prunes those copies after seven days.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;
using Livet;

namespace VeldaLix.Models
{
    public sealed class Log : NotificationObject
    {
        /// <summary>
        /// Created eagerly on first use of the type; the constructor is private, so GetInstance is
        /// the only way to reach it.
        /// </summary>
        private static Log _Instance = new Log();

        /// <summary>
        /// Filled in by LogDelate from the first FileAppender found; ErrSnap copies whatever path
        /// it holds.
        /// </summary>
        private string _CurrentLogFile;
        private string _lastmsg;

        public static Log GetInstance() {
            return _Instance;
        }

        /// <summary>
        /// An out-of-range value cast to this enum falls to the default branch in Out and
        /// LogFileOnly and is written as Debug.
        /// </summary>
        public enum Level
        {
            Debug = 0,
            Info,
            Error
        }
        /// <summary>
        /// Named after the declaring type, found through reflection, so entries carry this class as
        /// their logger name.
        /// </summary>
        static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Log()
        {
        }

        public string CurrentLogFile
        {
            get
            {
                return _CurrentLogFile;
            }
            // Setting it raises no change notification, unlike lastmsg.
            set
            {
                if (_CurrentLogFile == value) return;
                _CurrentLogFile = value;
            }
        }
        public string lastmsg
        {
            get { 
                return _lastmsg;
            }
            set
            {
                // The assignment runs synchronously on the UI thread through Application.Current's
                // dispatcher, so it needs a running WPF application, and a caller on a worker
                // thread blocks until the UI thread has handled it. Because of the equality check
                // inside, repeating the same message raises no PropertyChanged.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (_lastmsg == value) return;

                    _lastmsg = value;
                    RaisePropertyChanged();
                }));
            }
        }

        /// <summary>
        /// ログ出力（最終メッセージも更新）
        /// </summary>
        /// <param name="aStr"></param>
        /// <param name="aLvl"></param>
        public void Out(string aStr,Level aLvl = Level.Debug)
        {
            try
            {
                switch (aLvl)
                {
                    // default sits with Debug so any unexpected level is still written.
                    default:
                    case Level.Debug:
                    logger.Debug(aStr);
                    break;
                    case Level.Info:
                    logger.Info(aStr);
                    break;
                    case Level.Error:
                    logger.Error(aStr);
                    break;
                }
                // Set only after log4net accepts the text; a failure in either step is caught
                // below and goes only to debug output.
                lastmsg = aStr;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same level mapping as Out but leaves lastmsg untouched, so the dispatcher is
        /// not involved and nothing bound to the last message changes.
        /// </summary>
        public void LogFileOnly(string aStr, Level aLvl = Level.Debug)
        {
            try
            {
                switch (aLvl)
                {
                    default:
                    case Level.Debug:
                        logger.Debug(aStr);
                        break;
                    case Level.Info:
                        logger.Info(aStr);
                        break;
                    case Level.Error:
                        logger.Error(aStr);
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Log Copy 
        /// </summary>
        public void ErrSnap()
        {
            try
            {
                // The hour format "H" has no padding, so 9:05:03 ends the stamp in -90503 while
                // 21:05:03 ends it in -210503. File.Copy does not overwrite, so a second snapshot
                // within the same second throws; so does an unset CurrentLogFile. Both cases end
                // in the catch below.
                string outFileName = Path.GetTempPath() + @"VeldaLix-" + System.DateTime.Now.ToString("yyyyMMdd-Hmmss") + ".errlog";
                File.Copy(CurrentLogFile, outFileName);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Log Delate(Keep 7 day)
        /// </summary>
        public void CoreDumpLogDelate()
        {
            try
            {
                var stw = Stopwatch.StartNew();
                // Log File Routing
                string DirName = Path.GetTempPath();
		        // The cutoff is today's midnight minus seven days, so time of day is ignored. On
		        // any day, files last written before midnight seven days earlier are removed.
		        int KeepDays = 7;

			    if (!string.IsNullOrEmpty(DirName))
			    {
				    DirectoryInfo di = new DirectoryInfo(DirName);
				    foreach (FileInfo fi in di.GetFiles())
				    {
					    var ext = Path.GetExtension(fi.Name);
					    // The extension match is exact and case-sensitive, and the name must also
					    // contain "VeldaLix", the prefix ErrSnap uses, so other temp files are
					    // left alone.
					    if (ext == ".errlog")
					    {
						    if (0 <= fi.Name.IndexOf("VeldaLix"))
						    {
							    if (fi.LastWriteTime < DateTime.Today.AddDays(-KeepDays))
							    {
								    Out(string.Format("errlog: Delete[{0}]", fi.Name),Level.Debug);
								    fi.Delete();
							    }
						    }
					    }
				    }
			    }
                Out(string.Format("CoreDumpLogDelate [{0}]ms", stw.ElapsedMilliseconds), Level.Debug);
            }
            catch (Exception ex) {
                // Errors here are reported through Out, so they also become lastmsg.
                Out(string.Format("CoreDumpLogDelate Error[{0}]", ex.Message),Level.Debug);
            }
        }
        /// <summary>
        /// log4net Log Delate(Keep days from config)
        /// </summary>
        public void LogDelate()
        {
            try
            {
                // Log File Routing
                string DirName = string.Empty;
                // 999 doubles as a not-found marker. The outer loop stops at the first appender
                // element that has a KeepDays child; if none has one, only files older than 999
                // days are removed.
                int KeepDays = 999; // log save days

                // If the log4net section is missing, xmlNode is null and the next line throws, so
                // the catch at the end skips all pruning.
                var xmlNode = System.Configuration.ConfigurationManager.GetSection("log4net") as System.Xml.XmlElement;
                var xmlNodeList = xmlNode.SelectNodes("appender");
                foreach (System.Xml.XmlNode xmlNodeW in xmlNodeList)
                {
                    var childNodeList = xmlNodeW.ChildNodes;
                    foreach (System.Xml.XmlNode childNode in childNodeList)
                    {
                        if (childNode.Name == "KeepDays")
                        {
                            // A failed parse leaves KeepDays at 0, which also ends the search and
                            // makes today's midnight the cutoff. A parsed value of exactly 999
                            // keeps the search going.
                            int.TryParse(childNode.InnerText, out KeepDays);
                            Out(string.Format("LOG: keep Days[{0}]",KeepDays),Level.Debug);
                            break;
                        }
                    }
                    if (KeepDays != 999)
                    {
                        break;
                    }
                }
                // Only the first FileAppender across all repositories is used; its folder becomes
                // the pruning target and its path is kept for ErrSnap.
                var repos = LogManager.GetAllRepositories();
                foreach (var repository in repos)
                {
                    foreach (var appender in repository.GetAppenders())
                    {
                        var fileAppender = appender as log4net.Appender.FileAppender;
                        if (fileAppender != null)
                        {
                            CurrentLogFile = fileAppender.File;
                            DirName = Path.GetDirectoryName(fileAppender.File);
                            Out(string.Format("LOG: Output Current[{0}]",CurrentLogFile),Level.Debug);
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(DirName))
                    {
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(DirName))
                {
                    DirectoryInfo di = new DirectoryInfo(DirName);
                    // Every file in that folder is judged by age alone, not by name or extension.
                    // For example, KeepDays 30 removes any file there last written before midnight
                    // thirty days back.
                    foreach (FileInfo fi in di.GetFiles())
                    {
                        if (fi.LastWriteTime < DateTime.Today.AddDays(-KeepDays))
                        {
                            Out(string.Format("LOG: Delete[{0}]", fi.Name),Level.Debug);
                            fi.Delete();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

    }
}
