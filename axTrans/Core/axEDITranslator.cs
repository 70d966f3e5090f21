/*
 * Builds a translator from a map root and plugin engine by handing both to the base class.
 */
using System;
using System.Collections;

using axTrans.Exceptions;
using axTrans.Plugin;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axEDITranslator.
	/// </summary>
	public partial class axEDITranslator
	{
		/// <summary>
		/// Does no work of its own; both arguments pass to the base constructor as given, unchecked
		/// here.
		/// </summary>
		public axEDITranslator(axMapRoot mapRoot,axPluginEngine plEngine)
			: base(mapRoot,plEngine)
		{
					
		}

	}
}
