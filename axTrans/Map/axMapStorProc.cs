using System;
using System.Runtime.Serialization;

namespace axTrans.Map
{
	/// <summary>
	/// axMapStorProc - represents stored procedure object in map structure
	/// </summary>
	public partial class axMapStorProc : axMapLoop
	{
		public axMapStorProc()
		{
			m_enItemType = axItemType.StoredProcedure;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="map">Map object</param>
		/// <param name="right">Right object to copy</param>
		/// <param name="bKeepId">If this objec should keep or generate new ids</param>
		public axMapStorProc(axMap map, axMapStorProc right, bool bKeepId) : base(map, right, bKeepId)
		{
			// The item type is set again after the base copy so the copy is always a
			// StoredProcedure.
			m_enItemType = axItemType.StoredProcedure;
		}
		
		#region Deserialization / serialization methods
		/// <summary>
		/// Deserialization, axMapItem Not inherited from ISeralizable
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		protected axMapStorProc(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		
		/// <summary>
		/// Constructor used to descrielize object from axSerializationInfo
		/// </summary>
		/// <param name="info">Serialization info object</param>
		/// <param name="bKeepId">Keep item id</param>
		public axMapStorProc(axSerializationInfo info, bool bKeepId)
			: base(info, bKeepId)
		{
		}
		
		/// <summary>
		/// Serialization, axMapItem Not inherited from ISeralizable
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The procedure adds no keys and no increment of its own, and relies on the loop base
			// for both.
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
		#endregion
		
		
		/// <summary>
		/// This method is used during save form dialog base
		/// </summary>
		/// <param name="obj">axObject to add</param>
		public void Add(axMapParameter obj)
		{
			// Parameters are appended as direct children in call order.
			m_arrItems.Add(obj);
		}

		/// <summary>
		/// Clone
		/// </summary>
		/// <returns>Return new empty stored procedure object</returns>
		public Object Clone()
		{
			// This returns a new empty procedure. No name, id or parameters are copied from this
			// one.
			return new axMapStorProc();
		}
		
		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>Stred procedure name</returns>
		public override string ToString()
		{
			return base.ToString();
		}
	}
}
