/*
 * Colours a bound connection message red when it contains "waiting" and black otherwise, creating
 * a new brush on each call.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace VeldaLix.Views {
	/// <summary>
	/// 接続メッセージの文字色のバインディング用Converter.
	/// 待機中のメッセージは赤で表示する
	/// </summary>
	public class IpConMsgConverter : IValueConverter {
		public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			string _value = (string)value;

			// IndexOf here is case-sensitive and culture-aware, so "Waiting" stays black; a null
			// message throws.
			if(0 <= _value.IndexOf("waiting")) {
				return new SolidColorBrush(Colors.Red);
			}

			return new SolidColorBrush(Colors.Black);
		}

		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}


}
