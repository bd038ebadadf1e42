/*
 * Expands a bound model name into a longer display label that lists its companion units; unmatched
 * names, such as RU19080, are returned unchanged.
 */
using System;
using System.Windows.Data;

namespace VeldaLix.Views {
	/// <summary>
	/// ProductNameのバインディング用Converter.
	/// </summary>
	public class ModelNameConverter : IValueConverter {
		public object Convert(object value,
			Type targetType,
			object parameter,
			System.Globalization.CultureInfo culture) {

			string temp = (string)value;

			if ("LORVEVEX-DR3120".Equals(temp)) {
				return "LORVEVEX-DR3120(RX) / DT3101(BP) / DT3102(HH)";
			}
			if ("LORVEVEX-R5220".Equals(temp)) {
				return "LORVEVEX-R5220(RX) / T5201(BP) / T5202(HH)";
			}
			// CHG4N is given the CHG3N label, so both models display the same text.
			if ("LORVEVEX-CHG3N".Equals(temp) || "LORVEVEX-CHG4N".Equals(temp)) {
				return "LORVEVEX-CHG3N(RX)";
			}
			if ("LORVEVEX-R3210N".Equals(temp)) {
				return "LORVEVEX-R3210N(RX) / T3201(BP) / T3202(HH)";
			}
			if ("LORVEVEX-T3205".Equals(temp)) {
				return "LORVEVEX-T3205(TX) / R3250(BP)";
			}

			// A null value passes through as null.
			return temp;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
