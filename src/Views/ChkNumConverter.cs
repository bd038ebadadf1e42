using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VeldaLix.Views {
	/// <summary>
	/// ラジオボタンの選択状況をbool from intで判断
	/// </summary>
	public class ChkNumConverter : IValueConverter {
		/// <summary>
		/// Checks the button whose number is the parameter when the selection equals it; 1 to 3 are
		/// the only numbers handled.
		/// </summary>
		public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			// The source must be an int; null or another type throws here.
			int intvalue = (int)value;
			string strparam = (string)parameter;

			if ("1".Equals(strparam)) {
				if (1 == intvalue) return true;
			}

			if ("2".Equals(strparam)) {
				if (2 == intvalue) return true;
			}

			if ("3".Equals(strparam)) {
				if (3 == intvalue) return true;
			}

			return false;
		}

		/// <summary>
		/// A checked button writes back its number; an unchecked one writes nothing, since it is
		/// unchecked when another button of the row is chosen.
		/// </summary>
		public object ConvertBack(object value, Type type, object parameter, System.Globalization.CultureInfo culture) {
			bool boolvalue = (bool)value;
			string strparam = (string)parameter;

			if ("1".Equals(strparam)) {
				if(boolvalue) return 1;
			}

			if ("2".Equals(strparam)) {
				if(boolvalue) return 2;
			}

			if ("3".Equals(strparam)) {
				if(boolvalue) return 3;
			}

			return Binding.DoNothing;
		}
	}
}
