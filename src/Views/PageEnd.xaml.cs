/*
 * Page bound to the shared main view model in Gloval.VmInstance, read once when built.
 */
using System.Windows.Controls;
using VeldaLix.Models;

namespace VeldaLix.Views {
	/// <summary>
	/// PageEnd.xaml の相互作用ロジック
	/// </summary>
	public partial class PageEnd:Page {
		public PageEnd() {
			InitializeComponent();
			DataContext=Gloval.VmInstance;
		}

	}

}
