/*
 * Page bound to Gloval's LocateWindowViewModel, the same instance whose Members MainWindow reads
 * when it starts.
 */
using System.Windows.Controls;
using VeldaLix.Models;

namespace VeldaLix.Views {
	/// <summary>
	/// PageLocate.xaml の相互作用ロジック
	/// </summary>
	public partial class PageLocate:Page {
		public PageLocate() {
			InitializeComponent();
			DataContext=Gloval.GetInstance().LocateWindowViewModel;
		}

	}

}
