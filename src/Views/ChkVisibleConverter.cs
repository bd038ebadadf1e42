/*
 * Chooses a radio button's visibility from the bound model string and the button number in the
 * converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VeldaLix.Views {
	/// <summary>
	/// ラジオボタンの可視制御
	/// </summary>
	public class ChkVisibleConverter : IValueConverter {

		public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			string model = (string)value;
			string _param = (string)parameter;

			// ラジオボタンを非表示にする条件分岐

			if ("LORVEVEX-DR3120".Equals(model)) {
				return Visibility.Visible;
			}
			if ("LORVEVEX-R5220".Equals(model)) {
				return Visibility.Visible;
			}
			// These models show only button 1; any parameter other than "2" or "3", null included,
			// stays visible.
			if ("LORVEVEX-CHG3N".Equals(model) || "LORVEVEX-CHG4N".Equals(model) || "LORVEVEX-RU19080".Equals(model)) {
				if ("2".Equals(_param) || "3".Equals(_param)) {
					return Visibility.Hidden;
				}
				return Visibility.Visible;
			}
			if ("LORVEVEX-R3210N".Equals(model)) {
				return Visibility.Visible;
			}

			// T3205 hides only button 3.
			if ("LORVEVEX-T3205".Equals(model)) {
				if ("3".Equals(_param)) {
					return Visibility.Hidden;
				}
				return Visibility.Visible;
			}

			// Unknown or null models hide every button; Hidden still reserves layout space, unlike
			// Collapsed.
			return Visibility.Hidden;
		}

		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
