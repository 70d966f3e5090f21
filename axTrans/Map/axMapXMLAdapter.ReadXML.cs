/*
 * Builds the segment tree of a message map from an XML buffer. Each distinct element name read
 * through axXMLMsgEnumerator becomes a segment, and the keys the enumerator gives for it become
 * that segment's elements. A segment is attached under the segment found for the next shallower
 * depth, or to the message itself, and is recorded with its depth in m_arrXmlTags.
 */
using System;
using System.Collections;
using System.Xml;
using axTrans;
using axTrans.Core;
using axTrans.Exceptions;

namespace axTrans.Map
{
	public partial class axMapXMLAdapter
	{
		/// <summary>
		/// Pairs a created segment with the XML depth it was read at.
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
			// With no resolver, outside resources the XML refers to are not fetched.
			valReader.XmlResolver = null;
			axXMLSegment xmlSegmCurr=null;
			axXMLMsgEnumerator xmlEnum = new axXMLMsgEnumerator(valReader);
			while(xmlEnum.MoveNext())
			{
				xmlSegmCurr = (axXMLSegment)xmlEnum.Current;
				// Only the first occurrence of a name creates a segment, because Add below
				// registers the name, and later occurrences are skipped even under another parent.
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

				// The parent is looked up one level shallower. If none is found, the segment is
				// placed at the top, under the message.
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
