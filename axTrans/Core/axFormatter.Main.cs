/*
 * Console test for the Format property: it reads a format string and one line of data, puts the
 * format on a named axMapElement, and prints what Format produces for that data.
 */
using System;
using System.Text.RegularExpressions;

using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Sumary description for axFormatter.
	/// </summary>
	public partial class axFormatter
	{
		static public void Main(String[] args)
		{
			 System.Console.WriteLine("");
			 System.Console.WriteLine(" Format property check and test");
			 System.Console.WriteLine(" Copyright (C) 2002-2003 Raldebex Inc.");
			 System.Console.WriteLine(" ");
			 System.Console.WriteLine(" Enter Format property");

			String strFormat = System.Console.ReadLine();

			 System.Console.WriteLine(" Enter input data");

			String strData = System.Console.ReadLine();

			try
			{
				axMapElement mapObj = new axMapElement();
				mapObj.Name = "test object";
				mapObj.Format = strFormat;
				System.Console.WriteLine(" Output=" + Format(mapObj, strData));
			}
			catch(Exception e)
			{
				// Any exception ends the run, and only its message is printed.
				System.Console.WriteLine("Error: " + e.Message);
			}
		}
	}
}
