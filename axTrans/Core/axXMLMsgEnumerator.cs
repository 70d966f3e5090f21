/*
 * Walks an XmlReader one element at a time and returns each element as a segment: its attributes
 * as hashtable entries, plus the element's name, depth and text. MoveNext skips nodes that are not
 * elements and returns false at the end of the stream. Current always returns the same segment
 * object, which each MoveNext clears and fills again, so a caller must copy any data it wants to
 * keep. Reset does nothing.
 */
using System.Collections;
using System.Xml;
using System.Xml.Schema;

using axTrans.Exceptions;
using axTrans.Attribs;

namespace axTrans.Core
{
	/// <summary>
	/// Its hashtable entries map attribute name to attribute value for one element.
	/// </summary>
	public class axXMLSegment : Hashtable
	{
		private string m_strSegmentName;
		private string m_strSegmentData;
		private int m_nDepth;

		public axXMLSegment()
		{
		}

		public string SegmentName
		{
			get
			{
				return m_strSegmentName;
			}
			set
			{
				m_strSegmentName = value;
			}
		}

		public string SegmentData
		{
			get
			{
				return m_strSegmentData;
			}
			set
			{
				m_strSegmentData = value;
			}
		}

		public int Depth
		{
			get
			{
				return m_nDepth;
			}
			set
			{
				m_nDepth = value;
			}
		}
	}

	public class axXMLMsgEnumerator : IEnumerator
	{
		private XmlReader m_xmlReader = null;
		private axXMLSegment m_currSegm = new axXMLSegment();

		public axXMLMsgEnumerator( XmlReader xmlReader)
		{
			m_xmlReader = xmlReader;
		}

		public bool MoveNext()
		{
			bool bNotFound = true;

			// Clearing comes first, so after MoveNext returns false, Current is an empty segment.
			m_currSegm.Clear();

			while ( bNotFound )
			{
				switch (m_xmlReader.MoveToContent())
				{
					case XmlNodeType.Element:
					{
						m_currSegm.SegmentName = m_xmlReader.Name;
						if ( m_xmlReader.HasAttributes )
						{
							for (int i = 0; i < m_xmlReader.AttributeCount ; i++)
							{
								m_xmlReader.MoveToAttribute(i);
								if (m_currSegm.ContainsKey(m_xmlReader.Name))
									throw new axException("["+ m_currSegm.SegmentName +"] segment attribute [" + m_xmlReader.Name +"] repeated more than once");
								m_currSegm.Add(m_xmlReader.Name, m_xmlReader.Value);
							}
							// Moving back to the element makes Depth, IsEmptyElement and
							// ReadString apply to the element and not to its last attribute.
							m_xmlReader.MoveToElement();
						}
						else
							m_currSegm.Clear();

						// ReadString moves the reader past the element's text, so the next call
						// lands on the following node; the depth is the element's own, taken
						// before that, and an empty element, which ReadString does not leave, is
						// stepped over.
						m_currSegm.Depth = m_xmlReader.Depth;
						bool bEmpty = m_xmlReader.IsEmptyElement;
						// For <a x="1">hi<b/></a> this segment gets a, {x: 1} and "hi", and the
						// reader stops at b, which the next MoveNext returns.
						m_currSegm.SegmentData = m_xmlReader.ReadString();
						if (bEmpty)
							m_xmlReader.Read();

						bNotFound = false;
						break;
					}
					case XmlNodeType.None:
					{
						return false;
					}
					default:
					{
						// End tags and text left between elements are stepped over one node at a
						// time, and a failed Read ends the enumeration.
						if ( ! m_xmlReader.Read() )
							return false;
						break;
					}
				}
			}

			return true;
		}

		public object Current
		{
			get
			{
				return m_currSegm;
			}
		}
		
		public void Reset()
		{
		}
	}		
}
