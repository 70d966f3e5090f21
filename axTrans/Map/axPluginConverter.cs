using System.ComponentModel;
using System.Collections;

namespace axTrans.Map
{
	/// <summary>
	/// Summary description for axPluginConverter.
	/// </summary>
	public class axPluginConverter : StringConverter
	{
		//Plugin name converter class
		public static ArrayList m_arrPlugins = new ArrayList();

		/// <summary>
		/// Constructor
		/// </summary>
		public axPluginConverter()
		{
		
		}

		/// <summary>
		/// Ovverride GetStandardValuesSupported to
		/// return true
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Lets a property grid show a drop-down list of plug-in names.
			return true;
		}

		/// <summary>
		/// Override GetStandardValues to
		/// look only into the plugin array
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Lists whatever is in the shared static list at call time, so it shows later changes
			// to that list.
			return new StandardValuesCollection(m_arrPlugins);
		}

		/// <summary>
		/// Override GetStandardValuesExclusive. Set to false
		/// so an entry could be typed in
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Not exclusive, so a name that is not in the list can still be typed in.
			return false;
		}
	}
}
