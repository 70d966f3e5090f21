/*
 * Map node that adds three editable settings to axMapObject (an external plugin function, its
 * parameters and a script function), keeps all three in base-class fields, and leaves copying and
 * both kinds of serialization entirely to the base class.
 */
using System;
using System.ComponentModel;
namespace axTrans.Map
{
	/// <summary>
	/// Represents an object in meta level
	/// </summary>
    [Serializable]
    public class axMapItem : axMapObject
    {
        public axMapItem()
		{
		}

        /// <summary>
        /// Passes map and bKeepId to the base copy constructor, which also copies this item's
        /// children, mappings and external functions.
        /// </summary>
        public axMapItem(axMap map, axMapItem right, bool bKeepId)
            : base(map, right, bKeepId)
        {
        }

        /// <summary>
        /// Copy constructor without a map: mappings are copied as they are.
        /// </summary>
        public axMapItem(axMapItem right, bool bKeepId)
            : base(right, bKeepId)
        {
        }

        /// <summary>
        /// Neither loading constructor reads keys of its own, so an item is loaded exactly as a
        /// plain axMapObject, with the same single counter step.
        /// </summary>
        protected axMapItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
		}

        protected axMapItem(axSerializationInfo info, bool bKeepId)
            : base(info, bKeepId)
        {
		}

        /// <summary>
        /// Both save overrides only delegate, so a field added to this class would need its own
        /// writes here and matching reads in both loading constructors.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override void GetObject(axSerializationInfo info)
        {
            base.GetObject(info);
        }

        public override string ToString()
        {
            return base.ToString();
        }


        /// <summary>
        /// Stored in m_strPluginName, the same value that the base GetExternalFunction returns.
        /// </summary>
        [
        ReadOnly(false),
        Category("Plugin"),
        Description("External code stored in library"),
        TypeConverter(typeof(axPluginConverter))
		]
		public string ExternalFunction
		{
			get
			{
				return m_strPluginName;
			}
			set
			{
				m_strPluginName = value;
			}
		}

		/// <summary>
		/// Stored in m_strExternalParam, which the base GetParameters returns.
		/// </summary>
		[
		Description("Parameters for external code"),
		Category("Plugin"),
		ReadOnly(false)
		]
		public string Parameters
		{
			get
			{
				return m_strExternalParam;
			}
			set
			{
				m_strExternalParam = value;
			}
		}

        /// <summary>
        /// Stored in m_strScriptName; files below version 114 load it as null.
        /// </summary>
        [
        Description("Function stored in script"),
        TypeConverter(typeof(viScriptConverter)),
        Category("Script"),
        ReadOnly(false)
        ]
        public string Script
        {
            get
            {
                return m_strScriptName;
            }
            set
            {
                m_strScriptName = value;
            }
        }
    }
}
