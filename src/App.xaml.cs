using System.Windows;
using Livet;
using VeldaLix.Models;

namespace VeldaLix
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Command line; [0] is the firmware ZIP that MainWindowViewModel.Initialize takes.
        /// </summary>
        public static string[] CommandLineArgs;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            CommandLineArgs = e.Args;
            DispatcherHelper.UIDispatcher = Dispatcher;
            log4net.Config.XmlConfigurator.Configure();
            Log.GetInstance().LogDelate();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // 展開・変換した一時ファイルを削除
            Gloval.GetInstance().Dispose();
        }
    }
}
