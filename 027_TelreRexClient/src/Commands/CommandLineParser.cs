/*
 * Splits a command line into arguments. Text between double quotes stays one argument exactly as
 * written; all other text is split on spaces, and blank pieces are dropped.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Client.Commands;

internal static class CommandLineParser
{
	private const char QuoteSeparator = '"';
	public static IReadOnlyList<string> ParseArguments(string commandLine)
	{
		string[] pieces = commandLine.Split(QuoteSeparator);
		List<string> arguments = new();
		for (int i = 0; i < pieces.Length; i++)
		{
			string piece = pieces[i];
			// Even pieces lie outside quotes. For open "my file" -x the pieces are "open ", "my
			// file" and " -x", which give open, my file and -x.
			if (i % 2 == 0)
			{
				var simpleString = piece.Trim();
				if (!string.IsNullOrWhiteSpace(simpleString))
				{
					var split = simpleString.Split(' ');
					foreach (var s in split)
					{
						var trim = s.Trim();
						if (!string.IsNullOrWhiteSpace(trim))
							arguments.Add(trim);
					}
				}
			}
			else
			{
				arguments.Add(piece);
			}
		}
		return arguments;
	}
}
