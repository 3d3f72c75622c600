/*
 * Turns Error objects into translated messages for the user. InterpretErrorsInException reads the
 * error list stored under "Errors" in an exception's Data and joins one message per error.
 * InterpretError maps each code to a translation key with an English fallback; for settings errors
 * it inserts the entry's "Name".
 */
using System.Collections.Generic;
using System.Text;
using System;

namespace HotFolder.ErrorHandling {
	public class ErrorCodeInterpreter {
		public ErrorCodeInterpreter(ITranslationUtil translationUtil) {
			TranslationUtil = translationUtil;
		}

		private ITranslationUtil TranslationUtil { get; set; }

		public string InterpretErrorsInException(Exception exception) {
			// A missing key, or a value that is not an Error sequence, makes the as-cast yield
			// null, and the generic message is returned.
			var errors = exception.Data["Errors"] as IEnumerable<Error>;

			if (errors == null) {
				return TranslationUtil.GetTranslation("Error", "UnspecifiedError", "An unspecified error occurred.");
			}

			var errorMessages = new StringBuilder();

			foreach (var error in errors) {
				// AppendLine adds a line break after every message, including the last one.
				errorMessages.AppendLine(InterpretError(error));
			}

			return errorMessages.ToString();
		}

		public string InterpretError(Error error) {
			var errorCode = error.ErrorCode;
			var data = error.Data;

			string message;

			switch (errorCode) {
			case ErrorCode.HotFolderPathNotValid:
				// The five settings cases read data["Name"], so their Error must come from
				// CreateSettingsError or CreateFileManagerError; a missing key throws
				// KeyNotFoundException.
				message = TranslationUtil.GetFormattedTranslation("SettingsWindowViewModel", "HotFolderPathNotValid", "The HotFolderPath for {0} is not valid.", data["Name"]);
				break;
			case ErrorCode.DestinationPathNotValid:
				message = TranslationUtil.GetFormattedTranslation("SettingsWindowViewModel", "DestinationPathNotValid", "The DestinationPath for {0} is not valid.", data["Name"]);
				break;
			case ErrorCode.UnprintablePathNotValid:
				message = TranslationUtil.GetFormattedTranslation("SettingsWindowViewModel", "UnprintablePathNotValid", "The UnprintablePath for {0} is not valid.", data["Name"]);
				break;
			case ErrorCode.ChosenFolderAlreadyUsed:
				message = TranslationUtil.GetFormattedTranslation("SettingsWindowViewModel", "ChosenFolderAlreadyUsed", "The chosen folder for {0} is being watched already.", data["Name"]);
				break;
			case ErrorCode.SameFolder:
				message = TranslationUtil.GetFormattedTranslation("SettingsWindowViewModel", "SameFolder", "The HotFolder and the DestinationFolder for {0} are the same.", data["Name"]);
				break;
			case ErrorCode.NoHelpFileFound:
				message = TranslationUtil.GetTranslation("Error", "NoHelpFileFound", "No help file found.");
				break;
			case ErrorCode.NoDefaultPdfReaderFound:
				message = TranslationUtil.GetTranslation("Error", "NoDefaultPdfReaderFound", "There is no default program to open PDF files with.");
				break;
			case ErrorCode.ErrorOpeningHelpFile:
				message = TranslationUtil.GetTranslation("Error", "ErrorOpeningHelpFile", "An error occurred while opening the help file.");
				break;
			// Any code without its own case falls back to the unspecified-error message.
			default:
				message = TranslationUtil.GetTranslation("Error", "UnspecifiedError", "An unspecified error occurred.");
				break;
			}
			return message;
		}
	}
}
