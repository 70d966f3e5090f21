using System;
using System.Text;
using System.Collections;
using System.IO;

using axTrans.Exceptions;
using axTrans.Core;

namespace axTrans.Map
{
	/// <summary>
	/// Importing map objects from different adapters.
	/// </summary>
	public partial class axMapAdapter
	{
		/// <summary>
		/// Reader of the opened file.
		/// </summary>
		private System.IO.StreamReader m_srReadToEnd;
	}
}
