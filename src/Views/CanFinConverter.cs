/*
 * Maps a bound int to a button caption: 4 gives "Close" and any other value gives "Cancel".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VeldaLix.Views {
	/// <summary>
	/// エクスポートの書き込みが終わったかどうかで,
	/// ボタン名を「Cancel」から「Close」に変更させる
	/// </summary>
	public class CanFinConverter : IValueConverter {
		public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			// Unboxing throws if the bound value is null or not a boxed int.
			int _value = (int)value;

			if (4 == _value) {
				return "Close";
			}

			return "Cancel";
		}

		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
