using System;
using System.Data.Odbc;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace axTrans.Map
{
	/// <summary>
	/// Description of axMapField.
	/// </summary>
	[Serializable]
	public class axMapField : axMapItem
	{
		/// <summary>
		/// A new field defaults to a size of 20 and the NotNull field type until these are set.
		/// </summary>
		private int m_nSize = 20;
		private axFieldType m_enFieldType = axFieldType.NotNull;

		/// <summary>
		/// Default constructor
		/// </summary>
		public axMapField()
		{
			m_enItemType = axItemType.Field;
		}

		//Used to create resolved tree, translate left side
		/// <summary>
		/// Constructor used to copy axMapField
		/// </summary>
		/// <param name="map">map object</param>
		/// <param name="right">object to copy</param>
		/// <param name="bKeepId">Keep ids or generate new ones(axMapFile can contain circular references
		/// also axMap structure and axEnvelopeMap structure share same objects)</param>
		public axMapField(axMap map, axMapField right, bool bKeepId) : base(map, right, bKeepId)
		{
			// The item type is set again after copying so the copy is always a Field.
			m_enItemType = axItemType.Field;
			m_nSize = right.m_nSize;
			m_enFieldType = right.m_enFieldType;
		}

		/// <summary>
		/// Constructure used to create axMapField from serialized data
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		public axMapField(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Keys are suffixed with the current object count, so these reads must follow the base
			// read and match the order of the writes in GetObjectData.
			m_nSize = info.GetInt32("m_nSize" + axMapFile.GetObjCount());
			m_enFieldType = (axFieldType)info.GetInt32("m_enFieldType" + axMapFile.GetObjCount());
			// This moves the key suffix on for the next serialized object.
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// Constructor used to descrielize object from axSerializationInfo
		/// </summary>
		/// <param name="info">Serialization info object</param>
		/// <param name="bKeepId">Keep item id</param>
		public axMapField(axSerializationInfo info, bool bKeepId)
			: base(info, bKeepId)
		{
			m_nSize = info.GetInt32("m_nSize" + axMapFile.GetObjCount());
			m_enFieldType = (axFieldType)info.GetInt32("m_enFieldType" + axMapFile.GetObjCount());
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
			// This writes in the same order the constructors read: base data, size, field type,
			// then the increment.
			info.AddValue("m_nSize" + axMapFile.GetObjCount(), m_nSize);
			info.AddValue("m_enFieldType" + axMapFile.GetObjCount(), (int)m_enFieldType);
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// Serialize to axSerializationInfo
		/// </summary>
		/// <param name="info">serialization object</param>
		public override void GetObject(axSerializationInfo info)
		{
			base.GetObject(info);
			info.AddValue("m_nSize" + axMapFile.GetObjCount(), m_nSize);
			info.AddValue("m_enFieldType" + axMapFile.GetObjCount(), (int)m_enFieldType);
			axMapFile.IncObjCount();
		}

		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>Field name</returns>
		public override string ToString()
		{
			return base.ToString();
		}

		#region Odbc
		/// <summary>
		/// This maps the map data type to the ODBC parameter type. Undefined and any unlisted type
		/// fall back to VarChar. It is hidden from the editor and derived from DataType, not
		/// stored.
		/// </summary>
		[Browsable(false)]
		public OdbcType OdbcDataType
		{
			get
			{
				switch(m_enDataType)
				{
					case axDataType.undefined:
						return OdbcType.VarChar;
					case axDataType.BigInteger:
						return OdbcType.BigInt;
					case axDataType.Blob:
						return OdbcType.VarBinary;
					case axDataType.Boolean:
						return OdbcType.Bit;
					case axDataType.Date:
						return OdbcType.Date;
					case axDataType.DateTime:
						return OdbcType.DateTime;
					case axDataType.Double:
						return OdbcType.Double;
					case axDataType.Integer:
						return OdbcType.Int;
					case axDataType.Number:
						// Number maps to Decimal to keep exact precision, not Double.
						return OdbcType.Decimal;
					case axDataType.String:
						return OdbcType.VarChar;
					case axDataType.Time:
						return OdbcType.Time;
					default:
						return OdbcType.VarChar;
				};
			}
		}
		#endregion
		
		[Category("(Common)")]
		[Description("Map object data type")]
		[ReadOnly(false)]
		public axDataType DataType
		{
			get
			{
				return m_enDataType;
			}
			set
			{
				m_enDataType = value;
			}
		}

		#region Database processing
		
		[Category("Processing")]
		[Description("Records are processed based on field type")]
		public axFieldType FieldType
		{
			get
			{
				return m_enFieldType;
			}
			set
			{
				m_enFieldType = value;
			}
		}
		
		/// <summary>
		/// Size of the database field
		/// </summary>
		[Category("Processing")]
		[Description("Size of the database field")]
		public Int32 Size
		{
			get
			{
				return m_nSize;
			}
			set
			{
				m_nSize = value;
			}
		}
		#endregion
		
		/// <summary>
		/// Element representation
		/// </summary>
		[Category("Advanced")]
		[Description("Data formatting")]
		[ReadOnly(false)]
		public string Format
		{
			get
			{
				return m_strFormat;
			}
			set
			{
				m_strFormat = value;
			}
		}

		/// <summary>
		/// Sequence generator
		/// </summary>
		[Category("Advanced")]
		[Description("Sequence generator")]
		[ReadOnly(false)]
		public string Sequence
		{
			get
			{
				return m_strSequence;
			}
			set
			{
				m_strSequence = value;
			}
		}
	}
}
