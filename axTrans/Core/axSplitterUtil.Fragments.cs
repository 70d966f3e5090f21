/*
 * Splits a text file into several output files at each occurrence of a boundary string, naming
 * each output from a pattern in which * is replaced by either a running number or text cut from
 * the piece itself. Split reads the whole input into memory, walks it once, and for each piece
 * calls FindFragment to find the start and end markers of the name.
 */
using System;
using System.IO;
using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	public partial class axSplitterUtil
	{
		/// <summary>
		/// Returns the position where strFragStart occurs for the nFragCount-th time at or after
		/// nInitPos, or -1 if it does not.
		/// </summary>
		private static int FindFragment(String strNewOutput,String strFragStart,int nFragCount,int nInitPos)
		{
			int nFoundCount = 0;
			// Every start position is tried one character at a time, so overlapping matches are
			// counted: "aa" in "aaa" is found at 0 and again at 1.
			for(int n1=nInitPos;n1<=(strNewOutput.Length-strFragStart.Length);n1++)
			{
				char cur = strNewOutput[n1];
				if(cur==strFragStart[0])
				{
					String sub = strNewOutput.Substring(n1,strFragStart.Length);
					if(sub==strFragStart)
					{
						nFoundCount++;
						if(nFoundCount==nFragCount)
							return n1;
					}
				}
			}
			return -1;
		}

		public static void Split(String strFileName,String strSplit,String strOutFilePattern,String strFragStart,String strFragEnd,int nFragCount,bool bNumerate)
		{
			// An empty boundary prints an error and returns without writing anything, whereas a
			// pattern without * throws.
			if(strSplit==null || strSplit.Length==0)
			{
				Console.Out.WriteLine("");
				Console.Out.WriteLine("Error. Split_boundary_string parameter must be provided");

				return;
			}

			if(strOutFilePattern==null || (strOutFilePattern.IndexOf("*")==-1))
				throw new axException("Error. Output_file_name_pattern parameter is missing * symbol");

			try
			{
				FileStream file = new FileStream(strFileName,FileMode.Open,FileAccess.Read);
			
				StreamReader streamReader = new StreamReader(file);
				String strBuff = streamReader.ReadToEnd();
				streamReader.Close();
		
				//
				// process file to split it
				//
				int nNumber = 0;
				// nEnd marks where the current piece starts, so every piece except the first
				// begins with the boundary text.
				int nEnd=0;
				for(int n=0;n<strBuff.Length;n++)
				{
					Boolean bBreaker = false;
					// On the last character n is pushed past the end, so the final piece is
					// written through the last character even without a trailing boundary, and the
					// loop then ends.
					if(n==strBuff.Length-1)
					{
						n++;
						bBreaker = true;
					}

					// A boundary at the very start of the buffer does not produce an empty first
					// piece.
					if(n==0 && nEnd==0)
						continue;

					// A boundary must be followed by at least one character. With boundary "ISA"
					// and buffer "ISA*1ISA*2", the match at 5 gives piece "ISA*1", and the end of
					// the buffer gives "ISA*2".
					if(bBreaker || (strBuff[n]==strSplit[0] && ((n+strSplit.Length)<strBuff.Length)))
					{
						String strSub = "";
						if(bBreaker==false)
							strSub = strBuff.Substring(n,strSplit.Length);

						if(bBreaker || strSub==strSplit)
						{
		
							nNumber ++;
							String strNewOutput = strBuff.Substring(nEnd,n-nEnd);

							//
							// prepare output file
							//		
							String strOutFile;
							// These checks run only when a piece is written, so files for earlier
							// pieces may already exist when they throw.
							if(!bNumerate && (strFragStart==null || strFragStart.Length==0))
								throw new axException("Error in split. Fragment start for output file name must be provided");
							if(!bNumerate && (strFragEnd==null || strFragEnd.Length==0))
								throw new axException("Error in split. Fragment end for output file name must be provided");

							if(bNumerate)
							{
								// Numbering starts at 1 for the first piece.
								strOutFile = strOutFilePattern.Replace("*",nNumber.ToString());
							}
							else
							{
								int nIndex = FindFragment(strNewOutput,strFragStart,nFragCount,0);
								if(nIndex==-1)
									throw new axException("Error in split. Unable to find fragment start for output file name");
								// The name begins one character after the position where the start
								// marker was found, and the end marker is searched for from there.
								nIndex ++;
								int nIndexEnd = FindFragment(strNewOutput,strFragEnd,1,nIndex);
								if(nIndexEnd==-1)
									throw new axException("Error in split. Unable to find fragment end for output file name");

								
								String strFragName = strNewOutput.Substring(nIndex,nIndexEnd-nIndex);
								// A name containing characters that are not allowed in a file
								// name, or equal to . or .., is refused before its file is
								// created.
								if(strFragName.IndexOfAny(Path.GetInvalidFileNameChars())!=-1 || strFragName=="." || strFragName=="..")
									throw new axException("Error in split. Fragment for output file name is not a valid file name");
								strOutFile = strOutFilePattern.Replace("*",strFragName);
							}
							FileStream outFile = new FileStream(strOutFile, FileMode.Create, FileAccess.Write);
							StreamWriter streamWriter = new StreamWriter(outFile);
							streamWriter.Write(strNewOutput);
							streamWriter.Close();

							// The next piece starts at this boundary.
							nEnd = n;
						}
					}
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}
	}
}
