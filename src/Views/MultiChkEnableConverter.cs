/*
 * Decides whether a radio button is enabled from a multi-binding of the model name and the
 * receiver band, plus the button number as the converter parameter. The model family is picked by
 * substring, with the first match in the else-if order winning, and within it each button needs a
 * substring in the view model's ZipInModel or TargetZipFile. For buttons 2 and 3 of DR3120, R5220
 * and R3210N, a matching zip entry defers to Gloval.IsOkBand, which compares the receiver band
 * with the global ZipBand. Every path that has not returned earlier logs the inputs at debug level
 * and yields false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VeldaLix.Views {
	/// <summary>
	/// ラジオボタンの可用制御
	/// </summary>
	public class MultiChkEnableConverter : IMultiValueConverter {
		public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// 型番名[0], 受信機band[1], param
			// つまり, 型番名と, ユーザ操作番と, ターゲットバンド一致
			string model = (string)value[0];// LORVEVEX-R3210Nとか
			// Both values are cast to string, so the multi-binding must supply strings; a null
			// model throws at the first IndexOf.
			string rxBand = (string)value[1];	// 36とか

			// ZipBand is read once per call, before the model branch, and it also goes into the
			// final debug log.
			string zipBand = Models.Gloval.GetInstance().ZipBand;
			string _param = (string)parameter;

			// 単独, ターゲットbandが含まれていれば使用可能とする

			if (0 <= model.IndexOf("DR3120")) {
				if ("1".Equals(_param)) {
					// ｚｉｐファイルの中にDR3120が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("DR3120")) {
						return true;
					}
				}
				if ("2".Equals(_param)) {
					// ｚｉｐファイルの中にDT310が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("DT310")) {
						// Here the IsOkBand result decides the outcome, true or false, and is
						// logged before it is returned.
						bool ret = Models.Gloval.GetInstance().IsOkBand(rxBand, zipBand);
						Models.Log.GetInstance().Out(
							string.Format("temp1[{0}]", ret), Models.Log.Level.Debug);
						return ret;
					}
				}

				if ("3".Equals(_param)) {
					// ｚｉｐファイルの中にもう一方のDT310が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("DT310")) {
						bool ret = Models.Gloval.GetInstance().IsOkBand(rxBand, zipBand);
						Models.Log.GetInstance().Out(
							string.Format("temp2[{0}]", ret), Models.Log.Level.Debug);
						return ret;

					}
				}
			}
			else if (0 <= model.IndexOf("R5220")) {
				if ("1".Equals(_param)) {
					// ターゲットファイル名にR5220が含まれる
					if (0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("R5220")) {
						return true;
					}
				}
				if ("2".Equals(_param)) {
					// ｚｉｐファイルの中にT5201が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T5201")) {
						return Models.Gloval.GetInstance().IsOkBand(rxBand, zipBand);
					}
				}
				if ("3".Equals(_param)) {
					// ｚｉｐファイルの中にT5202が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T5202")) {
						return Models.Gloval.GetInstance().IsOkBand(rxBand, zipBand);
					}
				}
			}
			else if (0 <= model.IndexOf("CHG3N") || 0 <= model.IndexOf("CHG4N")) {
				if ("1".Equals(_param)) {
					// ターゲットファイル名にCHG3Nが含まれる
					// ターゲットファイル名にCHG4Nが含まれる
					if (0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("CHG3N")
					|| 0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("CHG4N")) {
						return true;
					}
				}
			}
			else if (0 <= model.IndexOf("RU19080")) {
				if ("1".Equals(_param)) {
					// ターゲットファイル名にRU19080が含まれる
					if (0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("RU19080")) {
						return true;
					}
				}
			}
			else if (0 <= model.IndexOf("R3210N")) {
				// Unlike the single-value enable converter, button 1 here checks the target file
				// name rather than the zip contents.
				if ("1".Equals(_param)) {
					// ターゲットファイル名にR3210Nが含まれる
					if (0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("R3210N")) {
						return true;
					}
				}
				if ("2".Equals(_param)) {
					// ｚｉｐファイルの中にT3201が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T3201")) {
						// Example: model "LORVEVEX-R3210N", parameter "2" and "T3201" in
						// ZipInModel return IsOkBand(rxBand, zipBand); without "T3201", control
						// reaches the debug log and returns false.
						return Models.Gloval.GetInstance().IsOkBand(rxBand, zipBand);
					}
				}
				if ("3".Equals(_param)) {
					// ｚｉｐファイルの中にT3202が含まれる
					if (0 <= Models.Gloval.VmInstance.ZipInModel.IndexOf("T3202")) {
						return Models.Gloval.GetInstance().IsOkBand(rxBand, zipBand);
					}
				}
			}
			else if (0 <= model.IndexOf("T3205")) {
				if("1".Equals(_param)) {
					// ターゲットファイル名にT3205が含まれる
					if (0 <= Models.Gloval.VmInstance.TargetZipFile.IndexOf("T3205")) {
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
			else {
				// An unrecognised model is logged as an error and still falls through to the debug
				// log and false.
				Models.Log.GetInstance().Out(
					string.Format("MultiChkEnableConverter Err model[{0}]", model),
					Models.Log.Level.Error);
			}

			Models.Log.GetInstance().Out(
				string.Format("model[{0}] rxband[{1}] zipband[{2}] pram[{3}]", model, rxBand, zipBand, _param),
				Models.Log.Level.Debug);

			return false;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
