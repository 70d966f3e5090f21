namespace axTrans.Map
{
	/// <summary>
	/// An object that writes itself as key/value pairs for axBinaryFormatter; it is read back by
	/// its (axSerializationInfo, bool) constructor.
	/// </summary>
	public interface IaxSerializable
	{
		void GetObject(axSerializationInfo info);
	}
}
