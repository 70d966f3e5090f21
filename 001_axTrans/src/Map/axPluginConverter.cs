using System.ComponentModel;
using System.Collections;
using axTrans.Map;
using axTrans.Exceptions;
using axTrans.Plugin;

namespace axTrans.Map
{
	/// <summary>
	/// Supplies the plug-in names in m_arrPlugins as a drop-down list in a property grid.
	/// </summary>
	public class axPluginConverter:StringConverter
	{
		/// <summary>
		/// This list is static and shared by every converter instance.
		/// </summary>
		public static ArrayList m_arrPlugins = new ArrayList();
		
		public axPluginConverter()
		{
		}
		
		override public bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		override public StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(m_arrPlugins);
		}
		
		override public bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Returning false lets users type a name that is not in the list.
			return false;
		}
	}
}
