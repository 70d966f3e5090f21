using axTrans.Map;

namespace axTrans.Detect
{
	/// <summary>
	/// Check for the fixed length ISA interchange header of X12.
	/// </summary>
	public class axX12InputDetector : axInputDetector
	{
		public axX12InputDetector()
		{
		}

		/// <summary>
		/// Detect X12 logic. The ISA segment has a fixed layout: character 3 is the element
		/// separator, 104 the sub-element separator and 105 the segment terminator. The message
		/// is the transaction set code of the first ST segment inside the fragment, if any.
		/// </summary>
		public override axDetectInfo Detect(string strFragment)
		{
			if(strFragment.Length < 106 || !strFragment.StartsWith("ISA", System.StringComparison.Ordinal))
				return(null);
			char chElement = strFragment[3];
			char chSubElement = strFragment[104];
			char chSegment = strFragment[105];
			string strMessage = "";
			foreach(string strSegment in strFragment.Split(chSegment))
			{
				string[] arrElements = strSegment.Trim().Split(chElement);
				if(arrElements[0] == "ST" && arrElements.Length > 1)
				{
					strMessage = arrElements[1];
					break;
				}
			}
			return(new axDetectInfo(axTransType.X12, strMessage, "Element separator : [" + chElement + "] Sub-element separator : [" + chSubElement + "] Segment terminator : [" + chSegment + "]"));
		}
	}
}
