/*
 * Page bound to Gloval's ZipMakeViewModel; that view model's Initialize runs on every Loaded
 * event, not only the first, so coming back to the page sets it up again.
 */
using System.Windows;
using System.Windows.Controls;
using VeldaLix.Models;

namespace VeldaLix.Views {
	/// <summary>
	/// PageMakezip.xaml の相互作用ロジック
	/// </summary>
	public partial class PageMakezip:Page {
		public PageMakezip() {
			InitializeComponent();
			DataContext=Gloval.GetInstance().ZipMakeViewModel;
			Loaded+=PageMakezip_Loaded;
		}

		private void PageMakezip_Loaded(object sender,RoutedEventArgs e) {
			// 画面表示でErrorsと出力先を初期化
			Gloval.GetInstance().ZipMakeViewModel.Initialize();
		}

	}

}
