using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using axTrans.Exceptions;
using axTrans.Attribs;

namespace axTrans.Map
{
	public partial class axTranOptionsFile
	{
		// only the options type may be read back from an options file
		private sealed class axTranOptionsBinder : SerializationBinder
		{
			/// <summary>
			/// Deserialization fails for any type name other than the options class, whatever the
			/// assembly name.
			/// </summary>
			public override Type BindToType(string strAssemblyName, string strTypeName)
			{
				if (strTypeName == typeof(axTranOptions).FullName)
					return typeof(axTranOptions);
				throw new SerializationException("Unexpected type [" + strTypeName + "] in options file");
			}
		}
	}
}
