/*
 * Maps a boolean binding value to one of two configurable Visibility values and back. The defaults
 * are Visible for true and Collapsed for false.
 */
namespace HotFolder.Converter {
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	[ValueConversion(typeof (bool), typeof (Visibility))]
	public sealed class BoolToVisibilityConverter : IValueConverter {
		public BoolToVisibilityConverter() {
			// set defaults
			TrueValue = Visibility.Visible;
			FalseValue = Visibility.Collapsed;
		}

		public Visibility TrueValue { get; set; }
		public Visibility FalseValue { get; set; }

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Any value that is not a bool, including null, gives null instead of a Visibility.
			if (!(value is bool)) {
				return null;
			}
			return (bool) value ? TrueValue : FalseValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			// TrueValue is checked first, so if both properties are set to the same value,
			// ConvertBack returns true; any other value gives null.
			if (Equals(value, TrueValue)) {
				return true;
			}
			if (Equals(value, FalseValue)) {
				return false;
			}
			return null;
		}

		#endregion
	}
}
