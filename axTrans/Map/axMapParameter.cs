using System;
using System.Runtime.Serialization;

namespace axTrans.Map
{
	/// <summary>
	/// Description of axMapParameter.
	/// </summary>
	[Serializable]
	public class axMapParameter : axMapItem
	{
		/// <summary>
		/// A parameter adds no data of its own beyond the base item, and only its item type marks
		/// it as a parameter.
		/// </summary>
		public axMapParameter()
		{
			m_enItemType = axItemType.Parameter;
		}

		//Used to create resolved tree, translate left side
		/// <summary>
		/// Constructor used to copy axMapParameter
		/// </summary>
		/// <param name="map">map object</param>
		/// <param name="right">object to copy</param>
		/// <param name="bKeepId">Keep ids or generate new ones(axMapFile can contain circular references
		/// also axMap structure and axEnvelopeMap structure share same objects)</param>
		public axMapParameter(axMap map, axMapParameter right, bool bKeepId) : base(map, right, bKeepId)
		{
		}

		/// <summary>
		/// Constructure used to create axMapParameter from serialized data
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		protected axMapParameter(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Constructor used to descrielize object from axSerializationInfo
		/// </summary>
		/// <param name="info">Serialization info object</param>
		/// <param name="bKeepId">Keep item id</param>
		protected axMapParameter(axSerializationInfo info, bool bKeepId)
			: base(info, bKeepId)
		{
		}

		/// <summary>
		/// Serialize to SerializationInfo
		/// </summary>
		/// <param name="info">serialization object</param>
		/// <param name="context">streaming context(not used)</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// No keys are added here and the object counter is not advanced at this level, so this
			// type's read and write stay in step only through the base.
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Serialize to axSerializationInfo
		/// </summary>
		/// <param name="info">serialization object</param>
		public override void GetObject(axSerializationInfo info)
		{
			base.GetObject(info);
		}

		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>Parameter name</returns>
		public override string ToString()
		{
			return base.ToString();
		}
	}
}
