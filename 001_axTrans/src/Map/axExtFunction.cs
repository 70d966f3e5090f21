using System;
using System.Runtime.Serialization;

namespace axTrans.Map
{
	/// <summary>
	/// The axExtFunction class is the base class for external functions.
	/// </summary>
	[Serializable]
	public class axExtFunction
	{
		// constructors
		public axExtFunction()
		{
			/* nothing */
		}

		public axExtFunction(axExtFunction rhs)
		{
			/* nothing */
		}

		//// Serializeable functions
		public axExtFunction(SerializationInfo info, StreamingContext context)
		{
			/* nothing */
		}
		
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			/* nothing */
		}
	}
}
