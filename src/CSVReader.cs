/*
 * Splits CSV text into rows of string fields in one pass, character by character. Double quotes
 * switch a quoted mode in which commas and newlines stay part of the field, a doubled quote inside
 * that mode gives one literal quote, and carriage returns are always dropped. Fields collect in a
 * StringBuilder and rows are closed on newline or at the end of the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
public class CSVReader
{
	/// <summary>
	/// From http://answers.unity3d.com/questions/304571/nuts-and-bolts-how-to-make-a-csv-reader.html
	/// </summary>
	/// <returns>The rows, each a list of its fields.</returns>
	/// <param name="file_contents">CSV text.</param>
	public static List<List<string>> LoadFromString(string file_contents)
	{
		List<List<string>> value = new List<List<string>>();

		var len = file_contents.Length;
		var index = 0;
		List<string> row = new List<string>();
		int number_rows = 0;
		var sb = new StringBuilder(string.Empty);
		// True between an opening quote and its closing quote.
		bool inText = false;

		while (index < len)
		{
			var c = file_contents[index++];
			switch (c)
			{
				case '"':
					if (!inText)
					{
						inText = true;
						break;
					}
					// A closing quote at the very end of the input ends the field and the row
					// through the newline case.
					if (index == len)
					//The '"' was the last symbol in the file
					{
						inText = false;
						goto case '\n';
					}
					// For example a,"b,""c""" followed by a newline gives the row ["a",
					// "b,\"c\""].
					if (file_contents[index] == '"')
					//Double "" means a quote in the middle of quotes
					{
						sb.Append("\"");
						index++;
					}
					else
					{
						inText = false;
					}
					break;


				// Dropping '\r' lets CRLF files parse like LF files, inside quoted fields too.
				case '\r':
					break;
				case ',':
				case '\n':
					if (inText)
					{
						sb.Append(c);
					}
					else
					{
						row.Add(sb.ToString());
						sb.Length = 0;
						// A comma that is the last character also closes the row, so the final
						// empty field is kept.
						if (c == '\n' || index == len)
						{
							number_rows++;
							// The row is copied because the same list is cleared and reused for
							// the next row.
							value.Add(row.ToList<string>());
							row.Clear();
						}
					}
					break;
				default:
					sb.Append(c);
					break;
			}
		}
		if (sb.Length > 0 || row.Count > 0)
		{
			row.Add(sb.ToString());
			value.Add(row.ToList<string>());
		}
		return value;
	}
}
