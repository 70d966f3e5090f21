/*
 * Links a map object to an id and a partnership range from PartFrom to PartTo, each kept in an
 * unchecked field behind a plain property.
 */
using System;

namespace axTrans.Map
{
	/// <summary>
	/// Description of axMapMapping.
	/// </summary>
	public class axMapMapping
	{
		protected	axMapObject	m_mapObj;
		/// <summary>
		/// Id and both bounds default to zero, and nothing requires PartFrom to be at most PartTo.
		/// </summary>
		protected	int				m_nId = 0;
		protected	int				m_nPartFrom = 0;
		protected	int				m_nPartTo = 0;
		
		public axMapMapping()
		{
		}

		/// <summary>
		/// The map object stays null here until MapObject is set.
		/// </summary>
		public axMapMapping(int nId, int nPartFrom, int nPartTo)
		{
			m_nId = nId;
			m_nPartFrom = nPartFrom;
			m_nPartTo = nPartTo;
		}

		/// <summary>
		/// Copies the reference to the map object, so both mappings share one axMapObject.
		/// </summary>
		public axMapMapping(axMapMapping right)
		{
			m_nId = right.m_nId;
			m_nPartFrom = right.m_nPartFrom;
			m_nPartTo = right.m_nPartTo;
			m_mapObj = right.m_mapObj;
		}

		public axMapMapping(int nId, int nPartFrom, int nPartTo, axMapObject mapObj)
		{
			m_nId = nId;
			m_nPartFrom = nPartFrom;
			m_nPartTo = nPartTo;
			m_mapObj = mapObj;
		}

		/// <summary>
		/// Id
		/// </summary>
		public Int32 Id
		{
			get
			{
				return m_nId;
			}
			set
			{
				m_nId = value;
			}
		}

		/// <summary>
		/// Map object pointer
		/// </summary>
		public axMapObject MapObject
		{
			get
			{
				return m_mapObj;
			}
			set
			{
				m_mapObj = value;
			}
		}
		
		/// <summary>
		/// Partnership start
		/// </summary>
		public Int32 PartFrom
		{
			get
			{
				return m_nPartFrom;
			}
			set
			{
				m_nPartFrom = value;
			}
		}
		
		/// <summary>
		/// Partnership end
		/// </summary>
		public Int32 PartTo
		{
			get
			{
				return m_nPartTo;
			}
			set
			{
				m_nPartTo = value;
			}
		}
	}
}
