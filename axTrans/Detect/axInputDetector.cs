/*
 * Guesses a file's format from its first 250 characters read as ASCII, trying X12, EDIFACT, XML
 * and CSV detectors in that order and returning the first non-null result, or null when none
 * matches.
 */
using axTrans.Map;

namespace axTrans.Detect
{
	/// <summary>
	/// base class for detecting what kind of input the file is
	/// </summary>
	public abstract class axInputDetector
	{
		public abstract axDetectInfo Detect(string strFragment);

		public axInputDetector()
		{
		}

		public static axDetectInfo DetectInfo(string strFileName) 
		{
			axInputDetector[] detectors = new axInputDetector[4];
			detectors[0] = new axX12InputDetector();
			detectors[1] = new axEdifactInputDetector();
			detectors[2] = new axXMLInputDetector();
			detectors[3] = new axCSVInputDetector();

			string strFragment;
			using(System.IO.StreamReader sr = new System.IO.StreamReader(System.IO.File.OpenRead(strFileName),System.Text.Encoding.ASCII))
			{
				char[] buf = new char[250];
				int nLen=sr.Read(buf, 0, 250);
				strFragment = new string(buf, 0, nLen);
			}
			// Order matters: the CSV test accepts any text with one separator character seen five
			// times, so it runs last.
			for(int i=0; i<detectors.Length; i++)
			{
				axDetectInfo info;
				info = detectors[i].Detect(strFragment);
				if(info!=null)
					return info;
			}
			return null;
		}

	}
}
