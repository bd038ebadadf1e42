/*
 * Page that binds to the main view model MainWindow stores in Gloval.VmInstance, taken when the
 * page is built.
 */
using System.Windows.Controls;
using VeldaLix.Models;

namespace VeldaLix.Views {
	/// <summary>
	/// PageFileSelect.xaml の相互作用ロジック
	/// </summary>
	public partial class PageFileSelect:Page {
		public PageFileSelect() {
			InitializeComponent();
			DataContext=Gloval.VmInstance;
		}

	}

}
