using System;
using System.Collections;
using System.Runtime.Serialization;

namespace axTrans.Map
{
	/// <summary>
	/// Object with sub items
	/// </summary>
	public class axMapLoop : axMapObject, IEnumerable
	{
		#region Constructor/destructor
		/// <summary>
		/// The loop base does not set an item type. Derived segment, query and procedure classes
		/// set their own.
		/// </summary>
		public axMapLoop()
		{
		}
		
		//Used to create resolved tree
		/// <summary>
		/// Constructor used to copy axMapLoop
		/// </summary>
		/// <param name="map">map object</param>
		/// <param name="right">object to copy</param>
		/// <param name="bKeepId">Keep ids or generate new ones(axMapFile can contain circular references
		/// also axMap structure and axEnvelopeMap structure share same objects)</param>
		public axMapLoop(axMap map, axMapLoop right, bool bKeepId) : base(map, right, bKeepId)
		{
		}

		/// <summary>
		/// Copy constructor without a map: mappings are copied as they are
		/// </summary>
		public axMapLoop(axMapLoop right, bool bKeepId) : base(right, bKeepId)
		{
		}
		#endregion
		
		/// <summary>
		/// Constructure used to create axMapLoop from serialized data
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		protected axMapLoop(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The loop advances the key suffix once after its base data, so derived classes read
			// their own keys under the next suffix.
			axMapFile.IncObjCount();
		}

		/// <summary>
		/// Constructor used to descrielize object from axSerializationInfo
		/// </summary>
		/// <param name="info">Serialization info object</param>
		/// <param name="bKeepId">Keep item id</param>
		protected axMapLoop(axSerializationInfo info, bool bKeepId)
			: base(info, bKeepId)
		{
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// Serialize to SerializationInfo
		/// </summary>
		/// <param name="info">serialization object</param>
		/// <param name="context">streaming context(not used)</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// This is the matching increment on write. Removing it on either side would shift
			// every following key.
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// Serialize to axSerializationInfo
		/// </summary>
		/// <param name="info">serialization object</param>
		public override void GetObject(axSerializationInfo info)
		{
			base.GetObject(info);
			axMapFile.IncObjCount();
		}

		#region Generic tree procedures
		/// <summary>
		/// Implement IEnumerable
		/// </summary>
		/// <returns>IEnumerator object for foreach</returns>
		public IEnumerator GetEnumerator() 
		{
			// This enumerates only the direct child items, not the whole subtree.
			return m_arrItems.GetEnumerator();
		}
		
		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>ToString</returns>
		public override string ToString()
		{
			return base.ToString();
		}
		#endregion
	}
}
