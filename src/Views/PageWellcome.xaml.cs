/*
 * Page whose bindings read the main view model that MainWindow places in Gloval.VmInstance.
 */
using System.Windows.Controls;
using VeldaLix.Models;

namespace VeldaLix.Views {
	/// <summary>
	/// PageWellcome.xaml の相互作用ロジック
	/// </summary>
	public partial class PageWellcome:Page {
		public PageWellcome() {
			InitializeComponent();
			DataContext=Gloval.VmInstance;
		}

	}

}
