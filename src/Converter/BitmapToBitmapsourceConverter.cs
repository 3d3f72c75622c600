using System;
using System.Drawing;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace HotFolder.Converter {
	public class BitmapToBitmapsourceConverter : IValueConverter {
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Only System.Drawing.Bitmap is accepted; any other value, including null, throws
			// NotSupportedException.
			Bitmap bitmap = value as Bitmap;
			if (bitmap == null)
			{
				throw new NotSupportedException();
			}
			// GetHbitmap creates a GDI bitmap handle from which the WPF BitmapSource is built.
			BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			return bitmapSource;
		}

		/// <summary>
		/// One-way converter: converting back is never supported.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
		#endregion
	}
}
