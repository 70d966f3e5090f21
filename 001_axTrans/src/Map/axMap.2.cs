using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using axTrans.Exceptions;

namespace axTrans.Map
{


	
	[Serializable]
	public class axMapObject:ISerializable
	{
		public enum axItemType 
		{
			Message	=0,
			Database=1,
			Element	=2,
			Segment	=3,
			Table	=4,
			Field	=5,
			StoredProcedure=6,
			Parameter=7
		}
		protected static int	m_nNextId			=1;

		
		protected int				m_nId;
		protected string			m_strName;
		protected axItemType		m_enItemType;
		protected axDataType		m_enDataType		=axDataType.undefined;
		protected axSpecialFunction m_enSpecialFunction	=axSpecialFunction.None;
		protected axSpecialInstruction m_enSpecialInstruction=axSpecialInstruction.None;
		protected axConditionType	m_enConditionType	=axConditionType.None;
		
		protected axTextSearchable	m_txtSearch;

		
		protected string			m_strCondition;
		protected bool				m_bRepeatPrevIfNull;
		protected string			m_strFormat;
		protected string			m_strSequence;
		protected bool				m_bMandatory;
		protected string			m_strValidation;
		protected bool				m_bDefault			=false;
		protected string			m_strPluginName;
		protected string			m_strExternalParam;
		

		protected ArrayList			m_arrItems			=new ArrayList();
		private   ArrayList			m_arrMappings		=new ArrayList();
		
		protected axValidationType	m_enValidationType	=axValidationType.None;
		protected axValidationResult m_enValidationRes	=axValidationResult.Error;

		private   ArrayList			m_arrExtFunctions	=new ArrayList();
		
		/// <summary>
		/// Default constructor. 
		/// </summary>
		public axMapObject()
		{
			m_nId   = GetNextId();
			m_strName="Unnamed item";
		}
		public axMapObject(string strName)
		{
			m_nId   = GetNextId();
			m_strName=strName;
		}

		///<summary>
		/// Deep copy
		///</summary>
		public axMapObject(axMapObject right, bool bKeepId)
		{
			if (bKeepId) m_nId = right.m_nId;
			else m_nId=GetNextId();
			
			m_strName				=right.m_strName;
			m_enItemType			=right.m_enItemType;
			
			m_strFormat				=right.m_strFormat;
			m_strSequence			=right.m_strSequence;
			
			m_bRepeatPrevIfNull		=right.m_bRepeatPrevIfNull;
			m_enDataType			=right.m_enDataType;
			
			m_enSpecialFunction		=right.m_enSpecialFunction;
			m_enSpecialInstruction	=right.m_enSpecialInstruction;
			m_enConditionType		=right.m_enConditionType;
			m_strCondition			=right.m_strCondition;
			
			m_bDefault				=right.m_bDefault;
			
			m_bMandatory			=right.m_bMandatory;
			m_strExternalParam		=right.m_strExternalParam;
			m_strValidation			=right.m_strValidation;
			m_enValidationType		=right.m_enValidationType;
			m_enValidationRes		=right.m_enValidationRes;

			m_strPluginName			=right.m_strPluginName;

			//copy mappings
			m_arrMappings.Clear();
			for(int i=0; i<right.m_arrMappings.Count; i++)
			{
				axMapMapping map = (axMapMapping)right.m_arrMappings[i];
				m_arrMappings.Add(new axMapMapping(map));
			}

			//copy items
			m_arrItems.Clear();
			for(int i=0; i<right.m_arrItems.Count; i++)
			{
				axMapObject obj = (axMapObject)right.m_arrItems[i];
				if (obj is axMapElement)
					m_arrItems.Add(new axMapElement((axMapElement)obj, bKeepId));
				else
					if (obj is axMapSegment)
						m_arrItems.Add(new axMapSegment((axMapSegment)obj, bKeepId));
			}
			
			m_arrExtFunctions.Clear();
			for(int i=0; i<right.m_arrExtFunctions.Count; i++)
			{
				axExtFunction obj = (axExtFunction)right.m_arrExtFunctions[i];
				m_arrExtFunctions.Add(new axExtFunction(obj));
			}
		}

		protected axMapObject(SerializationInfo info, StreamingContext context)
		{
			axMapFile.IncObjCount();

			m_nId					= (int)info.GetInt32("m_nId" + axMapFile.GetObjCount());
			
			if (m_nNextId <= m_nId)
				m_nNextId = m_nId + 1;
			
			m_strName				= (string)info.GetString("m_strName" + axMapFile.GetObjCount());
			m_enItemType			= (axItemType)info.GetInt32("m_enItemType" + axMapFile.GetObjCount());

			m_strFormat				= info.GetString("m_strFormat" + axMapFile.GetObjCount());
			//for backward compatibility
			if (axMapFile.FileVersionInt < 104 && m_strFormat != null)
				m_strFormat = "=Form(" + m_strFormat + ")";
			m_strSequence			= info.GetString("m_strSequence" + axMapFile.GetObjCount());

			m_bRepeatPrevIfNull		= (bool)info.GetBoolean("m_bRepeatPrevIfNull" + axMapFile.GetObjCount());
			m_enDataType			= (axDataType)info.GetInt32("m_enDataType" + axMapFile.GetObjCount());

			m_enSpecialFunction		= (axSpecialFunction)info.GetInt32("m_enSpecialFunction" + axMapFile.GetObjCount());
			m_enSpecialInstruction	= (axSpecialInstruction)info.GetInt32("m_enSpecialInstruction" + axMapFile.GetObjCount());
			m_enConditionType		= (axConditionType)info.GetInt32("m_enConditionType" + axMapFile.GetObjCount());
			m_strCondition			= info.GetString("m_strCondition" + axMapFile.GetObjCount());

			m_bDefault				= info.GetBoolean("m_bDefault" + axMapFile.GetObjCount());
			
			m_bMandatory			= info.GetBoolean("m_bMandatory" + axMapFile.GetObjCount());
			m_strExternalParam		= info.GetString("m_strExternalParam" + axMapFile.GetObjCount());
			m_strValidation			= info.GetString("m_strValidation" + axMapFile.GetObjCount());
			m_enValidationType		= (axValidationType)info.GetInt32("m_enValidationType" + axMapFile.GetObjCount());
			m_enValidationRes		= (axValidationResult)info.GetInt32("m_enValidationResult" + axMapFile.GetObjCount());

			m_strPluginName			= info.GetString("m_strPluginName" + axMapFile.GetObjCount());

			int nMappingsCount		= info.GetInt32("m_arrMappingsCount" + axMapFile.GetObjCount());
			for (int i=0; i<nMappingsCount; i++)
			{
				int nMappedId		= info.GetInt32("m_nMappedId" + axMapFile.GetObjCount() + "_" + i.ToString());
				
				int nMappedPartFrom	=0;
				int nMappedPartTo	=0;
				
				if (axMapFile.FileVersionInt >100)
				{
					nMappedPartFrom	= info.GetInt32("m_nPartFrom" + axMapFile.GetObjCount() + "_" + i.ToString());
					nMappedPartTo	= info.GetInt32("m_nPartTo" + axMapFile.GetObjCount() + "_" + i.ToString());
				}

				AddMapping(nMappedId, nMappedPartFrom, nMappedPartTo);
			}

			int nItemsCount			= info.GetInt32("m_arrItemsCount" + axMapFile.GetObjCount());
			for (int i=0; i<nItemsCount; i++)
			{
				switch ( (axItemType)info.GetInt32("m_arrItemType" + axMapFile.GetObjCount() + "_" + i.ToString()) )
				{
					case axItemType.Element:
						Add(new axMapElement(info, context));
						break;
					case axItemType.Segment:
						Add(new axMapSegment(info, context));
						break;
				}
			}

			int nExtFuncItemsCount			= info.GetInt32("m_arrExtFunctionsCount" + axMapFile.GetObjCount());
			for (int i=0; i<nExtFuncItemsCount; i++)
			{
				m_arrExtFunctions.Add(new axExtFunction(info, context));
			}
		}
		
		#region ISerializable Members
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			axMapFile.IncObjCount();
			
			info.AddValue("m_nId"					+ axMapFile.GetObjCount(), m_nId);
			info.AddValue("m_strName"				+ axMapFile.GetObjCount(), m_strName);
			info.AddValue("m_enItemType"			+ axMapFile.GetObjCount(), (int)m_enItemType);
			
			info.AddValue("m_strFormat"				+ axMapFile.GetObjCount(), m_strFormat);
			info.AddValue("m_strSequence"			+ axMapFile.GetObjCount(), (string)m_strSequence);
			
			info.AddValue("m_bRepeatPrevIfNull"		+ axMapFile.GetObjCount(), m_bRepeatPrevIfNull);
			info.AddValue("m_enDataType"			+ axMapFile.GetObjCount(), (int)m_enDataType);
			
			info.AddValue("m_enSpecialFunction"		+ axMapFile.GetObjCount(), (int)m_enSpecialFunction);
			info.AddValue("m_enSpecialInstruction"	+ axMapFile.GetObjCount(), (int)m_enSpecialInstruction);
			info.AddValue("m_enConditionType"		+ axMapFile.GetObjCount(), (int)m_enConditionType);
			info.AddValue("m_strCondition"			+ axMapFile.GetObjCount(), m_strCondition);
			
			info.AddValue("m_bDefault"				+ axMapFile.GetObjCount(), m_bDefault);

			info.AddValue("m_bMandatory"			+ axMapFile.GetObjCount(), m_bMandatory);
			info.AddValue("m_strExternalParam"		+ axMapFile.GetObjCount(), m_strExternalParam);
			info.AddValue("m_strValidation"			+ axMapFile.GetObjCount(), m_strValidation);
			info.AddValue("m_enValidationType"		+ axMapFile.GetObjCount(), (int)m_enValidationType);
			info.AddValue("m_enValidationResult"	+ axMapFile.GetObjCount(), (int)m_enValidationRes);

			info.AddValue("m_strPluginName"			+ axMapFile.GetObjCount(), m_strPluginName);

			info.AddValue("m_arrMappingsCount"		+ axMapFile.GetObjCount(), m_arrMappings.Count);
			for (int i=0; i<m_arrMappings.Count; i++)
			{
				axMapMapping map = (axMapMapping)m_arrMappings[i];
				
				info.AddValue("m_nMappedId"	+ axMapFile.GetObjCount() + "_" + i.ToString(), map.Id);
				info.AddValue("m_nPartFrom"	+ axMapFile.GetObjCount() + "_" + i.ToString(), map.PartFrom);
				info.AddValue("m_nPartTo"	+ axMapFile.GetObjCount() + "_" + i.ToString(), map.PartTo);
			}

			info.AddValue("m_arrItemsCount"			+ axMapFile.GetObjCount(), m_arrItems.Count);
			for (int i=0; i<m_arrItems.Count; i++)
			{
				axMapObject item = (axMapObject)m_arrItems[i];
				info.AddValue("m_arrItemType" + axMapFile.GetObjCount() + "_" + i.ToString(), (int)item.m_enItemType);
				item.GetObjectData(info, context);
			}

			info.AddValue("m_arrExtFunctionsCount"	+ axMapFile.GetObjCount(), m_arrExtFunctions.Count);
			for (int i=0; i<m_arrExtFunctions.Count; i++)
			{
				axExtFunction func = (axExtFunction)m_arrExtFunctions[i];
				func.GetObjectData(info, context);
			}
		}

		#endregion
		
		protected void ValidateEntry(axMapObject mapObj)
		{
			if (mapObj is axMapRoot)
				throw new axMapException("Can not add root item as subitem");

			//can not add item to element
			if (mapObj is axMapLoop && this is axMapItem)
				throw new axMapException("Can not add segment to element");

			if (mapObj is axMapItem && this is axMapRoot)
				throw new axMapException("Can not add element item as subitem of root. You need to add loops first");

			if (mapObj is axMapItem && this is axMapItem)
				throw new axMapException("Can not add item as subitem.");
		}

		public void Add(axMapObject mapObj)
		{
			ValidateEntry(mapObj);
			m_arrItems.Add(mapObj);
		}
		public void Insert(axMapObject mapObj, int nOffset)
		{
			ValidateEntry(mapObj);
			m_arrItems.Insert(nOffset, mapObj);
		}
		public axMapObject this[int nindex]
		{
			get
			{
				return (axMapObject)m_arrItems[nindex];
			}
		}
		[BrowsableAttribute(false)]
		public int ItemsCount
		{
			get
			{
				return m_arrItems.Count;
			}
		}
		[DescriptionAttribute("Map object name")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("(Common)")]
		public string Name
		{
			get
			{
				return m_strName;
			}
			set
			{
				m_strName = value;
			}
		}
		[DescriptionAttribute("Map object type")]
		[ReadOnlyAttribute(true)]
		[CategoryAttribute("(Common)")]
		public  axItemType ItemType
		{
			get
			{
				return m_enItemType;
			}
			set
			{
				m_enItemType = value;
			}
		}
		[DescriptionAttribute("Map object data type")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("(Common)")]
		public  axDataType DataType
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
		[DescriptionAttribute("Special function used during processing")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Advanced")]
		public  axSpecialFunction SpecialFunction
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
		[DescriptionAttribute("Data formatting")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Advanced")]
		public  string Format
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
		[DescriptionAttribute("Sequence generator")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Advanced")]
		public  string Sequence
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
		[DescriptionAttribute("External code stored in library")]
		[ReadOnlyAttribute(false)]
		[TypeConverterAttribute(typeof(axPluginConverter))]
		[CategoryAttribute("Plugin")]
		public string ExternalFunction
		{
			get
			{
				return m_strPluginName;
			}
			set
			{
				m_strPluginName = value;
			}

		}
		[DescriptionAttribute("Parameters for external code")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Plugin")]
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

		[DescriptionAttribute("Map object ID used internally by mapper")]
		[ReadOnlyAttribute(true)]
		[CategoryAttribute("(Common)")]
		public int Id
		{
			get
			{
				return m_nId;
			}
			set
			{
				m_nId=value;
			}
		}
		[DescriptionAttribute("Special processing instruction for the translator")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Special Processing")]
		public axSpecialInstruction SpecialInstruction
		{
			get
			{
				return m_enSpecialInstruction;
			}
			set
			{
				m_enSpecialInstruction =value;
			}
		}
		[DescriptionAttribute("Conditional processing instruction for the translator")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Special Processing")]
		public axConditionType ConditionType
		{
			get
			{
				return m_enConditionType;
			}
			set
			{
				m_enConditionType =value;
			}
		}

		[DescriptionAttribute("Conditional statement for the translator")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Special Processing")]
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

		[DescriptionAttribute("Validation type")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Validation")]
		public axValidationType ValidationType
		{
			get
			{
				return m_enValidationType;
			}
			set
			{
				m_enValidationType=value;
			}
		}
		
		[DescriptionAttribute("Validation may be actual value expected in the item or XML Schema file path")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Validation")]
		public string Validation
		{
			get
			{
				return m_strValidation;
			}
			set
			{
				m_strValidation = value;
			}
		}
		
		[DescriptionAttribute("Mandatory item must be present")]
		[ReadOnlyAttribute(false)]
		[CategoryAttribute("Advanced")]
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

		[BrowsableAttribute(false)]
		public axTextSearchable TextSearchable
		{
			get
			{
				return m_txtSearch;
			}
			set
			{
				m_txtSearch = value;
			}
		}

		public static int GetNextId()
		{
			return m_nNextId++;
		}
		

		//information about mapping
		public void AddMapping(int nId)
		{
			AddMapping(nId, 0, 0);
		}

		public void AddMapping(int nId, int nPartFrom, int nPartTo)
		{
			axMapMapping map=null;
			for(int i=0; i<m_arrMappings.Count; i++)
			{
				map = (axMapMapping)m_arrMappings[i];
				if (map.Id==nId)
					return;
			}

			m_arrMappings.Add(new axMapMapping(nId, nPartFrom, nPartTo));
		}
		public void SetMappings(ArrayList arrMappings)
		{
			m_arrMappings = arrMappings;
		}
		public void RemoveItem(int nIndex)
		{
			m_arrItems.RemoveAt(nIndex);
		}
		public bool IsMapped()
		{
			return (m_arrMappings.Count > 0);
		}
		public bool IsMappedTo(int nId)
		{
			axMapMapping map=null;
			for(int i=0; i<m_arrMappings.Count; i++)
			{
				map = (axMapMapping)m_arrMappings[i];
				if (map.Id==nId)
					return true;
			}
			return false;
		}
		
		public void RemoveMapping(int nId)
		{
			axMapMapping map=null;
			for(int i=0; i<m_arrMappings.Count; i++)
			{
				map = (axMapMapping)m_arrMappings[i];
				if (map.Id==nId)
					m_arrMappings.RemoveAt(i);
			}
		}

		public void RemoveMappings(Hashtable mapTable)
		{
			for(int i=m_arrMappings.Count-1; i>-1; i--)
			{
				axMapMapping map = (axMapMapping)m_arrMappings[i];
				if (!mapTable.ContainsKey(map.Id))
					RemoveMapping(map.Id);
			}
		}
		
		public void RemoveAllMappings()
		{
			RemoveAllMappingsInLoop(this);
		}

		protected void RemoveAllMappingsInLoop(axMapObject mapObj)
		{
			mapObj.m_arrMappings.Clear();
			for(int i=0; i<mapObj.ItemsCount; i++)
			{
				axMapObject mapObjItem = mapObj[i];
				RemoveAllMappingsInLoop(mapObjItem);
			}
		}

		public IEnumerator GetMappedEnumerator()
		{
			return m_arrMappings.GetEnumerator();
		}

		protected string ToChar(string strInput)
		{
			if (strInput == null) return null;

			string strValue="";
			
			for(int i=0; i<strInput.Length; i++)
			{
				char ch = strInput[i];
				
				//display codes
				if (!char.IsControl(ch))
					strValue+=ch;
				else
					for(; i<strInput.Length; i++)
					{
						strValue+="#";
						ch = strInput[i];
						
						if (!char.IsControl(ch))
						{
							break;
						}
						int c = ch;
						strValue+=c;
					}
			}
			return strValue;
		}

		protected string ToCodes(string strInput)
		{
			if (strInput == null) return null;
			
			string strValue="";
			for(int i=0; i<strInput.Length; i++)
			{
				char ch = strInput[i];
				if (ch == '#')
				{
					i++;
					ch = strInput[i];
					if (ch=='#')
						strValue+='#';
					
					string strCode="";
					for(;i<strInput.Length; i++)
					{
						ch = strInput[i];
						if (char.IsNumber(ch))
							strCode+=ch;
						else
						{
							i--;
							break;
						}
					}

					if (strCode.Length!=0)
					{
						int nCode = int.Parse(strCode);
						if (nCode>255)
							throw new axMapException("Code can not be greater than 255");

						ch = (char)nCode;
						strValue += ch;

					}
				}
				else
					strValue+=ch;
			}
			return strValue;
		}

		public override string ToString()
		{
			return Name;
		}
	}
	
	[Serializable]
	public class  axMapElement:axMapItem
	{
		public axMapElement():base()
		{
			m_enItemType=axItemType.Element;
			m_txtSearch = new axTextSearchable();
		}
		
		public axMapElement(axMapElement right, bool bKeepId):base((axMapItem)right, bKeepId)
		{
			m_txtSearch = new axTextSearchable(right.m_txtSearch);
		}
		
		public axMapElement(SerializationInfo info, StreamingContext context):base(info, context)
		{
			m_txtSearch	= new axTextSearchable(info, context);
			axMapFile.IncObjCount();
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			
			m_txtSearch.GetObjectData(info, context);
			axMapFile.IncObjCount();
		}

		[BrowsableAttribute(false)]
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
		[BrowsableAttribute(false)]
		public string InternEndTag1
		{
			get
			{
				return m_txtSearch.EndTag1;
			}
			set
			{
				m_txtSearch.EndTag1 =value;
			}
		}
		[BrowsableAttribute(false)]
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
		[DescriptionAttribute("Describes exact location of data, can be segment name or start tag text")]
		[CategoryAttribute("Processing")]
		public string StartTag
		{
			get
			{
				return ToChar(m_txtSearch.StartTag);
			}
			set
			{
				m_txtSearch.StartTag = ToCodes(value);
			}
		}
		[DescriptionAttribute("Describes exact end of data, can be segment terminator or end tag text")]
		[CategoryAttribute("Processing")]
		public string EndTag1
		{
			get
			{
				return ToChar(m_txtSearch.EndTag1);
			}
			set
			{
				m_txtSearch.EndTag1 =ToCodes(value);
			}
		}
		[DescriptionAttribute("Describes exact end of data if EndTag1 is not enough and data can end with any one of two tags")]
		[CategoryAttribute("Processing")]
		public string EndTag2
		{
			get
			{
				return ToChar(m_txtSearch.EndTag2);
			}
			set
			{
				m_txtSearch.EndTag2 =ToCodes(value);
			}
		}
		[DescriptionAttribute("True if it is fixed length segment")]
		[CategoryAttribute("Processing")]
		public bool FixedLength
		{
			get
			{
				return m_txtSearch.IsFixedLen;
			}
			set
			{
				m_txtSearch.IsFixedLen=value;
			}
		}
		[DescriptionAttribute("Should be set if it is fixed length element")]
		[CategoryAttribute("Processing")]
		public int Length
		{
			get
			{
				return m_txtSearch.FixenLen;
			}
			set
			{
				m_txtSearch.FixenLen=value;
			}
		}

		[DescriptionAttribute("Should be set if it is fixed length element. Indicates where to add padding characters")]
		[CategoryAttribute("Processing")]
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
		[DescriptionAttribute("Should be set if it is fixed length element")]
		[CategoryAttribute("Processing")]
		public string PadCharacter
		{
			get
			{
				return m_txtSearch.PadChar;
			}
			set
			{
				m_txtSearch.PadChar=value;
			}
		}

		
		public override string ToString()
		{
			return base.ToString ();
		}
	}
}
