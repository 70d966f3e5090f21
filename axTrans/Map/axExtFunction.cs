using System;
using System.Runtime.Serialization;
using axTrans.Core;
using axTrans.Exceptions;

namespace axTrans.Map
{
    /// <summary>
    /// Summary description for axExtFunction.
    /// </summary>
    [Serializable]
    public class axExtFunction : IaxSerializable
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public axExtFunction()
        {
        }

        /// <summary>
        /// Constructor from agrument.
        /// </summary>
        public axExtFunction(axExtFunction rhs)
        {
        }

        /// <summary>
        /// Constructor used during deseialization.
        /// </summary>
        /// <param name="info">Serialization info</param>
        /// <param name="context">Serialization context</param>
        public axExtFunction(SerializationInfo info, StreamingContext context) { }

        /// <summary>
        ///  Constructor used during deseialization.
        /// </summary>
        public axExtFunction(axSerializationInfo info)
        {
        }

        #region Serializable methods

        /// <summary>
        /// Serialize the object to the stream.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }

        /// <summary>
        /// Nothing is stored, so nothing is restored.
        /// </summary>
        public virtual void GetObject(axSerializationInfo info)
        {
        }
        #endregion
    }
}
