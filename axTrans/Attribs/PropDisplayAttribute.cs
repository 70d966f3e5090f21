/*
 * Marks a property with a display name, given when the attribute is applied, and a type label that
 * stays "string" unless set.
 */
using System;
using System.ComponentModel;

namespace axTrans.Attribs
{

	[AttributeUsage(AttributeTargets.Property)]
	public class PropDisplayAttribute : Attribute
	{
		string m_strDisplayName;
		/// <summary>
		/// Default type label, used whenever the attribute's Type is not set where it is applied.
		/// </summary>
		string m_strType = "string";

		public PropDisplayAttribute( string strDisplayName )
		{
			m_strDisplayName = strDisplayName; 
		}
		
		public string DisplayName
		{
			set
			{
				m_strDisplayName = value;
			}
			get
			{
				return m_strDisplayName;
			}
		}

		public string Type
		{
			set
			{
				m_strType = value;
			}
			get
			{
				return m_strType;
			}
		}
	}
}
