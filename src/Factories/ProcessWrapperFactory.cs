using System.Diagnostics;
using HotFolder.Wrapper;

namespace HotFolder.Factories {
	public class ProcessWrapperFactory {
		/// <summary>
		/// Virtual so tests can substitute the process.
		/// </summary>
		public virtual ProcessWrapper BuildProcessWrapper(ProcessStartInfo startInfo) {
			return new ProcessWrapper(startInfo);
		}
	}
}
