using System;
using System.Text;
using System.IO;
using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axSplitterUtil.
	/// </summary>
	public partial class axSplitterUtil
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public axSplitterUtil()
		{

		}
    
		/// <summary>
		/// Split the file
		/// </summary>
		/// <param name="strFileName"></param>
		/// <param name="strSplit"></param>
		/// <param name="strOutFilePattern"></param>
		/// <param name="preserveHeader"></param>
		public static void Split(string strFileName, string strSplit,
			string strOutFilePattern, bool preserveHeader)
		{
			if (strSplit == null || strSplit.Length == 0)
			{
				// A missing boundary only prints a message and returns; a bad pattern below
				// throws.
				Console.Out.WriteLine("");
				Console.Out.WriteLine("Error. Split_boundary_string parameter must be provided");
				return;
			}

			if (strOutFilePattern == null || strOutFilePattern.IndexOf("*") == -1)
			{
				throw new axException("Error. Output_file_name_pattern parameter is missing * symbol");
			}
			
			try
			{
				bool bMidPoint = false;
				int nItemCount=0;
				
				//StringBuilder to store file header
				StringBuilder sbHeader = new StringBuilder();
				//StringBuilder to store item data
				StringBuilder sbData = new StringBuilder();

				//Read the order file using ASCII encoding
				//This is a workaround the problem where .Net tries to match high byte characters
				//which are not really characters
				using (StreamReader sr = new StreamReader(strFileName, Encoding.ASCII))
				{
					// Each pass writes one output file; the loop ends when a read reaches end of
					// file without a boundary.
					do
					{
						if (sbData.Length > 0)
							sbData.Remove(0, sbData.Length);

						//When there is a mid point, a split boundary string must
						//be appended for the first item
						if (bMidPoint)
							sbData.Append(strSplit);
								
						bMidPoint = ReadToBoundary(sr, sbData, strSplit, nItemCount, sbHeader);

						//Remove the split boundary string if it was read
						if (bMidPoint && sbData.Length - strSplit.Length > 0)
							sbData.Remove(sbData.Length-strSplit.Length,
								strSplit.Length);

						nItemCount++;
						
						// Files are numbered from 1, so "out*.txt" gives "out1.txt", "out2.txt"
						// and so on.
						string strNewOutputFile = strOutFilePattern.Replace("*", nItemCount.ToString());

						//Using text encoding to output the results
						using (StreamWriter sw = new StreamWriter(strNewOutputFile))
						{
							// The header is added to every file but the first, which already holds
							// it in its data.
							if (preserveHeader && nItemCount != 1)
								sw.Write(sbHeader.ToString());
							sw.Write(sbData.ToString());
						}

					} while (bMidPoint);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Read to boundary and output to the StringBuilder
		/// Return true a midpoint was found
		/// </summary>
		/// <param name="sr"></param>
		/// <param name="buffer"></param>
		/// <param name="boundary"></param>
		/// <returns></returns>
		private static bool ReadToBoundary(StreamReader sr, StringBuilder buffer, string boundary, int count, StringBuilder header)
		{
			int nHeaderCount = 0;
			// Reads one character at a time so the boundary can be matched at each position.
			char[] chDest = new char[1];

			while (sr.Peek() >= 0)
			{
				//Read one character
				sr.Read(chDest, 0, chDest.Length);

				//Output
				buffer.Append(chDest);

				if (buffer.Length >= boundary.Length)
				{
					bool bMatch=true;
					for (int ii=0; ii<boundary.Length; ii++)
					{
						// Compares from the end, so a match means the buffer now ends with the
						// boundary.
						if (boundary[boundary.Length-1-ii] != buffer[buffer.Length-1-ii])
						{
							bMatch = false;
							break;
						}
					}

					if (bMatch)
					{
						// On the first item only, the first boundary closes the header; it is
						// copied without the boundary and reading goes on.
						if (count == 0 && nHeaderCount == 0)
						{
							nHeaderCount++;
							header.Append(buffer);
							if (header.Length-boundary.Length >= 0)
								header.Remove(header.Length-boundary.Length, boundary.Length);
						}
						else
							return true;
					}
				}
			}

			// End of file with no further boundary means this is the last item.
			return false;
		}
	}
}
