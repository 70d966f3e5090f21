using System.IO;
using System.Xml;
using axTrans.Map;

namespace axTrans.Detect
{
	/// <summary>
	/// Check that the fragment parses as XML up to its root element.
	/// </summary>
	public class axXMLInputDetector : axInputDetector
	{
		public axXMLInputDetector()
		{
		}

		/// <summary>
		/// Detect XML logic. Only the start of the file is read, so parsing stops at the first
		/// element, whose name is returned as the message.
		/// </summary>
		public override axDetectInfo Detect(string strFragment)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			try
			{
				using(XmlReader reader = XmlReader.Create(new StringReader(strFragment), settings))
				{
					if(reader.MoveToContent() == XmlNodeType.Element)
						return(new axDetectInfo(axTransType.Xml, reader.Name, ""));
				}
			}
			catch(XmlException)
			{
			}
			return(null);
		}
	}
}
