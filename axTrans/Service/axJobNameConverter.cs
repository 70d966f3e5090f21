using System.ComponentModel;
using System.Collections;

namespace axTrans.Service
{
	/// <summary>
	/// Provides the known job names as standard values.
	/// </summary>
	public class axJobNameConverter : StringConverter
	{
		#region public static member

		internal static ArrayList m_arrJobNames = new ArrayList();

		#endregion
	
		#region public constructor

		/// <summary>
		/// Initializes a new instance of the axJobNameConverter class.
		/// </summary>
		public axJobNameConverter() : base() {}
		#endregion

		#region public overriden methods

		/// <summary>
		/// Returns whether this object supports a standard set of values that can be picked from a list.
		/// </summary>
		/// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being invoked from.</param>
		/// <returns>Always true.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether the collection of standard values returned from GetStandardValues is an exclusive list. 
		/// </summary>
		/// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being invoked from.</param>
		/// <returns>true if the StandardValuesCollection returned from GetStandardValues is an exhaustive list of possible values; false if other values are possible.</returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return false;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new TypeConverter.StandardValuesCollection(m_arrJobNames);
		}
		#endregion
	}
}
