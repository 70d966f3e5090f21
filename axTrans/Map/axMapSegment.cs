using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace axTrans.Map
{
	/// <summary>
	/// Represents segment object
	/// </summary>
	[Serializable]
	public partial class axMapSegment : axMapLoop
	{
		#region Constructor/destructor
		public axMapSegment()
		{
			// Each segment owns its own search settings object, so the tag properties never see
			// null.
			m_enItemType = axItemType.Segment;
			m_txtSearch = new axTextSearchable();
		}

		/// <summary>
		/// Constructor with string argument. Used by save to xml memeber
		/// </summary>
		/// <param name="strName">Element name</param>
		/// <param name="strStartTag">Element string start tag</param>
		public axMapSegment(string strName, string strStartTag)
		{
			m_enItemType = axItemType.Segment;
			m_txtSearch = new axTextSearchable();
			Name = strName;
			// This goes through the StartTag property, so the given tag text is converted with
			// ToCodes before it is stored.
			StartTag = strStartTag;
		}

		//Used to create resolved tree
		/// <summary>
		/// Constructor used to copy axMapSegment
		/// </summary>
		/// <param name="map">map object</param>
		/// <param name="right">object to copy</param>
		/// <param name="bKeepId">Keep ids or generate new ones(axMapFile can contain circular references
		/// also axMap structure and axEnvelopeMap structure share same objects)</param>
		public axMapSegment(axMap map, axMapSegment right, bool bKeepId) : base(map, right, bKeepId)
		{
			// The search settings are copied into a new object so the copy's tags are independent
			// of the source.
			m_txtSearch = new axTextSearchable(right.m_txtSearch);
		}
		#endregion
		
		#region Serialization
		/// <summary>
		/// Constructure used to create axMapSegment from serialized data
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		public axMapSegment(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// This runs after the loop base, which has already advanced the counter. It reads
			// under the next suffix, matching GetObjectData.
			m_txtSearch = new axTextSearchable(info, context);
			// This is a second increment per segment, one after the loop data and one after the
			// search settings, and it must match the write side.
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// Constructor used to descrielize object from axSerializationInfo
		/// </summary>
		/// <param name="info">Serialization info object</param>
		/// <param name="bKeepId">Keep item id</param>
		public axMapSegment(axSerializationInfo info, bool bKeepId)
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
			base.GetObjectData(info, context);
			// The write order is loop data, increment, search settings, increment. The
			// constructors mirror this order.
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
		#endregion

		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>Segment name</returns>
		public override string ToString()
		{
			return base.ToString();
		}

		/// <summary>
		/// This exposes the raw coded tag for internal use and is hidden from the property editor.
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

		#region Fixed length processing
		
		/// <summary>
		/// Tag where this segment data starts.
		/// </summary>
		[Category("Processing")]
		[Description("Describes exact location of data, can be segment name or start tag text")]
		public string StartTag
		{
			get
			{
				return ToChar(m_txtSearch.StartTag);
			}
			set
			{
				// The readable tag from the editor is converted with ToCodes before it is stored,
				// and ToChar converts it back when read.
				m_txtSearch.StartTag = ToCodes(value);
			}
		}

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
				m_txtSearch.EndTag1 = ToCodes(value);
			}
		}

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
		[Description("Should be set if it is fixed length segment")]
		public int Length
		{
			get
			{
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
		[Description("Should be set if it is fixed length segment. Indicates where to add padding characters")]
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
		/// Pad character
		/// </summary>
		[Category("Processing Fixed Length")]
		[Description("Should be set if it is fixed length segment")]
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
		#endregion

		#region Convertor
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
		#endregion

		#region Conditional processing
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
		#endregion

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
		
		//Plugin
		/// <summary>
		/// External assebly to use to process data
		/// </summary>
		[Category("Plugin")]
		[TypeConverter(typeof(axPluginConverter))]
		[Description("External code stored in library")]
		[ReadOnly(false)]
		public string ExternalFunction
		{
			get
			{
				// This only holds the plugin name. The converter supplies the choices shown in the
				// editor.
				return m_strPluginName;
			}
			set
			{
				m_strPluginName = value;
			}
		}
		
		/// <summary>
		/// External code parameters
		/// </summary>
		[Category("Plugin")]
		[Description("Parameters for external code")]
		[ReadOnly(false)]
		public string Parameters
		{
			get
			{
				return m_strExternalParam;
			}
			set
			{
				m_strExternalParam = value;
			}
		}
		
		//Script
		/// <summary>
		/// Name of the external scipt
		/// </summary>
		[Category("Script")]
		[TypeConverter(typeof(viScriptConverter))]
		[Description("Function stored in script")]
		[ReadOnly(false)]
		public string Script
		{
			get
			{
				return m_strScriptName;
			}
			set
			{
				m_strScriptName = value;
			}
		}
	}
}
