using System.Windows.Controls;
using VeldaLix.Models;

namespace VeldaLix.Views {
	/// <summary>
	/// PageProgress.xaml の相互作用ロジック
	/// </summary>
	public partial class PageProgress:Page {
		/// <summary>
		/// インストール中プログレスページの生成
		/// </summary>
		public PageProgress() {
			InitializeComponent();
			// Binds to the shared wizard view model, so progress values come from other pages'
			// state.
			DataContext=Gloval.VmInstance;
		}

	}

}
