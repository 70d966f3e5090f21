/*
 * Defines the nodes of a translation map tree and walks them. It covers copy constructors for
 * segments and stored procedures, an abstract root that holds the processing settings and picks
 * the translator and builders, a depth-tagged enumerator over the tree, and a message root that
 * adds separators and renders tags for each translation type. The enumerator flattens the tree
 * once into a list of entries with nesting depths. MoveCycle, StepIn, Loop and JumpOut then move a
 * cursor over that list, guided by whether the caller found data, to repeat a loop, descend into
 * it or leave it. Every serialization key is suffixed with the object counter kept by axMapFile,
 * so each reader must bump the counter and read its keys in the same order the writer used.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using axTrans.Plugin;
using axTrans.Core;
using axTrans.Exceptions;

namespace axTrans.Map
{
	/// <summary>
	/// Segment map type. 
	/// </summary>
	public partial class axMapSegment
	{
		#region Construction/Destruction

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="right">Input</param>
		/// <param name="bKeepId">True if mapping key should be kept</param>
		public axMapSegment(axMapSegment right, bool bKeepId):
			base(right, bKeepId)
		{
			// Builds a new axTextSearchable from the source's search object, so end-tag edits on
			// the copy go to its own search object.
			m_txtSearch = new axTextSearchable(right.m_txtSearch);
		}
		#endregion Construction/Destruction

		#region Properties
		/// <summary>
		/// The property shows and takes the tag as characters, while the search object keeps the
		/// form produced by ToCodes; the getter turns it back with ToChar.
		/// </summary>
		[Description("Describes exact end of data, can be segment terminator or end tag text"), Category("Processing")]
		public string EndTag1
		{
			get		{return ToChar(m_txtSearch.EndTag1);}
			set		{m_txtSearch.EndTag1 = ToCodes(value);}
		}
		
		[Description("Describes exact end of data if EndTag1 is not enough and data can end with any one of two tags"), Category("Processing")]
		public string EndTag2
		{
			get		{return ToChar(m_txtSearch.EndTag2);}
			set		{m_txtSearch.EndTag2 = ToCodes(value);}
		}
		#endregion Properties

	} //class axMapSegment : axMapLoop


	/// <summary>
	/// StoredProcedure map type. 
	/// </summary>
	public partial class axMapStorProc
	{
		#region Construction/Destruction

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="right">Input</param>
		/// <param name="bKeepId">True if mapping key should be kept</param>
		public axMapStorProc(axMapStorProc right, bool bKeepId):
			base(right, bKeepId)
		{
			// The base copy does the rest; after it, this sets the item type to StoredProcedure.
			m_enItemType = axItemType.StoredProcedure;
		}
		#endregion Construction/Destruction

	} //class axMapStorProc : axMapLoop


	/// <summary>
	/// Abstract top of a map tree. It holds the translation, source and root types, the paths and
	/// the value-cleaning options, and chooses the translator and builders from them. Its top-level
	/// items must be axMapLoop, because the enumerator casts each one.
	/// </summary>
	[Serializable]
	abstract public class axMapRoot : axMapObject, IEnumerable
	{
		#region Private members
		protected axRootType		m_enRootType = axRootType.Input;
		protected axSourceType		m_enSourceType = axSourceType.File;
		protected axTransType		m_enTransType = axTransType.Txt;

		protected string			m_strDataPath;
		protected string			m_strIniFile;
		protected axTrimSpaces		m_enTrimSpaces = axTrimSpaces.None;
		protected axChangeCase		m_enChangeCase = axChangeCase.None;
		protected axNullValues		m_enNullValues = axNullValues.Ignore;

		#endregion Private members

		#region Construction/Destruction

		/// <summary>
		/// Sets the two types that drive the factories; the root type stays Input and the other
		/// options keep their field defaults until they are set.
		/// </summary>
		public axMapRoot(axSourceType enSourceType, axTransType enTransType)
		{
			m_enTransType = enTransType;
			m_enSourceType = enSourceType;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="right">Input</param>
		/// <param name="bKeepId">True if mapping key should be kept</param>
		public axMapRoot(axMapRoot right, bool bKeepId)
			:base(right, bKeepId)
		{
			// Copies the type and path settings only; trim, case and null options keep their
			// defaults here, while the overload that takes a map copies them too.
			m_enRootType = right.m_enRootType;
			m_enSourceType = right.m_enSourceType;
			m_enTransType = right.m_enTransType;
			m_strDataPath = right.m_strDataPath;
			m_strIniFile = right.m_strIniFile;
		}

		/// <summary>
		/// Copy constructor used by axMap; the map collects the mappings of the copied objects.
		/// </summary>
		public axMapRoot(axMap map, axMapRoot right, bool bKeepId)
			:base(map, right, bKeepId)
		{
			m_enRootType = right.m_enRootType;
			m_enSourceType = right.m_enSourceType;
			m_enTransType = right.m_enTransType;
			m_strDataPath = right.m_strDataPath;
			m_strIniFile = right.m_strIniFile;
			m_enTrimSpaces = right.m_enTrimSpaces;
			m_enChangeCase = right.m_enChangeCase;
			m_enNullValues = right.m_enNullValues;
		}

		/// <summary>
		/// Reads this level's keys after the base has read its own. IncObjCount comes first so the
		/// suffix matches the one GetObjectData appended for this level.
		/// </summary>
		protected axMapRoot(SerializationInfo info, StreamingContext context):
			base(info, context)
		{
			axMapFile.IncObjCount();
			m_enTransType = (axTransType)info.GetInt32("m_nTransType" +	axMapFile.GetObjCount());
			m_enSourceType = (axSourceType)info.GetInt32("m_nSourceType" + axMapFile.GetObjCount());
			m_enRootType = (axRootType)info.GetInt32("m_nRootType" +axMapFile.GetObjCount());
			m_strDataPath = info.GetString("m_strDataPath" + axMapFile.GetObjCount());
			m_strIniFile = info.GetString("m_strIniFile" +axMapFile.GetObjCount());
			// Files below version 115 have no m_enNullValues entry, so NullValues keeps Ignore for
			// them; GetObjectData always writes the key.
			if (axMapFile.FileVersionInt >= 115)
				m_enNullValues = (axNullValues)info.GetInt32("m_enNullValues" + axMapFile.GetObjCount());
		}

		/// <summary>
		/// Reads the same keys, in the same order, as the SerializationInfo constructor.
		/// </summary>
		protected axMapRoot(axSerializationInfo info, bool bKeepId):
			base(info, bKeepId)
		{
			// Must stay in step with GetObject: same key names, same counter step and same version
			// gate.
			axMapFile.IncObjCount();
			m_enTransType = (axTransType)info.GetInt32("m_nTransType" +	axMapFile.GetObjCount());
			m_enSourceType = (axSourceType)info.GetInt32("m_nSourceType" + axMapFile.GetObjCount());
			m_enRootType = (axRootType)info.GetInt32("m_nRootType" +axMapFile.GetObjCount());
			m_strDataPath = info.GetString("m_strDataPath" + axMapFile.GetObjCount());
			m_strIniFile = info.GetString("m_strIniFile" +axMapFile.GetObjCount());
			if (axMapFile.FileVersionInt >= 115)
				m_enNullValues = (axNullValues)info.GetInt32("m_enNullValues" + axMapFile.GetObjCount());
		}



		#endregion Construction/Destruction

		#region Properties

		/// <summary>
		/// Read-only view of the same field that TranslationType edits, hidden from the property
		/// grid.
		/// </summary>
		[Browsable(false)]
		public axTransType TransType
		{
			get		{return m_enTransType;}
		}

		/// <summary>
		/// ReadOnly(true) only locks the value in the property grid; code can still set it.
		/// </summary>
		[Description("Map tree type"), Category("Processing"), ReadOnly(true)]
		public axRootType RootType
		{
			get		{return m_enRootType;}
			set		{m_enRootType = value;}
		}

		[Description("Type of translation to be performed on the message"), Category("Processing"), ReadOnly(false)]
		public axTransType TranslationType
		{
			get		{return m_enTransType;}
			set		{m_enTransType = value;}
		}

		[Description("Data source type"), Category("Processing"), ReadOnly(true)]
		public axSourceType SourceType
		{
			get		{return m_enSourceType;}
			set		{m_enSourceType = value;}
		}

		[Description("Data source or destination as file path, database connection, bradato."), Category("Processing")]
		public string DataPath
		{
			get		{return m_strDataPath;}
			set		{m_strDataPath = value;}
		}

		[Description("INI file, used to generate sequences, pass parameters, bradato."), Category("Processing")]
		public string IniFile
		{
			get		{return m_strIniFile;}
			set		{m_strIniFile = value;}
		}

		[Description("Spaces trimmed from values"), Category("Processing")]
		public axTrimSpaces TrimSpaces
		{
			get		{return m_enTrimSpaces;}
			set		{m_enTrimSpaces = value;}
		}

		[Description("Case change applied to values"), Category("Processing")]
		public axChangeCase ChangeCase
		{
			get		{return m_enChangeCase;}
			set		{m_enChangeCase = value;}
		}

		[Description("Treatment of null and blank values"), Category("Processing")]
		public axNullValues NullValues
		{
			get		{return m_enNullValues;}
			set		{m_enNullValues = value;}
		}

		/// <summary>
		/// Display name of a translation type.
		/// </summary>
		public static string ToString(axTransType enTransType)
		{
			// Three types get display spellings; every other value falls back to its enum name,
			// such as X12 or HL7.
			switch (enTransType)
			{
				case axTransType.Txt:
					return "Text";
				case axTransType.Xml:
					return "XML";
				case axTransType.Edifact:
					return "EDIFACT";
				default:
					return enTransType.ToString();
			}
		}

		#endregion Properties


		/// <summary>
		/// Writes the base's keys first, then bumps the shared counter and writes this level's. The
		/// constructors read in the same order, so a new key must be added here, in GetObject and
		/// in both reading constructors, with a version check on the reading side.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			axMapFile.IncObjCount();
			info.AddValue("m_nTransType" + axMapFile.GetObjCount(), (int)m_enTransType);
			info.AddValue("m_nSourceType" + axMapFile.GetObjCount(), (int)m_enSourceType);
			info.AddValue("m_nRootType" + axMapFile.GetObjCount(), (int)m_enRootType);
			info.AddValue("m_strDataPath" +axMapFile.GetObjCount(), m_strDataPath);
			info.AddValue("m_strIniFile" + axMapFile.GetObjCount(), m_strIniFile);
			info.AddValue("m_enNullValues" + axMapFile.GetObjCount(), (int)m_enNullValues);
		}

		/// <summary>
		/// Same keys and order as GetObjectData, for the axSerializationInfo path.
		/// </summary>
		public override void GetObject(axSerializationInfo info)
		{
			base.GetObject(info);
			axMapFile.IncObjCount();
			info.AddValue("m_nTransType" + axMapFile.GetObjCount(), (int)m_enTransType);
			info.AddValue("m_nSourceType" + axMapFile.GetObjCount(), (int)m_enSourceType);
			info.AddValue("m_nRootType" + axMapFile.GetObjCount(), (int)m_enRootType);
			info.AddValue("m_strDataPath" +axMapFile.GetObjCount(), m_strDataPath);
			info.AddValue("m_strIniFile" + axMapFile.GetObjCount(), m_strIniFile);
			info.AddValue("m_enNullValues" + axMapFile.GetObjCount(), (int)m_enNullValues);
		}


		#region IEnumerable interface implementation

		/// <summary>
		/// Each call builds a new enumerator, which flattens the tree as it stands at that moment;
		/// items added later are not in an enumerator that already exists.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new axMapEnumerator(this);
		}


		#endregion IEnumerable interface implementation

		#region Translator and builder factories

		/// <summary>
		/// X12, EDIFACT and HL7 share one translator. Any other value throws.
		/// </summary>
		internal axTranslator CreateTranslator(axInputParams prInput, axPluginEngine plEngine, viScriptEngine scEngine)
		{
			// The translator is handed this root, so it works from the settings of the root that
			// made it.
			switch (m_enTransType)
			{
				case axTransType.Txt:
					return new axTxtTranslator(prInput, this, plEngine, scEngine);
				case axTransType.X12:
				case axTransType.Edifact:
				case axTransType.HL7:
					return new axEDITranslator(prInput, this, plEngine, scEngine);
				case axTransType.Xml:
					return new axXMLTranslator(prInput, this, plEngine, scEngine);
				case axTransType.Database:
					return new axDBTranslator(prInput, this, plEngine, scEngine);
				default:
					throw new axException("Translator type not set");
			}
		}

		/// <summary>
		/// Only the source type picks the builder; Queue has no case of its own and takes the
		/// throwing branch along with any other value.
		/// </summary>
		internal axInputBuilder CreateInputBuilder(axInputParams prInput, axMap prMap)
		{
			switch (m_enSourceType)
			{
				case axSourceType.File:
					return new axFileInputBuilder(prInput, prMap);
				case axSourceType.Odbc:
					return new axOdbcInputBuilder(prInput, prMap);
				case axSourceType.Queue:
				default:
					throw new axException("Input type not set");
			}
		}

		/// <summary>
		/// Mirrors CreateInputBuilder for output, with the same source-type cases and the same
		/// throwing branch.
		/// </summary>
		internal axOutputBuilder CreateOutputBuilder(axInputParams prInput, axMap prMap)
		{
			switch (m_enSourceType)
			{
				case axSourceType.File:
					return new axFileOutputBuilder(prInput, prMap);
				case axSourceType.Odbc:
					return new axOdbcOutputBuilder(prInput, prMap);
				case axSourceType.Queue:
				default:
					throw new axException("Output type not set");
			}
		}

		#endregion Translator and builder factories

		#region Class axMapEnumerator

		/// <summary>
		/// Cursor over a flattened, depth-tagged copy of the tree. Besides the plain IEnumerator
		/// moves it offers MoveCycle, which uses whether data was found to descend into, repeat or
		/// leave a loop, plus bookmarks and a data location for each entry. Example: a root with
		/// loop A holding element x and loop B, where B holds element y, flattens to A(0), x(1),
		/// B(1), y(2), the number being the nesting depth.
		/// </summary>
		public class axMapEnumerator : IEnumerator
		{
			#region Private members
			private axMapRoot			m_mapRoot;
			private ArrayList			m_arrMapObjects = new ArrayList();
			/// <summary>
			/// Set when the cursor has moved back to an earlier entry; MoveCycle reads it once,
			/// together with m_bStepIn, and then clears both.
			/// </summary>
			private bool				m_bBacked = false;
			private bool				m_bStepIn = false;
			/// <summary>
			/// Index into m_arrMapObjects; -1 means before the first entry, which makes Current
			/// null and lets the first MoveCycle land on index 0.
			/// </summary>
			private int					m_nCurrId = -1;
			/// <summary>
			/// Entry where data was last found, or where the cursor last landed after stepping in
			/// or out; an empty read on this same entry ends the current pass.
			/// </summary>
			private int					m_nMarkedId = 0;
			/// <summary>
			/// Set only when JumpOut leaves depth 0; MoveCycle clears it on every call except the
			/// first call and calls on an empty list.
			/// </summary>
			private	bool				m_bComplete = false;
			private bool				m_bTagged = false;
			private	axLoopingStyle		m_enLoopingStyle = axLoopingStyle.enDataTerminated; //default
			/// <summary>
			/// -1 means no bookmark; the m_bBookmarked fields hold the state saved with it when
			/// SetBookmark is asked to cache.
			/// </summary>
			private int					m_nBookmarkId = -1;
			private bool				m_bBookmarkedBacked;
			private bool				m_bBookmarkedStepIn;
			private int					m_nBookmarkedMarkedId;
			private bool				m_bCachedBookmark;


			#region Class axMapEnumeratorObj

			/// <summary>
			/// One flattened entry: the map object, its nesting depth (0 for top-level items),
			/// whether it is a loop, and a data location the caller can store on it through
			/// DataLocation.
			/// </summary>
			private class axMapEnumeratorObj
			{
				public axMapObject		m_mapObj;
				public int				m_nLoopId;
				public bool				m_bLoop;
				public axDataLocation	m_datLocation;

				public axMapEnumeratorObj(axMapObject mapObj, int nLoopId, bool bLoop)
				{
					m_mapObj	= mapObj;
					m_nLoopId	= nLoopId;
					m_bLoop		= bLoop;
				}
			} //class axMapEnumeratorObj

			#endregion Class axMapEnumeratorObj

			#endregion Private members

			#region Construction/Destruction

			/// <summary>
			/// Top-level items get depth 0 and are always entered as loops; each is cast to
			/// axMapLoop, so a top-level item of any other type throws InvalidCastException.
			/// </summary>
			public axMapEnumerator(axMapRoot root)
			{
				m_mapRoot = root;
				int nLoopId = 0;

				for (int i = 0; i < m_mapRoot.ItemsCount; i++)
				{
					axMapLoop currLoop = (axMapLoop)m_mapRoot[i];
					m_arrMapObjects.Add(new axMapEnumeratorObj(currLoop, nLoopId, true));
					AddLoop(currLoop, nLoopId);
				}
			}

			/// <summary>
			/// Adds the children of currLoop in order and recurses into each child loop right after
			/// its own entry, so the list is a pre-order walk. nLoopId is a value parameter, so the
			/// increment gives every child the same depth, one below its parent, without changing
			/// the caller's copy.
			/// </summary>
			protected void AddLoop(axMapLoop currLoop, int nLoopId)
			{
				nLoopId++;
				
				foreach (axMapObject obj in currLoop)
					if (obj is axMapLoop)
					{
						m_arrMapObjects.Add(new axMapEnumeratorObj(obj, nLoopId, true));
						AddLoop((axMapLoop)obj, nLoopId);
					}
					else
						m_arrMapObjects.Add(new axMapEnumeratorObj(obj, nLoopId, false));
			}

			#endregion Construction/Destruction

			#region MoveNext,MovePrev,Reset

			/// <summary>
			/// Only moves the cursor back before the first entry; marks, flags and the bookmark
			/// keep their values.
			/// </summary>
			public void Reset()
			{
				m_nCurrId = -1;
			}

			/// <summary>
			/// Plain index step over the flattened list that ignores depth; it returns false once
			/// past the last entry and leaves the cursor there.
			/// </summary>
			public bool MoveNext()
			{
				m_nCurrId++;
				if (m_nCurrId < m_arrMapObjects.Count)
					return true;
				else
					return false;
			}

			/// <summary>
			/// Returns false at -1 or below, and repeated calls keep lowering the index.
			/// </summary>
			public bool MovePrev()
			{
				m_nCurrId--;
				if (m_nCurrId >= 0)
					return true;
				else
					return false;

			}


			#endregion MoveNext, MovePrev, Reset


			#region MoveCycle and associated functions

			/// <summary>
			/// Looks for input data for mapObj or any entry after it in the list, stopping at the
			/// first later entry whose depth is not deeper than the cursor's current entry. The
			/// bound comes from the current entry, not from mapObj. Unlike the frame overload, the
			/// entry that ends the search is still checked against the table before the break.
			/// </summary>
			public bool DeepSearch(axIDFTable idfTable, axMapObject mapObj)
			{
				int nMarkedLoopId = GetLoopId(m_nCurrId);
				bool bSearching = false;
				
				//the first loop in the first level of tree i.e. lowest one in input file struct.
				if (idfTable.FirstLoop == null && mapObj is axMapLoop)
					idfTable.FirstLoop = mapObj;

				foreach (axMapEnumeratorObj mapEnum in m_arrMapObjects)
				{
					// The start is found by Id, so the scan begins at the first entry carrying
					// mapObj's Id and skips the entries before it.
					if (mapEnum.m_mapObj.Id == mapObj.Id)
						bSearching = true;

					if (bSearching)
					{
						bool bLoop = mapEnum.m_mapObj is axMapLoop;
						if (idfTable.GetItem(mapEnum.m_mapObj, bLoop) != null)
							return true;
	
						// The start entry itself never ends the search, even when its depth is at
						// or above the bound.
						if (mapEnum.m_mapObj.Id != mapObj.Id)
						{
							if (mapEnum.m_nLoopId <= nMarkedLoopId)
								break;
						}
					}
				}
				// Also reached when no entry has mapObj's Id.
				return false;
			}

			/// <summary>
			/// DeepSearch on one frame: each loop passed becomes the frame's current loop before its
			/// item is taken, so the frame can tell which loop pass the data belongs to.
			/// </summary>
			public bool DeepSearch(axIDFFrame idfFrame, axMapObject mapObj)
			{
				// FirstLoop is set only once, by the first loop searched while it is still null.
				if (idfFrame.FirstLoop == null && mapObj is axMapLoop)
					idfFrame.FirstLoop = mapObj;
				return DeepSearch(idfFrame, mapObj, false);
			}

			/// <summary>
			/// Like DeepSearch, but only looks at the frame's current items, changing no frame state.
			/// </summary>
			public bool DeepSearchStateless(axIDFFrame idfFrame, axMapObject mapObj)
			{
				return DeepSearch(idfFrame, mapObj, true);
			}

			/// <summary>
			/// Shared body of both frame searches. Example with A(0), x(1), B(1), y(2): with the
			/// cursor on A, a search from x checks x, B and y; with the cursor on x, a search from
			/// x checks only x, because B is not deeper than x.
			/// </summary>
			private bool DeepSearch(axIDFFrame idfFrame, axMapObject mapObj, bool bStateless)
			{
				int nMarkedLoopId = GetLoopId(m_nCurrId);
				bool bSearching = false;

				foreach (axMapEnumeratorObj mapEnum in m_arrMapObjects)
				{
					if (mapEnum.m_mapObj.Id == mapObj.Id)
						bSearching = true;

					if (bSearching)
					{
						// The first entry outside mapObj's subtree ends the search unchecked.
						if (mapEnum.m_mapObj.Id != mapObj.Id && mapEnum.m_nLoopId <= nMarkedLoopId)
							break;

						if (bStateless)
						{
							if (idfFrame.LookAhead(mapEnum.m_mapObj.Id) != null)
								return true;
						}
						else
						{
							// Saved before GetItem, so a loop entry is recorded even when no item
							// is found for it and the search goes on past it.
							if (mapEnum.m_bLoop)
								idfFrame.SaveLoopIdPoint(mapEnum.m_mapObj.Id);
							if (idfFrame.GetItem(mapEnum.m_mapObj, mapEnum.m_bLoop) != null)
								return true;
						}
					}
				}
				return false;
			}


			/// <summary>
			/// Advances the cursor one step of the translation cycle; bHasData says whether data
			/// was found for the current entry, and bForcedOut leaves the current level. It returns
			/// false only for an empty list or for a forced exit from depth 0 in data-terminated
			/// style; otherwise it returns true, and Complete tells whether the top level was left.
			/// </summary>
			public bool MoveCycle(bool bHasData, bool bForcedOut)
			{
				const bool END = false;
				if (m_arrMapObjects.Count == 0)
					return END;
				else
				if (m_nCurrId == -1)
				{
					// The first call only places the cursor on the first entry and makes no data
					// decision.
					m_nCurrId = 0;
					return true;
				}

				m_bComplete = false;
				// Captured before both flags are cleared, so this cycle can tell a fresh arrival
				// on the marked entry from a repeat of it.
				bool bBackedStepIn = m_bBacked || m_bStepIn; //the same
				m_bBacked = false;
				m_bStepIn = false;
				int nCurrLoopId = GetLoopId(m_nCurrId);

				// Forced exit: at depth 0 in data-terminated style the cycle ends; otherwise the
				// cursor goes back to the enclosing loop entry, and from depth 0 in data-search
				// style that sets Complete.
				if (bForcedOut)
				{
					if (nCurrLoopId == 0 && m_enLoopingStyle == axLoopingStyle.enDataTerminated)
						return END;
					JumpOut(nCurrLoopId);
				}
				else
				if (bHasData && StepIn(nCurrLoopId))
					m_nMarkedId = m_nCurrId;
				else
				if (bHasData)
				{
					// Data was found on an entry with no child one level deeper, so it is marked
					// and Loop moves on to the next sibling, wraps or leaves.
					m_nMarkedId = m_nCurrId;
					Loop(nCurrLoopId);
				}
				else
				{
					// No data on the entry just marked, with no step in or back before it, means
					// the current pass found nothing. Data-terminated style flags a move back and
					// keeps looping; data-search style leaves the level at once.
					if (m_nCurrId == m_nMarkedId && !bBackedStepIn)
					{
						if (m_enLoopingStyle == axLoopingStyle.enDataTerminated)
							m_bBacked = true;
						else
						{
							JumpOut(nCurrLoopId);
							return true;
						}
					}
	
					// No data on any other entry just moves the cursor to the next sibling.
					Loop(nCurrLoopId);
				}
				return true;
			}


			/// <summary>
			/// Moves to the next entry at the same depth. When none is left, data-search style
			/// leaves the level, while data-terminated style walks back to the first entry of the
			/// current sibling run. Example with A(0), x(1), B(1), y(2) on B: no later depth-1
			/// entry exists, so the cursor walks back to x and stops there, because A before it is
			/// shallower.
			/// </summary>
			private void Loop(int nCurrLoopId)
			{
				if (!ForwardTrace(nCurrLoopId))
				{
					if (m_enLoopingStyle == axLoopingStyle.enDataSearch)
						JumpOut(nCurrLoopId);
					else
					{
						// Stops at index 0 at the latest, so at depth 0 the cursor returns to the
						// very first entry; this walk-back does not set m_bBacked.
						while (m_nCurrId > 0)
						{
							int nPrevId = m_nCurrId - 1;
							if (nCurrLoopId > GetLoopId(nPrevId))
								return;
							m_nCurrId--;
						}
					}
				}
			}

			/// <summary>
			/// Walks back to the nearest entry, starting with the current one, that is shallower
			/// than nCurrLoopId, which is the loop enclosing the current run, and marks it. Example
			/// on y(2) in A(0), x(1), B(1), y(2): y is not shallower, so the cursor moves to B,
			/// which is. From depth 0 nothing is shallower, so the cursor reaches index 0 and
			/// Complete is set.
			/// </summary>
			private void JumpOut(int nCurrLoopId)
			{
				if (nCurrLoopId == 0)
					m_bComplete = true;
				m_bBacked = true;
				while (m_nCurrId > 0)
				{
					if (nCurrLoopId > GetLoopId(m_nCurrId))
						break;
					m_nCurrId--;
				}
				m_nMarkedId = m_nCurrId;
			}

			/// <summary>
			/// Enters the first child when the next entry is exactly one level deeper. m_bStepIn is
			/// set before the check, so it stays true even when no child exists and the caller
			/// falls back to Loop.
			/// </summary>
			private bool StepIn(int nCurrLoopId)
			{
				m_bStepIn = true;
				const bool END = false;
				int nNextId = m_nCurrId + 1;
				if (nNextId < m_arrMapObjects.Count)
				{
					int nLoopId = GetLoopId(nNextId);
					if (nLoopId == nCurrLoopId + 1)
					{
						m_nCurrId = nNextId;
						m_nMarkedId = nNextId;
						return true;
					}
				}
				return END;
			}


			#endregion MoveCycle and associated functions

			#region Properties

			public bool Complete
			{
				get		{return m_bComplete;}
			}

			/// <summary>
			/// Callers may set or clear it; MoveCycle reads and clears it at its next call.
			/// </summary>
			public bool Backed
			{
				get		{return m_bBacked;}
				set		{m_bBacked = value;}
			}

			/// <summary>
			/// Only stored and returned here; it plays no part in the moves.
			/// </summary>
			public bool Tagged
			{
				get		{return m_bTagged;}
				set		{m_bTagged = value;}
			}

			#endregion Properties

			#region  ForwardTrace and BackTrace

			/// <summary>
			/// Searches forward for the next entry at depth nLoopId and skips deeper entries;
			/// reaching a shallower entry or the end of the list returns false and leaves the
			/// cursor where it was.
			/// </summary>
			private bool ForwardTrace(int nLoopId)
			{
				const bool END = false;
				for (int i = m_nCurrId + 1; i < m_arrMapObjects.Count; i++)
				{
					int currLoopId = GetLoopId(i);
					if (nLoopId == currLoopId)
					{
						m_nCurrId = i;
						return true;
					}
					else 
					if (nLoopId > currLoopId)
						return END;
				}
				return END;
			}

			/// <summary>
			/// Walks back from the current entry to the nearest entry shallower than nLoopId.
			/// Unlike JumpOut it can go down to -1, which always happens for nLoopId 0, and it
			/// neither marks the entry nor sets Complete.
			/// </summary>
			protected void BackTrace(int nLoopId)
			{
				m_bBacked = true;
				while (m_nCurrId > -1)
				{
					if (nLoopId > GetLoopId(m_nCurrId))
						return;
					m_nCurrId--;
				}
			}

			#endregion  ForwardTrace and BackTrace

			#region JumpOut,IsLoop,GetLoopId

			/// <summary>
			/// Set current position so that next move will step out of current nested levels
			/// </summary>
			public void JumpOut()
			{
				// Current is read once, before any BackTrace; each list entry whose Id matches it
				// triggers a BackTrace with that entry's depth.
				axMapObject currObj = (axMapObject)Current;
				if (currObj != null)
				{
					for (int nId = 0; nId < m_arrMapObjects.Count; nId++)
					{
						axMapEnumeratorObj currEnumObj = (axMapEnumeratorObj)m_arrMapObjects[nId];
						if (currEnumObj.m_mapObj.Id == currObj.Id)
							BackTrace(GetLoopId(nId));
					}
				}
			}

			/// <summary>
			/// Indexes outside the list count as not a loop.
			/// </summary>
			public bool IsLoop(int nId)
			{
				if (nId >= 0 && nId < m_arrMapObjects.Count)
				{
					axMapEnumeratorObj obj = (axMapEnumeratorObj)m_arrMapObjects[nId];
					return obj.m_bLoop;
				}
				else
					return false;
			}

			/// <summary>
			/// Indexes outside the list report depth 0, so checks at -1 or past the end behave like
			/// a top-level entry; LoopId reports -1 for an out-of-range cursor instead.
			/// </summary>
			protected int GetLoopId(int nId)
			{
				if (nId >= 0 && nId < m_arrMapObjects.Count)
				{
					axMapEnumeratorObj obj = (axMapEnumeratorObj)m_arrMapObjects[nId];
					return obj.m_nLoopId;
				}
				else
					return 0;
			}


			#endregion JumpOut,IsLoop,GetLoopId

			#region SetBookmark,IsBookmark,GotoBookmark

			/// <summary>
			/// Saves the cursor index; with bCachedBookmark the back, step-in and mark state is
			/// saved too, so GotoBookmark can restore the cycle exactly.
			/// </summary>
			public void SetBookmark(bool bCachedBookmark)
			{
				m_nBookmarkId = m_nCurrId;
				if (bCachedBookmark)
				{
					m_bBookmarkedBacked = m_bBacked;
					m_bBookmarkedStepIn = m_bStepIn;
					m_nBookmarkedMarkedId = m_nMarkedId;
				}
				m_bCachedBookmark = bCachedBookmark;
			}

			public bool IsBookmark
			{
				// Also true after Reset when no bookmark is set, since both values are then -1.
				get		{return m_nBookmarkId == m_nCurrId;}
			}

			/// <summary>
			/// A cached bookmark restores the saved state and is then cleared, so HasBookmark turns
			/// false; an uncached one only marks the restored entry and stays set for later
			/// returns. With no bookmark set, the cursor goes to -1.
			/// </summary>
			public void GotoBookmark()
			{
				m_nCurrId = m_nBookmarkId;

				if (m_bCachedBookmark)
				{
					m_nMarkedId = m_nBookmarkedMarkedId;
					m_bBacked = m_bBookmarkedBacked;
					m_bStepIn = m_bBookmarkedStepIn;
					m_nBookmarkId = -1;
				}
				else
					m_nMarkedId = m_nCurrId;
			}

			public bool HasBookmark
			{
				get		{return m_nBookmarkId > -1;}
			}


			#endregion SetBookmark,IsBookmark,GotoBookmark

			#region Properties

			/// <summary>
			/// Null whenever the cursor is before the first entry or past the last, for example
			/// after Reset or once MoveNext has returned false.
			/// </summary>
			public object Current
			{
				get
				{
					if (m_nCurrId >= 0 && m_nCurrId < m_arrMapObjects.Count)
					{
						axMapEnumeratorObj obj = (axMapEnumeratorObj)m_arrMapObjects[m_nCurrId];
						return obj.m_mapObj;
					}
					else
						return null;
				}
			}

			public axLoopingStyle LoopingStyle
			{
				get		{return m_enLoopingStyle;}
				set		{m_enLoopingStyle = value;}
			}

			/// <summary>
			/// Stored on the current entry, so each position in the flattened list keeps its own
			/// value; reads off the list give null and writes there do nothing.
			/// </summary>
			public axDataLocation DataLocation
			{
				get
				{
					if (m_nCurrId >= 0 && m_nCurrId < m_arrMapObjects.Count)
					{
						axMapEnumeratorObj obj = (axMapEnumeratorObj)m_arrMapObjects[m_nCurrId];
						return obj.m_datLocation;
					}
					else
						return null;
				}
				set
				{
					if (m_nCurrId >= 0 && m_nCurrId < m_arrMapObjects.Count)
					{
						axMapEnumeratorObj obj = (axMapEnumeratorObj)m_arrMapObjects[m_nCurrId];
						obj.m_datLocation = value;
					}
				}
			}

			public int LoopId
			{
				get
				{
					if (m_nCurrId >= 0 && m_nCurrId < m_arrMapObjects.Count)
					{
						axMapEnumeratorObj obj = (axMapEnumeratorObj)m_arrMapObjects[m_nCurrId];
						return obj.m_nLoopId;
					}
					else
						return -1;
				}
			}



			#endregion Properties

			#region ToString

			/// <summary>
			/// One line per flattened entry with its depth and name, in list order.
			/// </summary>
			public override string ToString()
			{
				string strRet = "";

				foreach (axMapEnumeratorObj mapEnum in m_arrMapObjects)
					strRet += "LoopId: " + mapEnum.m_nLoopId + " Name: " + mapEnum.m_mapObj.Name + "\r\n";
				
				return strRet;
			}

			#endregion ToString

		} //class axMapEnumerator
		#endregion Class axMapEumerator



	}//class axMapRoot


	/// <summary>
	/// Root for message data in text, EDI or XML form. It adds separators, filters, substitutions,
	/// encoding and looping type to the root settings, and renders segment tags and elements for
	/// the translation type. Separator-like strings are kept in the form ToCodes produces; the
	/// Intern properties expose that stored form, while the browsable ones convert it with ToChar
	/// and ToCodes.
	/// </summary>
	[Serializable]
	public class axMapFileMsg : axMapRoot
	{
		#region Private members

		private bool		m_bUseBuffer = true;
		private string		m_strSegmentSep;
		private string		m_strElementSep;
		private string		m_strSubElementSep;
		private string		m_strEscapeChar;
		private string		m_strFilter;
		private bool		m_bAutoDetect = true;
		private bool		m_bUseSep = false;
		private string		m_strSubElementSep2;
		private string		m_strRemove;
		private string		m_strSubstitute;
		private axEncoding	m_enEncoding = axEncoding.ASCII_7bit;
		private axLoopingType	m_enLooping = axLoopingType.BasedOnParentOnly;
		/// <summary>
		/// Left null by every constructor here, copy constructors included.
		/// </summary>
		private string		m_strDetectedSubElementSep;

		#endregion Private members

		#region Construction/Destruction

		/// <summary>
		/// Message roots carry the Message item type; the base sets the source and translation
		/// types.
		/// </summary>
		public axMapFileMsg(axSourceType enSourceType, axTransType enTransType):
			base(enSourceType, enTransType)
		{
			m_enItemType = axItemType.Message;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="right">Input</param>
		/// <param name="bKeepId">True if mapping key should be kept</param>
		public axMapFileMsg(axMapFileMsg right, bool bKeepId):
			base(right, bKeepId)
		{
			// Copies the separator settings only; the fields added for version 115 keep their
			// defaults here, while the overload that takes a map copies them as well.
			m_bUseBuffer = right.m_bUseBuffer;
			m_bAutoDetect = right.m_bAutoDetect;
			m_bUseSep = right.m_bUseSep;
			m_strSegmentSep = right.m_strSegmentSep;
			m_strElementSep = right.m_strElementSep;
			m_strSubElementSep = right.m_strSubElementSep;
			m_strEscapeChar = right.m_strEscapeChar;
			m_strFilter = right.m_strFilter;
		}

		/// <summary>
		/// Copy constructor used by axMap; the map collects the mappings of the copied objects.
		/// </summary>
		public axMapFileMsg(axMap map, axMapFileMsg right, bool bKeepId):
			base(map, right, bKeepId)
		{
			m_bUseBuffer = right.m_bUseBuffer;
			m_bAutoDetect = right.m_bAutoDetect;
			m_bUseSep = right.m_bUseSep;
			m_strSegmentSep = right.m_strSegmentSep;
			m_strElementSep = right.m_strElementSep;
			m_strSubElementSep = right.m_strSubElementSep;
			m_strEscapeChar = right.m_strEscapeChar;
			m_strFilter = right.m_strFilter;
			m_strSubElementSep2 = right.m_strSubElementSep2;
			m_strRemove = right.m_strRemove;
			m_strSubstitute = right.m_strSubstitute;
			m_enEncoding = right.m_enEncoding;
			m_enLooping = right.m_enLooping;
		}

		/// <summary>
		/// Reads this level after axMapRoot has read its keys and bumped the counter; the reads
		/// must follow the order of GetObjectData below.
		/// </summary>
		public axMapFileMsg(SerializationInfo info, StreamingContext context):
			base(info, context)
		{
			axMapFile.IncObjCount();
			m_bUseBuffer = info.GetBoolean("m_bUseBuffer" + axMapFile.GetObjCount());
			m_bAutoDetect = info.GetBoolean("m_bAutoDetect" + axMapFile.GetObjCount());
			m_strSegmentSep = info.GetString("m_strSegmentSep" + axMapFile.GetObjCount());
			m_strElementSep = info.GetString("m_strElementSep" + axMapFile.GetObjCount());
			m_strSubElementSep = info.GetString("m_strSubElementSep" + axMapFile.GetObjCount());
			m_strEscapeChar = info.GetString("m_strEscapeChar" + axMapFile.GetObjCount());
			m_strFilter = info.GetString("m_strFilter" + axMapFile.GetObjCount());

			// Map files before version 102 carry no "m_bUseSep" entry, so UseSep keeps its default
			// of false for them.
			if (axMapFile.FileVersionInt >= 102)
				m_bUseSep = info.GetBoolean("m_bUseSep" + axMapFile.GetObjCount());
			// Version 115 added the second subelement separator, the remove and substitute
			// patterns, encoding and looping; older files keep the field defaults, such as
			// ASCII_7bit encoding and BasedOnParentOnly looping.
			if (axMapFile.FileVersionInt >= 115)
			{
				m_strSubElementSep2 = info.GetString("m_strSubElementSep2" + axMapFile.GetObjCount());
				m_strRemove = info.GetString("m_strRemove" + axMapFile.GetObjCount());
				m_strSubstitute = info.GetString("m_strSubstitute" + axMapFile.GetObjCount());
				m_enEncoding = (axEncoding)info.GetInt32("m_enEncoding" + axMapFile.GetObjCount());
				m_enLooping = (axLoopingType)info.GetInt32("m_enLooping" + axMapFile.GetObjCount());
			}
			// Trim and case options are root fields but are stored under this level's counter
			// suffix, so only message roots save and load them.
			if (axMapFile.FileVersionInt >= 115)
			{
				m_enTrimSpaces = (axTrimSpaces)info.GetInt32("m_enTrimSpaces" + axMapFile.GetObjCount());
				m_enChangeCase = (axChangeCase)info.GetInt32("m_enChangeCase" + axMapFile.GetObjCount());
			}
		}

		/// <summary>
		/// Reads the same keys, in the same order, as the SerializationInfo constructor.
		/// </summary>
		public axMapFileMsg(axSerializationInfo info, bool bKeepId):
			base(info, bKeepId)
		{
			axMapFile.IncObjCount();
			m_bUseBuffer = info.GetBoolean("m_bUseBuffer" + axMapFile.GetObjCount());
			m_bAutoDetect = info.GetBoolean("m_bAutoDetect" + axMapFile.GetObjCount());
			m_strSegmentSep = info.GetString("m_strSegmentSep" + axMapFile.GetObjCount());
			m_strElementSep = info.GetString("m_strElementSep" + axMapFile.GetObjCount());
			m_strSubElementSep = info.GetString("m_strSubElementSep" + axMapFile.GetObjCount());
			m_strEscapeChar = info.GetString("m_strEscapeChar" + axMapFile.GetObjCount());
			m_strFilter = info.GetString("m_strFilter" + axMapFile.GetObjCount());
			if (axMapFile.FileVersionInt >= 102)
				m_bUseSep = info.GetBoolean("m_bUseSep" + axMapFile.GetObjCount());
			if (axMapFile.FileVersionInt >= 115)
			{
				m_strSubElementSep2 = info.GetString("m_strSubElementSep2" + axMapFile.GetObjCount());
				m_strRemove = info.GetString("m_strRemove" + axMapFile.GetObjCount());
				m_strSubstitute = info.GetString("m_strSubstitute" + axMapFile.GetObjCount());
				m_enEncoding = (axEncoding)info.GetInt32("m_enEncoding" + axMapFile.GetObjCount());
				m_enLooping = (axLoopingType)info.GetInt32("m_enLooping" + axMapFile.GetObjCount());
			}
			if (axMapFile.FileVersionInt >= 115)
			{
				m_enTrimSpaces = (axTrimSpaces)info.GetInt32("m_enTrimSpaces" + axMapFile.GetObjCount());
				m_enChangeCase = (axChangeCase)info.GetInt32("m_enChangeCase" + axMapFile.GetObjCount());
			}
		}

		#endregion Construction/Destruction

		#region Properties


		/// <summary>
		/// Stored form without the ToChar conversion, hidden from the property grid.
		/// </summary>
		[BrowsableAttribute(false)]
		public string InternEscapeCharacter
		{
			get		{return m_strEscapeChar;}
			set		{m_strEscapeChar = value;}
		}

		[Browsable(false)]
		public string InternSegmentSep
		{
			get		{return m_strSegmentSep;}
			set		{m_strSegmentSep = value;}
		}

		[Browsable(false)]
		public string InternElementSep
		{
			get		{return m_strElementSep;}
			set		{m_strElementSep = value;}
		}

		[Browsable(false)]
		public string InternSubElementSep
		{
			get		{return m_strSubElementSep;}
			set		{m_strSubElementSep = value;}
		}

		[Browsable(false)]
		public string InternSubElementSep2
		{
			get		{return m_strSubElementSep2;}
			set		{m_strSubElementSep2 = value;}
		}

		[Description("Second subelement separator"), Category("Separators")]
		public string SubElementSep2
		{
			get		{return ToChar(m_strSubElementSep2);}
			set		{m_strSubElementSep2 = ToCodes(value);}
		}

		/// <summary>
		/// Subelement separator in use by the last EDI read: the detected one, or the map's own
		/// SubElementSep until a read has set it. Not saved with the map.
		/// </summary>
		[Browsable(false)]
		public string DetectedSubElementSep
		{
			get		{return m_strDetectedSubElementSep != null ? m_strDetectedSubElementSep : m_strSubElementSep;}
			set		{m_strDetectedSubElementSep = value;}
		}

		/// <summary>
		/// Regular expression; its matches are removed from input data.
		/// </summary>
		[Browsable(false)]
		public string InternRemove
		{
			get		{return m_strRemove;}
			set		{m_strRemove = value;}
		}

		[Browsable(false)]
		public string InternSubstitute
		{
			get		{return m_strSubstitute;}
			set		{m_strSubstitute = value;}
		}

		[Description("Comma separated list of character=text substitutions made in input data, e.g. #31=:"), Category("Tools")]
		public string Substitute
		{
			get		{return ToChar(m_strSubstitute);}
			set		{m_strSubstitute = ToCodes(value);}
		}

		[Description("Character encoding of data"), Category("Processing")]
		public axEncoding Encoding
		{
			get		{return m_enEncoding;}
			set		{m_enEncoding = value;}
		}

		[Description("Nested loop data belongs to the current pass of the parent loop only or of all parent loops"), Category("Processing")]
		public axLoopingType Looping
		{
			get		{return m_enLooping;}
			set		{m_enLooping = value;}
		}

		public bool isXML()
		{
			return m_enTransType == axTransType.Xml;
		}

		/// <summary>
		/// True when an element of this message takes data out of loops (OutOfLoopData), so an
		/// element is written whenever data for it is there.
		/// </summary>
		public bool HasElementAlways()
		{
			// foreach here runs on axMapEnumerator, so elements at every nesting depth are
			// checked, not only direct children; the first match returns.
			foreach (axMapObject mapObj in this)
				if (mapObj is axMapElement && mapObj.SpecialInstruction == axSpecialInstruction.OutOfLoopData)
					return true;
			return false;
		}

		[Description("Read all data from data source and cache in memory"), Category("Processing"), ReadOnly(true)]
		public bool UseBuffer
		{
			get		{return m_bUseBuffer;}
			set		{m_bUseBuffer = value;}
		}

		[Description("Segment separator"), Category("Separators")]
		public string SegmentSep
		{
			get		{return ToChar(m_strSegmentSep);}
			set		{m_strSegmentSep = ToCodes(value);}
		}

		[Description("Use separators"), Category("Separators")]
		public bool UseSep
		{
			get		{return m_bUseSep;}
			set		{m_bUseSep = value;}
		}

		[Description("Element separator"), Category("Separators")]
		public string ElementSep
		{
			get		{return ToChar(m_strElementSep);}
			set		{m_strElementSep = ToCodes(value);}
		}

		[Description("Subelement separator"), Category("Separators")]
		public string SubElementSep
		{
			get		{return ToChar(m_strSubElementSep);}
			set		{m_strSubElementSep = ToCodes(value);}
		}

		[Description("Escape Character"), Category("Separators")]
		public string EscapeCharacter
		{
			get		{return ToChar(m_strEscapeChar);}
			set		{m_strEscapeChar = ToCodes(value);}
		}

		[Description("List of characters to be filtered from message. Use #13#10 for carriage return and line feed"), Category("Tools")]
		public string Filter
		{
			get		{return ToChar(m_strFilter);}
			set		{m_strFilter = ToCodes(value);}
		}

		[Browsable(false)]
		public string InternFilter
		{
			get		{return m_strFilter;}	
			set		{m_strFilter = value;}
		}
	
		[Description("Detect separators during processing"), Category("Tools")]
		public bool AutoDetect
		{
			get		{return m_bAutoDetect;}
			set		{m_bAutoDetect = value;}
		}

		#endregion Properties

		#region GetSegmStartTag, GetSegmEndTag

		/// <summary>
		/// XML start tags get a leading '&lt;' so the attributes from FormatElement can follow. The
		/// other listed types use the stored tag as it is, and types without a case, such as
		/// Database, get null.
		/// </summary>
		public string GetSegmStartTag(axMapSegment mapSegm)
		{
			switch (m_enTransType)
			{
				case axTransType.Txt:
				case axTransType.X12:
				case axTransType.Edifact:
				case axTransType.HL7:
				return mapSegm.InternStartTag;
				case axTransType.Xml:
					return "<" + mapSegm.InternStartTag;
			}
			return null;
		}

		/// <summary>
		/// The segment end comes from the segment for text and from the message's segment separator
		/// for EDI types; for XML it is '&gt;', which closes the opening tag after its attributes.
		/// Example for XML segment A with element B holding 1: GetSegmStartTag, FormatElement and
		/// GetSegmEndTag1 give &lt;A, B='1' and &gt;.
		/// </summary>
		public string GetSegmEndTag1(axMapSegment mapSegm)
		{
			switch (m_enTransType)
			{
				case axTransType.Txt:
					return mapSegm.InternEndTag1;
				case axTransType.X12:
				case axTransType.Edifact:
				case axTransType.HL7:
					return m_strSegmentSep;
				case axTransType.Xml:
					return ">";
			}
			return null;

		}

		/// <summary>
		/// EDI types have no second end and get an empty string; XML gets the closing tag plus CR
		/// LF, for example &lt;/A&gt; and a line break for segment A.
		/// </summary>
		public string GetSegmEndTag2(axMapSegment mapSegm)
		{
			switch (m_enTransType)
			{
				case axTransType.Txt:
					return mapSegm.InternEndTag2;
				case axTransType.X12:
				case axTransType.Edifact:
				case axTransType.HL7:
					return "";
				case axTransType.Xml:
					return "</" + mapSegm.InternStartTag + ">\r\n";
			}
			return null;
		}


		#endregion GetSegmStartTag, GetSegmEndTag

		#region FormatElement

		/// <summary>
		/// Text wraps the data in the element's own tags. EDI puts the element separator before the
		/// data, so with '+' as separator the data 123 becomes +123. XML renders a single-quoted
		/// attribute named by the element's start tag.
		/// </summary>
		public string FormatElement(axMapElement mapElem, string strData)
		{
			switch (m_enTransType)
			{
				case axTransType.Txt:
					return mapElem.InternStartTag + strData + mapElem.InternEndTag1 + mapElem.InternEndTag2;
				case axTransType.X12:
				case axTransType.Edifact:
				case axTransType.HL7:
					return m_strElementSep + strData;
				case axTransType.Xml:
					return " " + mapElem.InternStartTag + "='" + strData + "'";
			}
			return null;
		}

		#endregion FormatElement

		/// <summary>
		/// Writes every field unconditionally, including those the reading constructors only read
		/// from files of version 102 or 115 and later.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);
			axMapFile.IncObjCount();
			info.AddValue("m_bUseBuffer" + axMapFile.GetObjCount(), m_bUseBuffer);
			info.AddValue("m_bAutoDetect" + axMapFile.GetObjCount(), m_bAutoDetect);
			info.AddValue("m_strSegmentSep" + axMapFile.GetObjCount(), m_strSegmentSep);
			info.AddValue("m_strElementSep" + axMapFile.GetObjCount(), m_strElementSep);
			info.AddValue("m_strSubElementSep" + axMapFile.GetObjCount(), m_strSubElementSep);
			info.AddValue("m_strEscapeChar" + axMapFile.GetObjCount(), m_strEscapeChar);
			info.AddValue("m_strFilter" + axMapFile.GetObjCount(), m_strFilter);
			info.AddValue("m_bUseSep" + axMapFile.GetObjCount(), m_bUseSep);
			info.AddValue("m_strSubElementSep2" + axMapFile.GetObjCount(), m_strSubElementSep2);
			info.AddValue("m_strRemove" + axMapFile.GetObjCount(), m_strRemove);
			info.AddValue("m_strSubstitute" + axMapFile.GetObjCount(), m_strSubstitute);
			info.AddValue("m_enEncoding" + axMapFile.GetObjCount(), (int)m_enEncoding);
			info.AddValue("m_enLooping" + axMapFile.GetObjCount(), (int)m_enLooping);
			info.AddValue("m_enTrimSpaces" + axMapFile.GetObjCount(), (int)m_enTrimSpaces);
			info.AddValue("m_enChangeCase" + axMapFile.GetObjCount(), (int)m_enChangeCase);
		}

		/// <summary>
		/// Mirror of GetObjectData for axSerializationInfo; the two must change together.
		/// </summary>
		public override void GetObject(axSerializationInfo info)
		{
			base.GetObject(info);
			axMapFile.IncObjCount();
			info.AddValue("m_bUseBuffer" + axMapFile.GetObjCount(), m_bUseBuffer);
			info.AddValue("m_bAutoDetect" + axMapFile.GetObjCount(), m_bAutoDetect);
			info.AddValue("m_strSegmentSep" + axMapFile.GetObjCount(), m_strSegmentSep);
			info.AddValue("m_strElementSep" + axMapFile.GetObjCount(), m_strElementSep);
			info.AddValue("m_strSubElementSep" + axMapFile.GetObjCount(), m_strSubElementSep);
			info.AddValue("m_strEscapeChar" + axMapFile.GetObjCount(), m_strEscapeChar);
			info.AddValue("m_strFilter" + axMapFile.GetObjCount(), m_strFilter);
			info.AddValue("m_bUseSep" + axMapFile.GetObjCount(), m_bUseSep);
			info.AddValue("m_strSubElementSep2" + axMapFile.GetObjCount(), m_strSubElementSep2);
			info.AddValue("m_strRemove" + axMapFile.GetObjCount(), m_strRemove);
			info.AddValue("m_strSubstitute" + axMapFile.GetObjCount(), m_strSubstitute);
			info.AddValue("m_enEncoding" + axMapFile.GetObjCount(), (int)m_enEncoding);
			info.AddValue("m_enLooping" + axMapFile.GetObjCount(), (int)m_enLooping);
			info.AddValue("m_enTrimSpaces" + axMapFile.GetObjCount(), (int)m_enTrimSpaces);
			info.AddValue("m_enChangeCase" + axMapFile.GetObjCount(), (int)m_enChangeCase);
		}

		public override string ToString()
		{
			return base.ToString ();
		}

	} //class axMapFileMsg : axMapRoot
}
