/*
 * Gives map objects a deep copy: the axMapObject constructor copies right's scalar settings, then
 * rebuilds its mappings, child items and external functions with their own copy constructors, so
 * the new tree holds new objects. axMapElement chains to that constructor, copies its text-search
 * settings as well, and exposes the two end tags as strings converted to and from stored codes.
 * bKeepId is passed down the whole tree, so either every copied node keeps right's id or each
 * takes one from GetNextId.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using axTrans.Exceptions;

namespace axTrans.Map
{


	
	public partial class axMapObject
	{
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
				axMapMapping mapping = (axMapMapping)right.m_arrMappings[i];
				m_arrMappings.Add(new axMapMapping(mapping));
			}

			//copy items
			m_arrItems.Clear();
			for(int i=0; i<right.m_arrItems.Count; i++)
			{
				axMapObject obj = (axMapObject)right.m_arrItems[i];
				// Only elements and segments are copied, with elements tested first, and an item
				// of any other type is left out of the copy; each child gets the same bKeepId.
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
	}
	
	public partial class  axMapElement
	{
		public axMapElement(axMapElement right, bool bKeepId):base(right, bKeepId)
		{
			// A new axTextSearchable is built from right's, so setting EndTag1 or EndTag2 on the
			// copy changes the copy's instance, not right's.
			m_txtSearch = new axTextSearchable(right.m_txtSearch);
		}
		[DescriptionAttribute("Describes exact end of data, can be segment terminator or end tag text")]
		[CategoryAttribute("Processing")]
		public string EndTag1
		{
			get
			{
				// The stored codes are turned back into text by ToChar, and the setter stores
				// ToCodes of the given text.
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
	}
}
