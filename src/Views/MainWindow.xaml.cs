using System;
using System.ComponentModel;
using System.Windows;
using Livet.Messaging;
using Livet.Messaging.Windows;
using VeldaLix.Models;
using VeldaLix.ViewModels;

namespace VeldaLix.Views {
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow:Window {
		/// <summary>
		/// ウィザード画面の生成(Glovalを最初に触るのはUIスレッドのここ)
		/// </summary>
		public MainWindow() {
			InitializeComponent();
			Gloval.GetInstance().MainWindowInstance=this;
			Gloval.VmInstance=new MainWindowViewModel(PageFrame.NavigationService);
			DataContext=Gloval.VmInstance;
			// ListMain.ChgList needs the device list made before the background search merges into it
			_=Gloval.GetInstance().LocateWindowViewModel.Members;
			StatusText.DataContext=Log.GetInstance();
			Gloval.VmInstance.Messenger.Raised+=Messenger_Raised;
			ContentRendered+=MainWindow_ContentRendered;
			Closing+=MainWindow_Closing;
		}

		/// <summary>
		/// Runs once, when the window is first shown: title, page 0 and the background thread.
		/// </summary>
		private void MainWindow_ContentRendered(object sender,EventArgs e) {
			ContentRendered-=MainWindow_ContentRendered;
			Gloval.VmInstance.Initialize();
		}

		private void MainWindow_Closing(object sender,CancelEventArgs e) {
			if(!Gloval.VmInstance.CanClose) {
				e.Cancel=true;
				Gloval.VmInstance.CloseCanceledCallback();
			}
		}

		private void Messenger_Raised(object sender,InteractionMessage message) {
			ConfirmationMessage confirm=message as ConfirmationMessage;
			if(confirm!=null) {
				MessageBoxResult result=MessageBox.Show(this,confirm.Text,confirm.Caption,confirm.Button,confirm.Image);
				confirm.Response=(result==MessageBoxResult.OK)||(result==MessageBoxResult.Yes);
				return;
			}
			WindowActionMessage action=message as WindowActionMessage;
			if((action!=null)&&(action.Action==WindowAction.Close)) {
				Close();
			}
		}
	}
}
