using System.Runtime.Serialization;

namespace axTrans.Map 
{
	/// <summary>
	/// Describes how to find a field in text: a start tag followed by one of two end tags, or a
	/// fixed length.
	/// </summary>
	public partial class axTextSearchable : IaxSerializable
	{
		private int			m_nMinRepeat;
		private int			m_nMaxRepeat;
		private string		m_strStartTag	= "";
		private string		m_strEndTag1	= "";
		private string		m_strEndTag2	= "";
		private bool		m_bFixedLen		= false;
		private int			m_nFixedLen		= 0;
		private axPadType	m_enPadType		= axPadType.Left;
		private string		m_strPadChar	= " ";

		public axTextSearchable()
		{
		}

		public axTextSearchable(axTextSearchable right)
		{
			m_strStartTag			= right.m_strStartTag;
			m_strEndTag1			= right.m_strEndTag1;
			m_strEndTag2			= right.m_strEndTag2;
			m_bFixedLen				= right.m_bFixedLen;
			m_nFixedLen				= right.m_nFixedLen;
			m_enPadType				= right.m_enPadType;
			m_strPadChar			= right.m_strPadChar;
			m_nMinRepeat			= right.m_nMinRepeat;
			m_nMaxRepeat			= right.m_nMaxRepeat;
		}

		/// <summary>
		/// Bumps the axMapFile counter before reading, as GetObjectData does before writing. The
		/// third object read, for example, uses keys such as "m_strStartTag3". Reads and writes
		/// must visit objects in the same order.
		/// </summary>
		public axTextSearchable(SerializationInfo info,StreamingContext context) 
		{
			axMapFile.IncObjCount();
			m_strStartTag			= info.GetString("m_strStartTag" + axMapFile.GetObjCount());
			m_strEndTag1			= info.GetString("m_strEndTag1" + axMapFile.GetObjCount());
			m_strEndTag2			= info.GetString("m_strEndTag2" + axMapFile.GetObjCount());
			m_bFixedLen				= info.GetBoolean("m_bFixedLen" + axMapFile.GetObjCount());
			m_nFixedLen				= info.GetInt32("m_nFixedLen" + axMapFile.GetObjCount());
			m_enPadType				= (axPadType)(info.GetInt32("m_enPadType" + axMapFile.GetObjCount()));
			m_strPadChar			= info.GetString("m_strPadChar" + axMapFile.GetObjCount());
			m_nMinRepeat			= info.GetInt32("m_nMinRepeat" + axMapFile.GetObjCount());
			m_nMaxRepeat			= info.GetInt32("m_nMaxRepeat" + axMapFile.GetObjCount());
		}
		/// <summary>
		/// Same key scheme and order as the SerializationInfo constructor, but for
		/// axSerializationInfo. Keep the two in step.
		/// </summary>
		public axTextSearchable(axSerializationInfo info) 
		{
			axMapFile.IncObjCount();
			m_strStartTag			= info.GetString("m_strStartTag" + axMapFile.GetObjCount());
			m_strEndTag1			= info.GetString("m_strEndTag1" + axMapFile.GetObjCount());
			m_strEndTag2			= info.GetString("m_strEndTag2" + axMapFile.GetObjCount());
			m_bFixedLen				= info.GetBoolean("m_bFixedLen" + axMapFile.GetObjCount());
			m_nFixedLen				= info.GetInt32("m_nFixedLen" + axMapFile.GetObjCount());
			m_enPadType				= (axPadType)(info.GetInt32("m_enPadType" + axMapFile.GetObjCount()));
			m_strPadChar			= info.GetString("m_strPadChar" + axMapFile.GetObjCount());
			m_nMinRepeat			= info.GetInt32("m_nMinRepeat" + axMapFile.GetObjCount());
			m_nMaxRepeat			= info.GetInt32("m_nMaxRepeat" + axMapFile.GetObjCount());
		}

        /// <summary>
        /// Serialisation version
        /// </summary>
        /// <param name="info">Serialisation info</param>
        /// <param name="context">Serialisation context</param>
        public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// Increments before writing, so the suffix matches what the constructor sees after its
			// own increment.
			axMapFile.IncObjCount();
			info.AddValue("m_strStartTag" + axMapFile.GetObjCount(), m_strStartTag);
			info.AddValue("m_strEndTag1" + axMapFile.GetObjCount(), m_strEndTag1);
			info.AddValue("m_strEndTag2" + axMapFile.GetObjCount(), m_strEndTag2);
			info.AddValue("m_bFixedLen" + axMapFile.GetObjCount(), m_bFixedLen);
			info.AddValue("m_nFixedLen" + axMapFile.GetObjCount(), m_nFixedLen);
			info.AddValue("m_enPadType" + axMapFile.GetObjCount(), (int)m_enPadType);
			info.AddValue("m_strPadChar" + axMapFile.GetObjCount(), m_strPadChar);
			info.AddValue("m_nMinRepeat" + axMapFile.GetObjCount(), m_nMinRepeat);
			info.AddValue("m_nMaxRepeat" + axMapFile.GetObjCount(), m_nMaxRepeat);
		}

        /// <summary>
        /// Serialisation version
        /// </summary>
        /// <param name="info">Serialisation info</param>
		public virtual void GetObject(axSerializationInfo info)
		{
			// Must write the same keys in the same order as the axSerializationInfo constructor
			// reads them.
			axMapFile.IncObjCount();
			info.AddValue("m_strStartTag" + axMapFile.GetObjCount(), m_strStartTag);
			info.AddValue("m_strEndTag1" + axMapFile.GetObjCount(), m_strEndTag1);
			info.AddValue("m_strEndTag2" + axMapFile.GetObjCount(), m_strEndTag2);
			info.AddValue("m_bFixedLen" + axMapFile.GetObjCount(), m_bFixedLen);
			info.AddValue("m_nFixedLen" + axMapFile.GetObjCount(), m_nFixedLen);
			info.AddValue("m_enPadType" + axMapFile.GetObjCount(), (int)m_enPadType);
			info.AddValue("m_strPadChar" + axMapFile.GetObjCount(), m_strPadChar);
			info.AddValue("m_nMinRepeat" + axMapFile.GetObjCount(), m_nMinRepeat);
			info.AddValue("m_nMaxRepeat" + axMapFile.GetObjCount(), m_nMaxRepeat);
		}

        /// <summary>
        /// Sets and gets start tags for this searchable object
        /// </summary>
		public string StartTag
		{
			get
			{
				return m_strStartTag;
			}
			set
			{
				m_strStartTag = value;
			}
		}

        /// <summary>
        /// Gets and sets end tag 1 for this searchable object
        /// </summary>
		public string EndTag1
		{
			get
			{
				return m_strEndTag1;
			}
			set
			{
				m_strEndTag1 = value;
			}
		}

        /// <summary>
        /// Gets and sets end tag 2 for this searchable object
        /// </summary>
		public string EndTag2
		{
			get
			{
				return m_strEndTag2;
			}
			set
			{
				m_strEndTag2 = value;
			}
		}

        /// <summary>
        /// Gets and sets the value if fixed length or not for this object
        /// </summary>
		public bool IsFixedLen
		{
			get
			{
				return m_bFixedLen;
			}
			set
			{
				m_bFixedLen = value;
			}
		}

        /// <summary>
        /// Gets and sets the fixed length for the object
        /// </summary>
		public int FixedLen
		{
			get
			{
				return m_nFixedLen;
			}
			set
			{
				m_nFixedLen = value;
			}
		}

        /// <summary>
        /// Gets and sets the minimum repeat for this object
        /// </summary>
		public int MinRepeat
		{
			get
			{
				return m_nMinRepeat;
			}
			set
			{
				m_nMinRepeat = value;
			}
		}

        /// <summary>
        /// Gets and sets the maximum repeat for this object
        /// </summary>
		public int MaxRepeat
		{
			get
			{
				return m_nMaxRepeat;
			}
			set
			{
				m_nMaxRepeat = value;
			}
		}

        /// <summary>
        /// Gets and sets the padding type for this object
        /// </summary>
		public axPadType PadType
		{
			get
			{
				return m_enPadType;
			}
			set
			{
				m_enPadType = value;
			}
		}

        /// <summary>
        /// Gets and sets the padding character for this object
        /// </summary>
		public string PadChar
		{
			get
			{
				return m_strPadChar;
			}
			set
			{
				m_strPadChar = value;
			}
		}

        /// <summary>
        /// Gets the content for a piece of text.
        /// </summary>
        /// <param name="strBuff">The text to get the content for</param>
        /// <param name="datLoc">The data location</param>
        /// <returns></returns>
		public string GetContent(string strBuff, axDataLocation datLoc)
		{
			// Length is end minus start. A start of 3 and an end of 5 gives 2 characters.
			// Substring throws if the range falls outside the buffer.
			return strBuff.Substring(datLoc.DataStart, datLoc.DataEnd-datLoc.DataStart);
		}

		//The "data marker" or "value marker" specifies the boundaries of
		// the data we want, given the start of the search area of the record AND
		// the end of the search area of the record.
        /// <summary>
        /// Reads the data from a certain point in the document. Sets boundaries, padding bradato. 
        /// </summary>
        /// <param name="strBuff">Text to read</param>
        /// <param name="nOffset">Offset from the data in the document</param>
        /// <param name="nBoundary">Boundary for external boundaries where data cannot be read</param>
        /// <returns></returns>
		public axDataLocation Read(string strBuff, int nOffset, int nBoundary)
		{
			//1. Compare start tag. If fail, return null
			int i = 0;
			// Fixed length ignores tags and is clipped to the boundary. With offset 10 and length
			// 5, a boundary of 20 gives 10..15, while a boundary of 13 or 15 gives 10..13 or
			// 10..15 via the clipped branch.
			if(m_bFixedLen)
			{
				i = nOffset+m_nFixedLen;
				if(i >= nBoundary)
					return new axDataLocation(nOffset, nBoundary, nOffset, nBoundary);

				return new axDataLocation(nOffset, i, nOffset, i);
			}
			// The start tag must match character by character at the offset and must end before
			// the boundary, otherwise there is no match (null). An empty start tag always matches,
			// and i stays 0.
			for(; i<m_strStartTag.Length; i++)
			{
				if(nOffset+i >= nBoundary)
					return null;
				if(m_strStartTag[i] != strBuff[nOffset+i])
					return null;
			}
			// make sure there is some bizarre compiler optimization not in the way!
			if(m_strStartTag.Length == 0)
			{
				i++;
				i--;
			}

			//2. Now we're looking for the end tag
			// We do an incremental search so we can exit before the
			// boundary, if possible.
			int		nEndTagIx = 0;
			bool	bStart = false;
			int		nStartIx = 0;
			// The end-tag search starts just after the start tag, so the data never includes it.
			int		nIx = nOffset+i;
			// EndTag1 is tried first. EndTag2 is only searched when EndTag1 is empty or was not
			// found before the boundary.
			if(m_strEndTag1.Length > 0)
			{
				for(; nIx<nBoundary; nIx++)
				{
					//3. Start the search
					if(!bStart && m_strEndTag1[0] == strBuff[nIx])
					{
						bStart = true;
						nEndTagIx = 0;
						nStartIx = nIx;
					}
					//3. Continue the search
					if(bStart && m_strEndTag1[nEndTagIx] == strBuff[nIx])
					{
						nEndTagIx++;
						//4. At the end of the search?
						if(nEndTagIx == m_strEndTag1.Length)
						{
							// Returns the offset, the index of the end tag's last character, the
							// data start after the start tag, and the index where the end tag
							// begins. For "<a>xy</a>" at offset 0 with tags "<a>" and "</a>", this
							// gives (0, 8, 3, 5).
							return new axDataLocation(nOffset, nIx, nOffset+i, nStartIx);
						}
					}
					else
					{
						// After a partial match the search goes on from the character after its
						// start, so a tag that begins inside the partial match is still found.
						if(bStart)
							nIx = nStartIx;
						bStart = false;
					}
				}
			}
			// Resets the match state before the second search starts again from just after the
			// start tag. If neither tag is found, the field runs to the boundary.
			bStart	= false;
			nIx		= nOffset+i;
			if(m_strEndTag2.Length > 0)
			{
				for(; nIx<nBoundary; nIx++)
				{
					//5. Start the search
					if(!bStart && m_strEndTag2[0] == strBuff[nIx])
					{
						bStart = true;
						nEndTagIx = 0;
						nStartIx = nIx;
					}
					//7. Continue the search
					if(bStart && m_strEndTag2[nEndTagIx] == strBuff[nIx])
					{
						nEndTagIx++;
						//8. At the end of the search?
						if(nEndTagIx == m_strEndTag2.Length)
						{
							return new axDataLocation(nOffset, nIx, nOffset+i, nStartIx);
						}
					}
					else
					{
						// As for EndTag1: go on from the character after the partial match's start.
						if(bStart)
							nIx = nStartIx;
						bStart = false;
					}
				}
			}

			//6. End tag not found, search past the boundary.
			return new axDataLocation(nOffset, nBoundary, nOffset+i, nBoundary);
		}
	}
}
