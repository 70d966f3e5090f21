using System;
using System.Text.RegularExpressions;

using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Sumary description for axFormatter.
	/// </summary>
	public class axFormatter
	{
		public axFormatter()
		{
		}

		/// <summary>
		/// Create unformated data from formated one with "Format" property
		/// </summary>
		static public string Format(axMapObject mapObj, string strData)
		{
			// The position in this array is the case number in the switch below, so new keywords
			// must be added at the end. Only the start of Format is checked.
			String[] array={"=Form","=Match","=Replace"};

			for(int i=0; i<array.Length; i++)
				if(mapObj.Format.StartsWith(array[i]))
				{
					// The formula is the text between the first '(' and the last ')', so it may
					// itself contain brackets.
					axFormula formula = ExtractFormula(mapObj.Format);
					switch(i)
					{
						case 0:
							return Form(mapObj, formula.Formula, strData);
						case 1:
							// Only the first match is returned. When nothing matches, an empty
							// string is returned rather than the input.
							Match mt = Regex.Match(strData, @formula.Formula);
							if(mt.Success)
								return mt.Value;
							else
								return "";
						case 2:
							// ExtractFormula puts the text before ';' into Param, so
							// "=Replace(X;\d)" uses the pattern \d and replaces each digit with X.
							return Regex.Replace(strData, @formula.Formula, formula.Param);
					}
				}

			// Reached when Format starts with none of the keywords.
			throw new axFormatException("Unable to parse expression in format property");
		}

		static private axFormula ExtractFormula(string strFormat)
		{
			int nStartSepIndex = strFormat.IndexOf("(");
			int nEndSepIndex = strFormat.LastIndexOf(")");

			if(nStartSepIndex == -1 || nEndSepIndex == -1)
				throw new axFormatException("Missing '(' or ')' bracket in the format property");
			
			//Extract formula
			string strFormula = strFormat.Substring(nStartSepIndex + 1, nEndSepIndex - nStartSepIndex - 1);

			//Find seperator
			int nWordSepIndex = strFormula.IndexOf(";");
			// Without ';' the whole text is the formula and Param is null.
			if(nWordSepIndex == -1)
				return new axFormula(strFormula, null);

			string strParam = strFormula.Substring(0, nWordSepIndex);
			strFormula = strFormula.Substring(nWordSepIndex + 1);

			return new axFormula(strFormula, strParam);
		}

		static private string Form(axMapObject mapObj, string strFormula, string strData)
		{
			// '@' followed by digits copies the character at that 1-based position, '_' copies the
			// whole data, and any other character is copied as is. For example, "@3@1-_" on "abc"
			// gives "ca-abc".
			bool bString = false;
			string strOutput = "";
			string strPos = "";

			for(int i=0; i<strFormula.Length; i++)
			{
				char c = strFormula[i];
				if(c == '@')
				{
					bString = true;
					AddPosition(mapObj, ref strOutput, strData, ref strPos);
				}
				else if(c=='_')
					strOutput += strData;
				else if(bString && Char.IsDigit(c))
					strPos += c;
				else
				{
					bString = false;
					AddPosition(mapObj, ref strOutput, strData, ref strPos);
					strOutput += c;
				}
			}

			// Flushes a position still pending at the end of the formula. '_' does not flush a
			// pending position, so "@2_" on "abc" gives "abcb".
			AddPosition(mapObj, ref strOutput, strData, ref strPos);

			return strOutput;
		}

		static private void AddPosition(axMapObject mapObj, 
			ref string strOutput, string strData,
			ref string strPos)
		{
			// With null data the positions are ignored and strPos is not cleared.
			if(strData!=null && strPos.Length > 0)
			{
				int nOffset = int.Parse(strPos) - 1;
				if(nOffset > strData.Length-1)
					throw new axException("Wrong format for object: " + mapObj + " data: " + strData);
				strOutput += strData[nOffset];
				strPos = "";
			}
		}

		/// <summary>
		/// Console entry point for trying a Format value against one line of input.
		/// </summary>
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
				axMapObject mapObj = new axMapObject();
				mapObj.Name = "test object";
				mapObj.Format = strFormat;
				System.Console.WriteLine(" Output=" + Format(mapObj, strData));
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Error: " + e.Message);
			}
		}
	}
}
