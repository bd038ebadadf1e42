using System.Windows;
using VeldaLix.Models;

namespace VeldaLix.Views {
	/// <summary>
	/// ファクトリーバンド入力ダイアログ
	/// </summary>
	public partial class BandDlg:Window {
		/// <summary>
		/// The band box starts with aDefBand; only OK stores the band in Gloval.FactBandStr.
		/// </summary>
		public BandDlg(string aModel,string aDefBand) {
			InitializeComponent();
			ModelText.Text=aModel;
			BandText.Text=aDefBand;
		}

		private void OkButton_Click(object sender,RoutedEventArgs e) {
			// Bands are four characters, padded with spaces, for example "DE2 ".
			Gloval.GetInstance().FactBandStr=BandText.Text.PadRight(4);
			DialogResult=true;
		}
	}
}
