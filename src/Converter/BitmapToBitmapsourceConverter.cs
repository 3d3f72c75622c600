using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace HotFolder.Converter {
	public class BitmapToBitmapsourceConverter : IValueConverter {
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Only System.Drawing.Bitmap is accepted; any other value, including null, throws
			// NotSupportedException.
			Bitmap bitmap = value as Bitmap;
			if (bitmap == null)
			{
				throw new NotSupportedException();
			}
			// GetHbitmap creates a GDI bitmap handle from which the WPF BitmapSource is built; the
			// source holds its own copy, so the handle is deleted afterwards.
			IntPtr hBitmap = bitmap.GetHbitmap();
			BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			DeleteObject(hBitmap);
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
