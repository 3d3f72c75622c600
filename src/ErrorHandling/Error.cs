/*
 * Describes one error as an ErrorCode plus string details. Errors are built only through static
 * factories, which fill the Data keys that ErrorCodeInterpreter later reads, such as "Name" and
 * "Path".
 */
using System.Collections.Generic;

namespace HotFolder.ErrorHandling {
	public class Error {
		private Dictionary<string, string> _data = new Dictionary<string, string>();

		private Error() {}

		public ErrorCode ErrorCode { get; set; }
		public Dictionary<string, string> Data {
			get { return _data; }
			set { _data = value; }
		}

		public static Error CreateSettingsError(ErrorCode errorCode, string name) {
			return new Error {ErrorCode = errorCode, Data = {{"Name", name}}};
		}

		public static Error CreateFileManagerError(ErrorCode errorCode, string name, string path) {
			return new Error {ErrorCode = errorCode, Data = {{"Name", name}, {"Path", path}}};
		}

		/// <summary>
		/// Errors from this factory carry an empty Data dictionary.
		/// </summary>
		public static Error CreateError(ErrorCode errorCode) {
			return new Error {ErrorCode = errorCode};
		}
	}
}
