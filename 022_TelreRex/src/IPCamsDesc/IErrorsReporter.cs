/*
 * Callbacks for problems met while loading camera descriptions: missing or unreadable files,
 * version mismatch, unfound brand and model, and bad translation rules, descriptions or media type
 * strings.
 */
using System;

namespace TelreRex.IPCamsDesc
{
	public interface IErrorsReporter
	{
		void FileNotFound(string path);

		void FileReadError(string path, Exception exception);

		void CheckVersionError(int fileVersion, int requiredVersion);

		void FindModelError(string brand, string model);

		void TranslationRuleParseError(string oldIndex, Exception exception);

		void ProcessDescriptionError(string camName, Exception exception);

		void MediaTypeParseError(string mediaTypeString);

		void UnknownError(Exception exception);
	}
}
