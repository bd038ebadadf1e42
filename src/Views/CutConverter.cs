/*
 * Trims leading and trailing white space from a bound string for one-way display; a null value
 * makes Trim throw NullReferenceException.
 */
using System;
using System.Windows.Data;

namespace VeldaLix.Views {
	/// <summary>
	/// ProductNameのバインディング用Converter.
	/// </summary>
	public class CutConverter : IValueConverter {
		/// <summary>
		/// 文字列の前後の空白を取り除きます.
		/// </summary>
		public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			string temp = (string)value;

			return temp.Trim();
		}

		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
