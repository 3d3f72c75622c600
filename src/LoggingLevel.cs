namespace HotFolder {
	/// <summary>
	/// The ordinals are NLog's, as LoggingUtil converts them with LogLevel.FromOrdinal.
	/// </summary>
	public enum LoggingLevel {
		Trace = 0,
		Debug = 1,
		Info = 2,
		Warn = 3,
		Error = 4,
		Fatal = 5,
		Off = 6
	}
}
