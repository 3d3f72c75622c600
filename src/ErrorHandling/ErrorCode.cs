namespace HotFolder.ErrorHandling {
	/// <summary>
	/// The settings codes carry the configuration's Name in Error.Data; the help codes carry nothing.
	/// </summary>
	public enum ErrorCode {
		HotFolderPathNotValid,
		DestinationPathNotValid,
		UnprintablePathNotValid,
		ChosenFolderAlreadyUsed,
		SameFolder,
		NoHelpFileFound,
		NoDefaultPdfReaderFound,
		ErrorOpeningHelpFile
	}
}
