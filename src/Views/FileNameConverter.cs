/*
 * Reduces a bound file path to its file name part for one-way display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VeldaLix.Views {
	/// <summary>
	/// ファイルの絶対パスから, ファイル名部分のみを得る
	/// </summary>
	public class FileNameConverter : IValueConverter {
		public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			string _value = (string)value;

			// For example "C:\work\a.zip" becomes "a.zip"; a null path returns null, and a path
			// ending in a separator gives an empty string.
			_value = System.IO.Path.GetFileName(_value);

			return _value;
		}

		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
