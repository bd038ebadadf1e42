/*
 * Decides whether a radio button is enabled, from the bound model string and the button number
 * passed as the converter parameter ("1" to "3"). For each known model, a button is enabled only
 * when a given substring appears in the view model's ZipInModel text or, for some buttons, in its
 * TargetZipFile name. Any model, parameter or missing substring left unmatched falls through to
 * false, so unknown models leave every button disabled. Binding is one-way, since ConvertBack
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VeldaLix.Views {
	/// <summary>
	/// ラジオボタンの可用制御
	/// </summary>
	public class ChkEnableConverter : IValueConverter {
		public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			// A null model matches no Equals check below and so yields false.
			string model = (string)value;
			string _param = (string)parameter;
			// 単独, ターゲットbandが含まれていれば使用可能とする

			if ("LORVEVEX-DR3120".Equals(model)) {
				if ("1".Equals(_param)) {
					// ｚｉｐファイルの中にDR3120が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("DR3120")) {
						return true;
					}
				}
				// Buttons 2 and 3 both test for "DT310", so they are enabled or disabled together.
				if ("2".Equals(_param)) {
					// ｚｉｐファイルの中にDT310が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("DT310")) {
						return true;
					}
				}
				if ("3".Equals(_param)) {
					// ｚｉｐファイルの中にもう一方のDT310が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("DT310")) {
						return true;
					}
				}
			}

			if ("LORVEVEX-R5220".Equals(model)) {
				// Button 1 of this model checks the target zip file name, not the zip contents.
				if ("1".Equals(_param)) {
					// ターゲットファイル名にR5220が含まれる
					if (0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("R5220")) {
						return true;
					}
				}
				if ("2".Equals(_param)) {
					// ｚｉｐファイルの中にT5201が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T5201")) {
						return true;
					}
				}
				if ("3".Equals(_param)) {
					// ｚｉｐファイルの中にT5202が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T5202")) {
						return true;
					}
				}
			}

			// CHG3N and CHG4N share one rule, where either substring in the file name enables
			// button 1; buttons 2 and 3 have no rule and stay false.
			if ("LORVEVEX-CHG3N".Equals(model) || "LORVEVEX-CHG4N".Equals(model)) {
				if ("1".Equals(_param)) {
					// ターゲットファイル名にCHG3Nが含まれる
					// ターゲットファイル名にCHG4Nが含まれる
					if (0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("CHG3N")
					|| 0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("CHG4N")) {
						return true;
					}
				}
			}

			if ("LORVEVEX-R3210N".Equals(model)) {
				if ("1".Equals(_param)) {
					// ｚｉｐファイルの中にR3210Nが含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("R3210N")) {
						return true;
					}
				}
				if ("2".Equals(_param)) {
					// ｚｉｐファイルの中にT3201が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T3201")) {
						return true;
					}
				}
				if ("3".Equals(_param)) {
					// ｚｉｐファイルの中にT3202が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T3202")) {
						return true;
					}
				}
			}

			if ("LORVEVEX-RU19080".Equals(model)) {
				if ("1".Equals(_param)) {
					// ターゲットファイル名にRU19080が含まれる
					if (0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("RU19080")) {
						return true;
					}
				}
			}

			if ("LORVEVEX-T3205".Equals(model)) {
				if("1".Equals(_param)) {
					// ｚｉｐファイルの中にT3205が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T3205")) {
						return true;
					}
				}
				if ("2".Equals(_param)) {
					// ｚｉｐファイルの中にR3250が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("R3250")) {
						return true;
					}
				}
			}
			return false;
		}

		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
