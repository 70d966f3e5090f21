/*
 * Checks the command-line arguments for a file split, prints a banner and any usage or error text
 * to standard output, then passes the values to axSplitterUtil.Split. Checks run in order: at
 * least three arguments, a non-empty boundary, and a non-empty pattern containing "*".
 */
using System;

using axTrans.Core;

namespace axTrans.Split
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// axSplit - command line utility for splitting files.
	/// </summary>
	// -----------------------------------------------------------------------
	class axSplit
	{
		[STAThread]
		static void Main(string[] args)
		{
			Console.Out.WriteLine("");
			Console.Out.WriteLine(" Copyright (C) 1998-2006 Raldebex Inc.");
			Console.Out.WriteLine("");

			// With fewer than three arguments, Main prints usage and returns without splitting.
			if (args.Length < 3)
			{
				Console.Out.WriteLine("Parameter is missing. File to split should be the first parameter");
				Console.Out.WriteLine("");
				Console.Out.WriteLine("[file_to_split] [split_boundary_string] [output_file_name_pattern] [do_not_keep_header]");
				
				return;
			}
			Console.Out.WriteLine("Extreme Translator Splitter processing...");
			string fileToSplit = args[0];
			string splitBoundary = args[1];
			string outputFileNamePattern = args[2];
			// The header is kept only when exactly three arguments are given. Any fourth argument,
			// even "yes", turns it off.
			bool bKeepHeader = args.Length <= 3;
			if (splitBoundary == null || splitBoundary.Length == 0)
			{
				Console.Out.WriteLine("");
				Console.Out.WriteLine("Error. [split_boundary_string] parameter must be provided");
				return ;
			}
			if (outputFileNamePattern == null || outputFileNamePattern.Length == 0)
			{
				Console.Out.WriteLine("");
				Console.Out.WriteLine("Error. [output_file_name_pattern] parameter must be provided");
				return;
			}
			// Patterns without an asterisk are rejected before any file work starts.
			if (outputFileNamePattern.IndexOf("*") == -1)
			{
				Console.Out.WriteLine("");
				Console.Out.WriteLine("Error. [output_file_name_pattern] parameter is missing * symbol");
				return;
			}
			try
			{
				axSplitterUtil.Split(fileToSplit, splitBoundary, outputFileNamePattern, bKeepHeader);
				Console.Out.WriteLine("Completed.");
			}
			catch( Exception exc )
			{
				// Failures go to standard output, not standard error, and Main still returns
				// normally.
				Console.Out.WriteLine("Error. " + exc.ToString() + "\r\n" + exc.StackTrace);
			}
			
		}
	}
}
