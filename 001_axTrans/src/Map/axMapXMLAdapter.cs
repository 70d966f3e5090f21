using System;
using System.Collections;
using System.Xml;
using axTrans;
using axTrans.Core;
using axTrans.Exceptions;

namespace axTrans.Map
{
	/// <summary>
	/// Builds a message map from a sample XML file, nesting each new segment under the most recent
	/// segment one level shallower.
	/// </summary>
	public class axMapXMLAdapter:axMapAdapter
	{
		/// <summary>
		/// Remembers the depth at which each mapped segment was seen, so children can find their
		/// parent.
		/// </summary>
		internal class axXMLTag
		{
			public axMapSegment m_mapSegm;
			public int m_nDepth;
			public axXMLTag(axMapSegment segm,int nDepth)
			{
				m_mapSegm = segm;
				m_nDepth = nDepth;
			}
		}

		public axMapXMLAdapter()
		{
		}

		private ArrayList m_arrXmlTags = new ArrayList();

		override public bool ImportMapObjects(String strFileName,axMapRoot root,axMapAdapterParams param)
		{
			axMapFileMsg msg = (axMapFileMsg)root;
			Open(strFileName);
			int nLen = m_strBuff.Length;

			// Files shorter than 55 characters are rejected, so the 50-character scan below can
			// read n+2 safely.
			if(nLen<55)
				return false;

			int nStartIndex = -1;
			// The text "xml" or "XML" must appear within the first 50 characters; mixed case does
			// not match.
			for(int n=0;n<50;n++)
			{
				if((m_strBuff[n]=='x' && m_strBuff[n+1]=='m' && m_strBuff[n+2]=='l') ||
					(m_strBuff[n]=='X' && m_strBuff[n+1]=='M' && m_strBuff[n+2]=='L'))
				{
					nStartIndex = n;
					break;
				}
			}
			if(nStartIndex<0)
				return false;

			ReadXML(msg);

			return true;
		}

		/// <summary>
		/// Searches from the newest entry back, so a repeated depth resolves to the latest segment
		/// at that depth. Returns null when no segment is found, and the caller then attaches the
		/// segment to the root.
		/// </summary>
		private axMapSegment FindParent(int nDepth)
		{
			for(int n=m_arrXmlTags.Count-1;n>-1;n--)
			{
				axXMLTag tag = (axXMLTag)m_arrXmlTags[n];
				if(nDepth==tag.m_nDepth)
					return tag.m_mapSegm;
			}
			return null;
		}

		private void ReadXML(axMapFileMsg msg)
		{
			XmlValidatingReader valReader = null;

			try
			{

			NameTable nameTable = new NameTable();
			XmlNamespaceManager nameSpaceManager = new XmlNamespaceManager(nameTable);
			XmlParserContext contentContext = new XmlParserContext(null,nameSpaceManager,null,XmlSpace.Default);

			//parse the file and read each node
			valReader = new XmlValidatingReader(m_strBuff,XmlNodeType.Element,contentContext);
			// No resolver is set, so external DTDs and entities are not fetched while parsing.
			valReader.XmlResolver = null;
			axXMLSegment xmlSegmCurr=null;
			axXMLMsgEnumerator xmlEnum = new axXMLMsgEnumerator(valReader);
			while(xmlEnum.MoveNext())
			{
				xmlSegmCurr = (axXMLSegment)xmlEnum.Current;
				// Segment names are unique across the whole map, so a name first seen at one depth
				// is never added again under another parent.
				if(Exists(xmlSegmCurr.SegmentName))
				{
					continue;
				}

				axMapSegment seg = new axMapSegment();
				System.Collections.IDictionaryEnumerator enu = xmlSegmCurr.GetEnumerator();
				while(enu.MoveNext())
				{
					axMapElement elem = new axMapElement();
					elem.Name = (String)enu.Key;
					elem.InternStartTag = (String)enu.Key;
					seg.Add(elem);
				}

				seg.Name = xmlSegmCurr.SegmentName;
				seg.InternStartTag = xmlSegmCurr.SegmentName;

				axMapSegment segParent = FindParent(xmlSegmCurr.Depth-1);
				if(segParent!=null)
					segParent.Add(seg);
				else
					msg.Add(seg);

				m_arrXmlTags.Add(new axXMLTag(seg,xmlSegmCurr.Depth));
				Add(xmlSegmCurr.SegmentName);
			}

			}
			finally
			{
				// The reader is closed even when parsing throws.
				if(valReader!=null)
					valReader.Close();
			}
		}
	}
}
