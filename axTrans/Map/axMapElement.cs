using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace axTrans.Map
{
	/// <summary>
	/// Description of axMapElement.
	/// </summary>
	[Serializable]
	public partial class axMapElement : axMapItem
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public axMapElement()
		{
			// The item type is set here because the base constructors do not set it for an
			// element.
			m_enItemType = axItemType.Element;
			// Every element owns its own search settings object, so the tag and fixed-length
			// properties below never see null.
			m_txtSearch = new axTextSearchable();
		}

		/// <summary>
		/// Constructor with string argument. Used by save to xml memeber
		/// </summary>
		/// <param name="strName">Elemnt name</param>
		public axMapElement(string strName)
		{
			m_enItemType = axItemType.Element;
			m_txtSearch = new axTextSearchable();
			Name = strName;
		}

		//Used to create resolved tree
		/// <summary>
		/// Constructor used to copy axMapElement
		/// </summary>
		/// <param name="map">map object</param>
		/// <param name="right">object to copy</param>
		/// <param name="bKeepId">Keep ids or generate new ones(axMapFile can contain circular references
		/// also axMap structure and axEnvelopeMap structure share same objects)</param>
		public axMapElement(axMap map, axMapElement right, bool bKeepId) : base(map, right, bKeepId)
		{
			// The search settings are copied into a new object so that editing the copy's tags
			// leaves the source element unchanged.
			m_txtSearch = new axTextSearchable(right.m_txtSearch);
		}

		/// <summary>
		/// Constructure used to create axMapElement from serialized data
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		public axMapElement(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// All serialized keys carry the current object count as a suffix. This read must
			// happen after the base read and before the increment, in the same order GetObjectData
			// writes them, or it will look up the wrong keys.
			m_txtSearch = new axTextSearchable(info, context);
			// This advances the key suffix for the next object. Reading and writing must each
			// advance it the same number of times per object.
			axMapFile.IncObjCount();
		}

		/// <summary>
		/// Constructor used to descrielize object from axSerializationInfo
		/// </summary>
		/// <param name="info">Serialization info object</param>
		/// <param name="bKeepId">Keep item id</param>
		public axMapElement(axSerializationInfo info, bool bKeepId)
			: base(info, bKeepId)
		{
			m_txtSearch = new axTextSearchable(info);
			axMapFile.IncObjCount();
		}

		/// <summary>
		/// Serialize to SerializationInfo
		/// </summary>
		/// <param name="info">serialization object</param>
		/// <param name="context">streaming context(not used)</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base data comes first, then the search settings, then the increment. Deserialization
			// relies on this exact order.
			base.GetObjectData(info, context);
			m_txtSearch.GetObjectData(info, context);
			axMapFile.IncObjCount();
		}

		/// <summary>
		/// Serialize to axSerializationInfo
		/// </summary>
		/// <param name="info">serialization object</param>
		public override void GetObject(axSerializationInfo info)
		{
			base.GetObject(info);
			m_txtSearch.GetObject(info);
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>Element name</returns>
		public override string ToString()
		{
			return base.ToString();
		}
		
		/// <summary>
		/// This exposes the raw stored tag with no ToChar or ToCodes conversion. It is hidden from
		/// the property editor, which shows StartTag instead.
		/// </summary>
		[Browsable(false)]
		public string InternStartTag
		{
			get
			{
				return m_txtSearch.StartTag;
			}
			set
			{
				m_txtSearch.StartTag = value;
			}
		}
		
		[Browsable(false)]
		public string InternEndTag1
		{
			get
			{
				return m_txtSearch.EndTag1;
			}
			set
			{
				m_txtSearch.EndTag1 = value;
			}
		}
		
		[Browsable(false)]
		public string InternEndTag2
		{
			get
			{
				return m_txtSearch.EndTag2;
			}
			set
			{
				m_txtSearch.EndTag2 = value;
			}
		}

		#region Seatchable text
		
		/// <summary>
		/// Tag where this element data starts.
		/// </summary>
		[Category("Processing")]
		[Description("Describes exact location of data, can be segment name or start tag text")]
		public string StartTag
		{
			get
			{
				// Tags are stored in coded form. The editor shows and accepts the readable form,
				// and ToChar and ToCodes convert between the two.
				return ToChar(m_txtSearch.StartTag);
			}
			set
			{
				m_txtSearch.StartTag = ToCodes(value);
			}
		}

		/// <summary>
		/// Tag where this element data ends.
		/// </summary>
		[Category("Processing")]
		[Description("Describes exact end of data, can be segment terminator or end tag text")]
		public string EndTag
		{
			get
			{
				return ToChar(m_txtSearch.EndTag1);
			}
			set
			{
				// EndTag edits EndTag1 in the stored search settings. LoopEndTag edits EndTag2.
				m_txtSearch.EndTag1 = ToCodes(value);
			}
		}

		/// <summary>
		/// Use Endtag2 when element contains nested element and at leaset one nested element has
		/// different end tag than this element. Mark end of the hierarhy (also loop for element).
		/// </summary>
		[Category("Processing")]
		[Description("Use it when item contains nested items that are also nested. Marks end of multi level nesting and loops")]
		public string LoopEndTag
		{
			get
			{
				return ToChar(m_txtSearch.EndTag2);
			}
			set
			{
				m_txtSearch.EndTag2 = ToCodes(value);
			}
		}
		#endregion

		#region Fixed length processing
		
		/// <summary>
		/// True if it is fixed length element
		/// </summary>
		[Category("Processing Fixed Length")]
		[Description("True if it is fixed length segment")]
		public bool FixedLength
		{
			get
			{
				return m_txtSearch.IsFixedLen;
			}
			set
			{
				m_txtSearch.IsFixedLen = value;
			}
		}
		
		/// <summary>
		/// Length of Fixed length element
		/// </summary>
		[Category("Processing Fixed Length")]
		[Description("Should be set if it is fixed length element")]
		public int Length
		{
			get
			{
				// This is only meaningful when FixedLength is true, but it is stored regardless.
				return m_txtSearch.FixedLen;
			}
			set
			{
				m_txtSearch.FixedLen = value;
			}
		}
		
		/// <summary>
		/// Indicates where pad character should be added
		/// </summary>
		[Category("Processing Fixed Length")]
		[Description("Should be set if it is fixed length element. Indicates where to add padding characters")]
		public axPadType PadType
		{
			get
			{
				return m_txtSearch.PadType;
			}
			set
			{
				m_txtSearch.PadType = value;
			}
		}
		
		/// <summary>
		/// Character used to pad
		/// </summary>
		[Category("Processing Fixed Length")]
		[Description("Should be set if it is fixed length element")]
		public String PadCharacter
		{
			get
			{
				return m_txtSearch.PadChar;
			}
			set
			{
				m_txtSearch.PadChar = value;
			}
		}
		#endregion
		
		#region Other
		/// <summary>
		/// Element data type
		/// </summary>
		[Category("(Common)")]
		[Description("Map object data type")]
		[ReadOnly(false)]
		public axDataType DataType
		{
			get
			{
				return m_enDataType;
			}
			set
			{
				m_enDataType = value;
			}
		}
		
		/// <summary>
		/// Special function used when processing files.
		/// </summary>
		[Category("Advanced")]
		[Description("Special function used during processing")]
		[ReadOnly(false)]
		public axSpecialFunction SpecialFunction
		{
			get
			{
				return m_enSpecialFunction;
			}
			set
			{
				m_enSpecialFunction = value;
			}
		}

		/// <summary>
		/// Element representation
		/// </summary>
		[Category("Advanced")]
		[Description("Data formatting")]
		[ReadOnly(false)]
		public string Format
		{
			get
			{
				return m_strFormat;
			}
			set
			{
				m_strFormat = value;
			}
		}

		/// <summary>
		/// Sequence generator code
		/// </summary>
		[Category("Advanced")]
		[Description("Sequence generator")]
		[ReadOnly(false)]
		public string Sequence
		{
			get
			{
				return m_strSequence;
			}
			set
			{
				m_strSequence = value;
			}
		}

		/// <summary>
		/// Conditional processing
		/// </summary>
		[Category("Special Processing")]
		[Description("Conditional processing instruction for the translator")]
		[ReadOnly(false)]
		public axConditionType ConditionType
		{
			get
			{
				return m_enConditionType;
			}
			set
			{
				m_enConditionType = value;
			}
		}
		
		/// <summary>
		/// Condition code
		/// </summary>
		[Category("Special Processing")]
		[Description("Conditional statement for the translator")]
		[ReadOnly(false)]
		public string Condition
		{
			get
			{
				return m_strCondition;
			}
			set
			{
				m_strCondition = value;
			}
		}

		/// <summary>
		/// Mandatory item 
		/// </summary>
		[Category("Advanced")]
		[Description("Mandatory item must be present")]
		[ReadOnly(false)]
		public bool Mandatory
		{
			get
			{
				return m_bMandatory;
			}
			set
			{
				m_bMandatory = value;
			}
		}
		#endregion
	}
}
