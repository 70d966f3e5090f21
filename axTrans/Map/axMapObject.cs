/*
 * Base node of the map tree. Each node holds translation settings (format, sequence, condition,
 * validation, plugin and script names), a list of child nodes, a list of mappings that point to
 * other objects by numeric id, and a list of external functions. Children enter through Add or
 * Insert, which enforce which node kinds may contain which. There are two save and load pairs, one
 * over SerializationInfo and one over axSerializationInfo. Both use a flat key space in which
 * every key carries a suffix from axMapFile's shared object counter, so loading must visit objects
 * in the same depth-first order that saving did.
 */
using System;
using System.Collections;
using System.Xml;
using System.ComponentModel;
using axTrans.Exceptions;
namespace axTrans.Map
{
	/// <summary>
	/// Represents an object in meta level
	/// </summary>
    [Serializable]
    public  partial class axMapObject : System.Runtime.Serialization.ISerializable,
                                IaxSerializable
    {
		/// <summary>
		/// Values are saved as their integer, so renumbering them changes how existing files load.
		/// </summary>
		public enum  axItemType{
			Message = 0,
			Database = 1,
			Element = 2,
			Segment = 3,
			SQLQuery = 4,
			// Second name for value 4 (the same stored number as SQLQuery).
			Table = 4,
			Field = 5,
            StoredProcedure = 6,
            Parameter = 7
		};
		/// <summary>
		/// Mappings refer to other objects by this number.
		/// </summary>
		protected int                     m_nId;
        /// <summary>
        /// Shared by all instances. GetNextId hands out its current value and then increments it,
        /// and the loading constructors raise it past every loaded id so that new objects do not
        /// reuse one.
        /// </summary>
        static protected int m_nNextId = 1;

        protected string                  m_strName;
		protected axItemType              m_enItemType;
		protected string                  m_strFormat;
		protected string                  m_strSequence;
		protected bool                    m_bRepeatPrevIfNull;
		protected axDataType              m_enDataType = axDataType.undefined;
		protected axSpecialFunction       m_enSpecialFunction = axSpecialFunction.None;
		protected axSpecialInstruction    m_enSpecialInstruction = axSpecialInstruction.None;
		protected axConditionType         m_enConditionType = axConditionType.None;
		protected string                  m_strCondition;
		protected bool                    m_bDefault = false;
		protected bool                    m_bMandatory;
		protected string                  m_strExternalParam;
		
		protected string                  m_strValidation;
		protected axValidationType        m_enValidationType = axValidationType.None;
		/// <summary>
		/// Starts as Error until it is set or loaded.
		/// </summary>
		protected axValidationResult      m_enValidationRes = axValidationResult.Error;

		protected string                  m_strPluginName;
        protected string m_strScriptName;

		/// <summary>
		/// Child nodes, each cast back to axMapObject on read. Add and Insert check what may be
		/// added; the copy constructor fills the list without that check.
		/// </summary>
		protected ArrayList               m_arrItems = new ArrayList();
		/// <summary>
		/// axMapMapping entries. AddMapping(int, int, int) keeps ids unique;
		/// AddMapping(axMapMapping) and SetMappings do not.
		/// </summary>
		private ArrayList                 m_arrMappings = new ArrayList();
		/// <summary>
		/// axExtFunction entries, copied and saved after the children.
		/// </summary>
		private ArrayList                 m_arrExtFunctions = new ArrayList();
        protected axTextSearchable m_txtSearch = null;


		/// <summary>
		/// Takes a fresh id; the item type keeps its default value, Message (0).
		/// </summary>
		public axMapObject()
		{
			m_nId = GetNextId();
			m_strName = "Unnamed item";
		}

		public axMapObject( string strName)
		{
			m_nId = GetNextId();
			m_strName = strName;
		}

        /// <summary>
        /// With bKeepId the copy carries right's id, otherwise it takes a fresh one. The flag is
        /// passed to every child copy, so the whole subtree follows the same rule.
        /// </summary>
        public axMapObject(axMap map, axMapObject right, bool bKeepId)
        {
            if (bKeepId)
                m_nId = right.m_nId;
            else
                m_nId = GetNextId();

            map.DeepCopyMappingsFrom(right, this);

            m_strName = right.Name;
            m_enItemType = right.ItemType;
            m_strFormat = right.m_strFormat;
            m_strSequence = right.m_strSequence;
            m_bRepeatPrevIfNull = right.m_bRepeatPrevIfNull;
            m_enDataType = right.m_enDataType;
            m_enSpecialFunction = right.m_enSpecialFunction;
            m_enSpecialInstruction = right.m_enSpecialInstruction;
            m_enConditionType = right.m_enConditionType;
            m_strCondition = right.m_strCondition;
            m_bDefault = right.m_bDefault;
            m_bMandatory = right.m_bMandatory;
            m_strExternalParam = right.m_strExternalParam;


            m_strValidation = right.m_strValidation;
            m_enValidationType = right.m_enValidationType;
            m_enValidationRes = right.m_enValidationRes;
            m_strPluginName = right.m_strPluginName;
            m_strScriptName = right.m_strScriptName;

            // Each mapping is rebuilt through the axMapMapping copy constructor, so this list
            // holds new entry objects rather than right's instances.
            m_arrMappings.Clear();
            for (int i = 0; i < right.m_arrMappings.Count; i++)
            {
                axMapMapping mapping = (axMapMapping)right.m_arrMappings[i];
                m_arrMappings.Add(new axMapMapping(mapping));
            }


            // Children are copied according to their runtime type, and a child that is not an
            // element, segment, field or SQL query is left out. The copies are appended directly,
            // without ValidateEntry.
            m_arrItems.Clear();
            for (int i = 0; i < right.m_arrItems.Count; i++)
            {
                axMapObject rightItem = (axMapObject)right.m_arrItems[i];
                if (rightItem is axMapElement)
                    m_arrItems.Add(new axMapElement(map, (axMapElement)rightItem, bKeepId));
                else if (rightItem is axMapSegment)
                    m_arrItems.Add(new axMapSegment( map, (axMapSegment)rightItem, bKeepId));
                else if (rightItem is axMapField)
                    m_arrItems.Add(new axMapField(map, (axMapField)rightItem, bKeepId));
                else if (rightItem is axMapSQLQuery)
                    m_arrItems.Add(new axMapSQLQuery(map, (axMapSQLQuery)rightItem, bKeepId));
            }

            m_arrExtFunctions.Clear();
            for (int i = 0; i < right.m_arrExtFunctions.Count; i++)
            {
                
                axExtFunction func = (axExtFunction)right.m_arrExtFunctions[i];
                m_arrExtFunctions.Add(new axExtFunction(func));
            }          
        }

		/// <summary>
		/// Reads the fields in exactly the order GetObjectData writes them. IncObjCount runs first,
		/// so every key of this object gets the same counter value it was saved with; each child
		/// then advances the counter for itself.
		/// </summary>
		protected axMapObject( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
            axMapFile.IncObjCount();
            m_nId = info.GetInt32("m_nId" + axMapFile.GetObjCount());
            // Moves the shared id counter past the loaded id. Example: loading id 57 while
            // m_nNextId is 10 sets it to 58, and loading id 3 leaves it at 10.
            if (m_nNextId <= m_nId)
                m_nNextId = m_nId + 1;

            m_strName = info.GetString("m_strName" + axMapFile.GetObjCount());
            m_enItemType = (axItemType)info.GetInt32("m_enItemType" + axMapFile.GetObjCount());
            m_strFormat = info.GetString("m_strFormat" + axMapFile.GetObjCount());

            // For file versions below 104, a non-empty format that does not start with '=' is
            // wrapped. Example: "0.00" becomes "=Form(0.00)", while "=X" and an empty or null
            // format stay as they are.
            if (axMapFile.FileVersionInt < 104 && m_strFormat != null && m_strFormat.Length > 0 && m_strFormat[0] != '=')
                m_strFormat = "=Form(" + m_strFormat + ")";

            m_strSequence = info.GetString("m_strSequence" + axMapFile.GetObjCount());
            m_bRepeatPrevIfNull = info.GetBoolean("m_bRepeatPrevIfNull" + axMapFile.GetObjCount());
            m_enDataType = (axDataType)info.GetInt32("m_enDataType" + axMapFile.GetObjCount());
            m_enSpecialFunction = (axSpecialFunction)info.GetInt32("m_enSpecialFunction" + axMapFile.GetObjCount());
            m_enSpecialInstruction = (axSpecialInstruction)info.GetInt32("m_enSpecialInstruction" + axMapFile.GetObjCount());
            m_enConditionType = (axConditionType)info.GetInt32("m_enConditionType" + axMapFile.GetObjCount());
            m_strCondition = info.GetString("m_strCondition" + axMapFile.GetObjCount());
            m_bDefault = info.GetBoolean("m_bDefault" + axMapFile.GetObjCount());
            m_bMandatory = info.GetBoolean("m_bMandatory" + axMapFile.GetObjCount());
            m_strExternalParam = info.GetString("m_strExternalParam" + axMapFile.GetObjCount());
            m_strValidation = info.GetString("m_strValidation" + axMapFile.GetObjCount());
            m_enValidationType = (axValidationType)info.GetInt32("m_enValidationType" + axMapFile.GetObjCount());
            m_enValidationRes = (axValidationResult)info.GetInt32("m_enValidationResult" + axMapFile.GetObjCount());
            m_strPluginName = info.GetString("m_strPluginName" + axMapFile.GetObjCount());

            // Read only for version 114 and later, so older files leave the script name null,
            // although GetObjectData always writes it.
            if (axMapFile.FileVersionInt >= 114)
                m_strScriptName = info.GetString("m_strScriptName" + axMapFile.GetObjCount());

            // Mappings go through AddMapping, so an id repeated in the file is kept once, with the
            // first entry's parts. Versions up to 100 have no part keys, and both parts load as 0.
            int nMappingCount = info.GetInt32("m_arrMappingsCount" + axMapFile.GetObjCount());
            for (int i = 0; i < nMappingCount; i++)
            {
                int mappedId = info.GetInt32("m_nMappedId" + axMapFile.GetObjCount() + "_" + i.ToString());
               
                int nPartFrom = 0;
                int nPartTo = 0;
                if (axMapFile.FileVersionInt > 100)
                {
                    nPartFrom = info.GetInt32("m_nPartFrom" + axMapFile.GetObjCount() + "_" + i.ToString());
                    nPartTo = info.GetInt32("m_nPartTo" + axMapFile.GetObjCount() + "_" + i.ToString());

                }
                AddMapping(mappedId,nPartFrom,nPartTo);// to protect from duplicate mappings
            }
            int nItemCount = info.GetInt32("m_arrItemsCount" + axMapFile.GetObjCount());
            for (int i = 0; i < nItemCount; i++)
            {
                // The child's type number is stored under the parent's counter. The chosen
                // subclass constructor then reads the child's own keys under a new counter value.
                axMapObject.axItemType enItemType = (axItemType)info.GetInt32("m_arrItemType" + axMapFile.GetObjCount() + "_" + i.ToString());

                switch (enItemType)
                {
                    case axItemType.Element:
                        // Add runs ValidateEntry, so a file whose nesting breaks those rules
                        // throws axMapException during loading.
                        Add(new axMapElement(info,context));
                        break;
                    case axItemType.Segment:
                        Add(new axMapSegment(info,context));
                        break;
                    // Table shares the value 4, so a saved Table also loads as axMapSQLQuery.
                    case axItemType.SQLQuery:
                        Add(new axMapSQLQuery(info,context));
                        break;
                    case axItemType.Field:
                        Add(new axMapField(info,context));
                        break;
                }
            }

            //ExtFunction
            int nExtFuncCount = info.GetInt32("m_arrExtFunctionsCount" + axMapFile.GetObjCount());
            // The count key above is built after all children are read, so it uses the counter
            // value left by the last descendant. It lines up only because GetObjectData builds its
            // key at the same point.
            for (int i = 0; i < nExtFuncCount; i++)
            {
                m_arrExtFunctions.Add(new axExtFunction(info, context));
            }
		}

        /// <summary>
        /// Same reading sequence as the SerializationInfo constructor, over axSerializationInfo.
        /// When bKeepId is false, the stored id is read and then replaced by a fresh one, and the
        /// flag reaches every child.
        /// </summary>
        protected axMapObject( axSerializationInfo info, bool bKeepId)
		{
            axMapFile.IncObjCount();
            m_nId = info.GetInt32("m_nId" + axMapFile.GetObjCount());
            if ( bKeepId != true)
                m_nId = GetNextId();

            // A fresh id from GetNextId is already below m_nNextId, so this check only changes the
            // counter when the stored id is kept.
            if (m_nNextId <= m_nId)
                m_nNextId = m_nId + 1;

            m_strName = info.GetString("m_strName" + axMapFile.GetObjCount());
            m_enItemType = (axItemType)info.GetInt32("m_enItemType" + axMapFile.GetObjCount());
            m_strFormat = info.GetString("m_strFormat" + axMapFile.GetObjCount());
            
            if (axMapFile.FileVersionInt < 104 && m_strFormat != null && m_strFormat.Length > 0 && m_strFormat[0] != '=')
                m_strFormat = "=Form(" + m_strFormat + ")";

            m_strSequence = info.GetString("m_strSequence" + axMapFile.GetObjCount());
            m_bRepeatPrevIfNull = info.GetBoolean("m_bRepeatPrevIfNull" + axMapFile.GetObjCount());
            m_enDataType = (axDataType)info.GetInt32("m_enDataType" + axMapFile.GetObjCount());
            m_enSpecialFunction = (axSpecialFunction)info.GetInt32("m_enSpecialFunction" + axMapFile.GetObjCount());
            m_enSpecialInstruction = (axSpecialInstruction)info.GetInt32("m_enSpecialInstruction" + axMapFile.GetObjCount());
            m_enConditionType = (axConditionType)info.GetInt32("m_enConditionType" + axMapFile.GetObjCount());
            m_strCondition = info.GetString("m_strCondition" + axMapFile.GetObjCount());
            m_bDefault = info.GetBoolean("m_bDefault" + axMapFile.GetObjCount());
            m_bMandatory = info.GetBoolean("m_bMandatory" + axMapFile.GetObjCount());
            m_strExternalParam = info.GetString("m_strExternalParam" + axMapFile.GetObjCount());
            m_strValidation = info.GetString("m_strValidation" + axMapFile.GetObjCount());
            m_enValidationType = (axValidationType)info.GetInt32("m_enValidationType" + axMapFile.GetObjCount());
            m_enValidationRes = (axValidationResult)info.GetInt32("m_enValidationResult" + axMapFile.GetObjCount());
            m_strPluginName = info.GetString("m_strPluginName" + axMapFile.GetObjCount());

            if (axMapFile.FileVersionInt >= 114)
                m_strScriptName = info.GetString("m_strScriptName" + axMapFile.GetObjCount());

            int nMappingCount = info.GetInt32("m_arrMappingsCount" + axMapFile.GetObjCount());
            for (int i = 0; i < nMappingCount; i++)
            {
                int mappedId = info.GetInt32("m_nMappedId" + axMapFile.GetObjCount() + "_" + i.ToString());
               
                int nPartFrom = 0;
                int nPartTo = 0;
                if (axMapFile.FileVersionInt > 100)
                {
                    nPartFrom = info.GetInt32("m_nPartFrom" + axMapFile.GetObjCount() + "_" + i.ToString());
                    nPartTo = info.GetInt32("m_nPartTo" + axMapFile.GetObjCount() + "_" + i.ToString());

                }
                AddMapping(mappedId,nPartFrom,nPartTo);// to protect from duplicate mappings
            }
            int nItemCount = info.GetInt32("m_arrItemsCount" + axMapFile.GetObjCount());
            for (int i = 0; i < nItemCount; i++)
            {
                axMapObject.axItemType enItemType = (axItemType)info.GetInt32("m_arrItemType" + axMapFile.GetObjCount() + "_" + i.ToString());

                switch (enItemType)
                {
                    case axItemType.Element:
                        Add(new axMapElement(info, bKeepId));
                        break;
                    case axItemType.Segment:
                        Add(new axMapSegment(info,bKeepId));
                        break;
                    case axItemType.SQLQuery:
                        Add(new axMapSQLQuery(info,bKeepId));
                        break;
                    case axItemType.Field:
                        Add(new axMapField(info,bKeepId));
                        break;
                }
            }

            //ExtFunction
            int nExtFuncCount = info.GetInt32("m_arrExtFunctionsCount" + axMapFile.GetObjCount());
            for (int i = 0; i < nExtFuncCount; i++)
            {
                m_arrExtFunctions.Add(new axExtFunction(info));
            }
		}

		/// <summary>
		/// Writes this object and then recurses into its children. Key names, write order and
		/// counter steps must stay in step with the loading constructor, or loading returns wrong
		/// values or fails on a missing key.
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
            axMapFile.IncObjCount();
            info.AddValue("m_nId" + axMapFile.GetObjCount(), m_nId);
            info.AddValue("m_strName" + axMapFile.GetObjCount(), m_strName);
            info.AddValue("m_enItemType" + axMapFile.GetObjCount(), (int)m_enItemType);
            info.AddValue("m_strFormat" + axMapFile.GetObjCount(), m_strFormat);
            info.AddValue("m_strSequence" + axMapFile.GetObjCount(), m_strSequence);
            info.AddValue("m_bRepeatPrevIfNull" + axMapFile.GetObjCount(), m_bRepeatPrevIfNull);
            info.AddValue("m_enDataType" + axMapFile.GetObjCount(), (int)m_enDataType);
            info.AddValue("m_enSpecialFunction" + axMapFile.GetObjCount(), (int)m_enSpecialFunction);
            info.AddValue("m_enSpecialInstruction" + axMapFile.GetObjCount(), (int)m_enSpecialInstruction);
            info.AddValue("m_enConditionType" + axMapFile.GetObjCount(), (int)m_enConditionType);
            info.AddValue("m_strCondition" + axMapFile.GetObjCount(), m_strCondition);
            info.AddValue("m_bDefault" + axMapFile.GetObjCount(), m_bDefault);
            info.AddValue("m_bMandatory" + axMapFile.GetObjCount(), m_bMandatory);
            info.AddValue("m_strExternalParam" + axMapFile.GetObjCount(), m_strExternalParam);
            info.AddValue("m_strValidation" + axMapFile.GetObjCount(), m_strValidation);
            info.AddValue("m_enValidationType" + axMapFile.GetObjCount(), (int)m_enValidationType);
            info.AddValue("m_enValidationResult" + axMapFile.GetObjCount(), (int)m_enValidationRes);
            info.AddValue("m_strPluginName" + axMapFile.GetObjCount(), m_strPluginName);

            // Written in every case; the loader reads it only for version 114 and later.
            info.AddValue("m_strScriptName" + axMapFile.GetObjCount(), m_strScriptName);

            info.AddValue("m_arrMappingsCount" + axMapFile.GetObjCount(), m_arrMappings.Count);
            for(int i = 0; i < m_arrMappings.Count; i++)
            {
                axMapMapping mapping = (axMapMapping)m_arrMappings[i];
                
                // Keys join the counter and the index. Example: object counter 3 and mapping 1
                // give "m_nMappedId3_1".
                info.AddValue("m_nMappedId" + axMapFile.GetObjCount() +"_"+ i.ToString(), mapping.Id);
                info.AddValue("m_nPartFrom" + axMapFile.GetObjCount() + "_" + i.ToString(), mapping.PartFrom);
                info.AddValue("m_nPartTo" + axMapFile.GetObjCount() + "_" + i.ToString(), mapping.PartTo);
            }

            info.AddValue("m_arrItemsCount" + axMapFile.GetObjCount(), m_arrItems.Count);
            for(int i = 0; i < m_arrItems.Count; i++)
            {
                axMapObject item = (axMapObject)m_arrItems[i];

                // The type is written before the child writes itself, so the loader can choose the
                // subclass before it reads the child's keys.
                info.AddValue("m_arrItemType" + axMapFile.GetObjCount() + "_" + i.ToString(), (int)item.m_enItemType);

                // The child calls IncObjCount itself, so its keys get the next counter value, and
                // a subclass override runs if one exists.
                item.GetObjectData(info, context);
            }

            //ExtFunction
            info.AddValue("m_arrExtFunctionsCount" + axMapFile.GetObjCount(), m_arrExtFunctions.Count);
            // The count key was built after every descendant was written, using the counter the
            // last one left; the loader reads it at the same point.
            for(int i = 0; i < m_arrExtFunctions.Count; i++)
            {
                axExtFunction extFunc = (axExtFunction)m_arrExtFunctions[i];
                extFunc.GetObjectData(info, context);
            }
		}


        /// <summary>
        /// Same layout as GetObjectData, for axSerializationInfo. The two must stay identical,
        /// since the axSerializationInfo constructor reads the same keys in the same order.
        /// </summary>
        public virtual void GetObject( axSerializationInfo info)
        {
            axMapFile.IncObjCount();
            info.AddValue("m_nId" + axMapFile.GetObjCount(),  m_nId);
            info.AddValue("m_strName" + axMapFile.GetObjCount(),  m_strName);
            info.AddValue("m_enItemType" + axMapFile.GetObjCount(),  (int)m_enItemType);
            info.AddValue("m_strFormat" + axMapFile.GetObjCount(),  m_strFormat);
            info.AddValue("m_strSequence" + axMapFile.GetObjCount(),  m_strSequence);
            info.AddValue("m_bRepeatPrevIfNull" + axMapFile.GetObjCount(),  m_bRepeatPrevIfNull);
            info.AddValue("m_enDataType" + axMapFile.GetObjCount(),  (int)m_enDataType);
            info.AddValue("m_enSpecialFunction" + axMapFile.GetObjCount(),  (int)m_enSpecialFunction);
            info.AddValue("m_enSpecialInstruction" + axMapFile.GetObjCount(),  (int)m_enSpecialInstruction);
            info.AddValue("m_enConditionType" + axMapFile.GetObjCount(),  (int)m_enConditionType);
            info.AddValue("m_strCondition" + axMapFile.GetObjCount(),  m_strCondition);
            info.AddValue("m_bDefault" + axMapFile.GetObjCount(),  m_bDefault);
            info.AddValue("m_bMandatory" + axMapFile.GetObjCount(),  m_bMandatory);
            info.AddValue("m_strExternalParam" + axMapFile.GetObjCount(),  m_strExternalParam);
            info.AddValue("m_strValidation" + axMapFile.GetObjCount(),  m_strValidation);
            info.AddValue("m_enValidationType" + axMapFile.GetObjCount(),  (int)m_enValidationType);
            info.AddValue("m_enValidationResult" + axMapFile.GetObjCount(),  (int)m_enValidationRes);
            info.AddValue("m_strPluginName" + axMapFile.GetObjCount(),  m_strPluginName);

            info.AddValue("m_strScriptName" + axMapFile.GetObjCount(), m_strScriptName);

            info.AddValue("m_arrMappingsCount" + axMapFile.GetObjCount(),  m_arrMappings.Count);
            for(int i = 0; i < m_arrMappings.Count; i++)
            {
                axMapMapping mapping = (axMapMapping)m_arrMappings[i];
                
                info.AddValue("m_nMappedId" + axMapFile.GetObjCount() +"_"+ i.ToString(),  mapping.Id);
                info.AddValue("m_nPartFrom" + axMapFile.GetObjCount() + "_" + i.ToString(), mapping.PartFrom);
                info.AddValue("m_nPartTo" + axMapFile.GetObjCount() + "_" + i.ToString(), mapping.PartTo);
            }

            info.AddValue("m_arrItemsCount" + axMapFile.GetObjCount(),  m_arrItems.Count);
            for(int i = 0; i < m_arrItems.Count; i++)
            {
                axMapObject item = (axMapObject)m_arrItems[i];

                info.AddValue("m_arrItemType" + axMapFile.GetObjCount() + "_" + i.ToString(),  (int)item.m_enItemType);

                item.GetObject(info);
            }

            //ExtFunction
            info.AddValue("m_arrExtFunctionsCount" + axMapFile.GetObjCount(),  m_arrExtFunctions.Count);
            for(int i = 0; i < m_arrExtFunctions.Count; i++)
            {
                axExtFunction extFunc = (axExtFunction)m_arrExtFunctions[i];
                extFunc.GetObject(info);
            }
        }

        /// <summary>
        /// Throws axMapException when mapObj may not become a child here. A root is never accepted;
        /// messages take only segments; segments take segments and elements; databases take only
        /// SQL queries; queries take only fields; elements and fields take nothing. Any other
        /// parent kind accepts every non-root child. The root check comes first, so a root always
        /// gets that message.
        /// </summary>
        protected void ValidateEntry( axMapObject mapObj)
        {
            if (mapObj is axMapRoot)
            {
                throw new axMapException("Can not add root item as subitem");
            }

			if( (this is axMapFileMsg) && !(mapObj is axMapSegment))
				throw new axMapException("Only segments can be added to messages");

			if( (this is axMapSegment) && !(mapObj is axMapSegment) && !(mapObj is axMapElement))
				throw new axMapException("Only segments and elements can be added to segment");

			if( this is axMapElement)
				throw new axMapException("Elements can not have subitems");

			if( (this is axMapDatabase) && !(mapObj is axMapSQLQuery))
				throw new axMapException("Only queries can be added to database");

			if( (this is axMapSQLQuery) && !(mapObj is axMapField))
				throw new axMapException("Only fields can be added to queries");

			if( this is axMapField)
				throw new axMapException("Fields can not have subitems");
		}

		/// <summary>
		/// Stores the reference itself, so adding the same instance twice lists it twice.
		/// </summary>
		public void Add( axMapObject mapObj)
		{
			ValidateEntry( mapObj);
			m_arrItems.Add( mapObj);
		}

		/// <summary>
		/// nOffset may range from 0 to ItemsCount; outside that range, ArrayList.Insert throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void Insert( axMapObject mapObj, int nOffset)
		{
			ValidateEntry( mapObj);
			m_arrItems.Insert( nOffset, mapObj);			
		}

		/// <summary>
		/// Returns direct children only; an index outside 0 to ItemsCount-1 throws from ArrayList.
		/// </summary>
		public axMapObject this[int nindex]
		{
			get
			{
				return( (axMapObject)m_arrItems[nindex]);
			}
		}
        [Browsable(false)]
		public int ItemsCount
		{
			get
			{
                return m_arrItems.Count;
			}
		}
		[
		Description("Map object name"),
		ReadOnly(false),
		Category("(Common)")
		]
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

		[
		ReadOnly(true),
		Category("(Common)"),
		Description("Map object type")
        ]
        public axItemType ItemType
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
		[
		Description("Map object ID used internally by mapper"),
		ReadOnly(true),
		Category("(Common)")
        ]
        public int Id
		{
			get{ return m_nId;}
			set{ m_nId = value;}
		}

		[
		Description("Special processing instruction for the translator"),
		Category("Processing"),
		ReadOnly(false)
		]
		public axSpecialInstruction SpecialInstruction
		{
			get
			{
				return m_enSpecialInstruction;
			}
			set
			{
				m_enSpecialInstruction = value;
			}
		}

		[
		Browsable(false)
		]
        public axTextSearchable TextSearchable
        {
            get { return m_txtSearch; }
            set { m_txtSearch = value; }
        }
		[
		Category("Validation"),
		ReadOnly(false),
		Description("Validation type")
		]
		public axValidationType ValidationType
		{
			get
			{
				return m_enValidationType;
			}
			set
			{
				m_enValidationType = value;
			}
		}

		[
		ReadOnly(false),
		Description("Validation may be actual value expected in the item or XML Schema file path"),
		Category("Validation")
		]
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
		public axDataType GetDataType()
		{
			return m_enDataType;
		}

		public axSpecialFunction GetSpecialFunction()
		{
			return m_enSpecialFunction;
		}

		public string GetFormat()
		{
			return m_strFormat;
		}
		
		public string GetSequence()
		{
			return m_strSequence;
		}
		
		public string GetExternalFunction()
		{
			return m_strPluginName;
		}

        public string GetScriptName()
        {
            return m_strScriptName;
        }
		
		public string GetParameters()
		{
			return m_strExternalParam;
		}

		public axConditionType GetConditionType()
		{
			return m_enConditionType;
		}

		public string GetCondition()
		{
			return m_strCondition;
		}

		public bool GetMandatory()
		{
			return m_bMandatory;
		}
		
        /// <summary>
        /// Returns the current value and then increments it: with the counter at 5 it returns 5 and
        /// leaves 6.
        /// </summary>
        public static int GetNextId()
		{
			return m_nNextId++;
		}

		/// <summary>
		/// Adds a mapping with both parts 0, unless nId is already mapped.
		/// </summary>
		public void AddMapping(int nId)
		{
			AddMapping(nId,0,0);
		}

		/// <summary>
		/// Appends the entry as given, with no check for an existing id.
		/// </summary>
		public void AddMapping( axMapMapping mapMapping)
		{
			m_arrMappings.Add( mapMapping);
		}

		/// <summary>
		/// If nId is already present, the call does nothing and the earlier part values stay.
		/// Example: AddMapping(7,1,2) followed by AddMapping(7,3,4) leaves one mapping, with parts
		/// 1 and 2.
		/// </summary>
		public void AddMapping(int nId,int nPartFrom,int nPartTo)
		{          
            //check if there is  mapping with id == nId
            axMapMapping mapMapping;
            for (int i = 0; i < m_arrMappings.Count; ++i)
            {
                mapMapping = (axMapMapping)m_arrMappings[i];
                if (mapMapping.Id == nId)                
                    return;                
            }
			m_arrMappings.Add(new axMapMapping(nId,nPartFrom,nPartTo));
		}

		/// <summary>
		/// Keeps the caller's list itself, so later changes through either reference show in both.
		/// Every entry must be an axMapMapping, or later casts throw InvalidCastException.
		/// </summary>
		public void SetMappings( ArrayList arrMappings)
		{
			m_arrMappings = arrMappings;
		}
		
		public void RemoveItem( int nIndex)
		{
            m_arrItems.RemoveAt(nIndex);
		}

        /// <summary>
        /// Compares exact runtime types, so it is true only when a direct child has the very same
        /// class, such as a segment under a segment. Grandchildren are not checked.
        /// </summary>
        public bool HasNested()
        {
            for (int i = 0; i < m_arrItems.Count; i++)
            {
                if (this.GetType() == ((axMapObject)m_arrItems[i]).GetType())
                    return true;
            }

            return false;
        }

		public bool IsMapped()
		{
			return( m_arrMappings.Count > 0);
		}
		
		/// <summary>
		/// Returns the first mapping with that id, or null if there is none.
		/// </summary>
		public axMapMapping IsMappedToGetMapping( int nId)
		{
			axMapMapping mapMapping;
			for( int i = 0; i < m_arrMappings.Count; ++i)
			{
				mapMapping = (axMapMapping)m_arrMappings[i];
				if( mapMapping.Id == nId)
					return mapMapping;
			}

			return null;
		}

		public bool IsMappedTo( int nId)
		{
			axMapMapping mapMapping;
			for( int i = 0; i < m_arrMappings.Count; ++i)
			{
                mapMapping = (axMapMapping)m_arrMappings[i];
                if (mapMapping.Id == nId) 
					return true;
			}

			return false;
		}

		public void RemoveMapping(int nId)
		{
            for (int i = 0; i < m_arrMappings.Count; i++)
            {
                axMapMapping mapping = (axMapMapping)m_arrMappings[i];
                if (mapping.Id == nId)
                    m_arrMappings.RemoveAt(i);
            }
		}

        /// <summary>
        /// Keeps only the mappings whose id is a key of mapTable. The walk runs from the end, so a
        /// removal does not shift entries that have not been visited yet.
        /// </summary>
        public void RemoveMappings(Hashtable mapTable)
        {
            for (int i = m_arrMappings.Count - 1; i > -1; i--)
            {
                axMapMapping mapping = (axMapMapping)m_arrMappings[i];
                if (!mapTable.ContainsKey(mapping.Id))
                {
                    RemoveMapping(mapping.Id);
                }
            }
        }

        public void RemoveAllMappings()
        {
            RemoveAllMappingsInLoop(this);
        }

        /// <summary>
        /// Clears the mappings of mapObj and then of each descendant, depth-first. Children and
        /// external functions remain.
        /// </summary>
        protected void RemoveAllMappingsInLoop(axMapObject mapObj)
        {
            mapObj.m_arrMappings.Clear();

            for (int i = 0; i < mapObj.ItemsCount; i++)
            {
                RemoveAllMappingsInLoop(mapObj[i]);
            }

        }

		/// <summary>
		/// Enumerates the live list; ArrayList's enumerator throws InvalidOperationException if the
		/// mappings change during enumeration.
		/// </summary>
		public IEnumerator GetMappedEnumerator()
		{
			return m_arrMappings.GetEnumerator();
		}

		/// <summary>
		/// Turns control characters into '#' plus their decimal code and leaves other characters
		/// unchanged; a literal '#' is not escaped. Each run of control characters becomes '#'-code
		/// pairs, with one more '#' when a normal character follows. Example: "A\tB" gives "A#9#B",
		/// "\r\n" gives "#13#10", and null gives null.
		/// </summary>
		protected string ToChar( string strInput)
		{
			if( strInput == null)
				return null;

			string strSequence = "";
			char   c;

			for( int i = 0; i < strInput.Length; ++i)
			{
				c = strInput[i];
				if( !char.IsControl( c))
					strSequence += c;
				else
				{
					for( ; i < strInput.Length; ++i)
					{
						strSequence += "#";
                        c = strInput[i];
						if( !char.IsControl( c))
						{
							// Steps back so the outer loop copies this character too.
							--i;
							break;
						}
						int val = c;
						strSequence += val.ToString();
					}
				}
			}

			return( strSequence);
		}
		
		/// <summary>
		/// Reverses ToChar: '#' followed by digits becomes the character with that code, "##"
		/// becomes one '#', and a '#' followed by anything else is dropped. Example: "A#9#B" gives
		/// "A\tB", because the second '#' only ends the number 9 and is then dropped before 'B'.
		/// </summary>
		protected string ToCodes( string strInput)
		{
			
			if( strInput == null)
				return null;

			string strSequence = "";
			char   c;

			for( int i = 0; i < strInput.Length; ++i)
			{
				c = strInput[i];
				// A '#' that ends the text is kept as it is.
				if( c == '#' && i + 1 < strInput.Length)
				{
					++i;
                    c = strInput[i];
					if( c == '#')
					{
						strSequence += "#";
						continue;
					}
					String strDecimCode = "";
					for( ; i < strInput.Length; ++i)
					{
                        c = strInput[i];
						if( char.IsNumber(c))
							strDecimCode += c;
						else
						{
							// Steps back so the outer loop handles the first non-digit itself.
							--i;
							break;
						}
					}

					// An empty digit run adds nothing. "#65" gives 'A', and "#300" throws
					// axMapException.
					if( strDecimCode.Length != 0)
					{
						int nCode = int.Parse( strDecimCode);
						if( nCode > 255)
							throw new axMapException("Code can not be greater than 255");
						c = (char)nCode;
						strSequence += c;
					}
				}
				else
					strSequence += c;
			}

			return( strSequence);
		}
		
		public override string ToString()
		{
			return( m_strName);
		}	
    }
}
