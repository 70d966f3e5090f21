/*
 * Persists an object as a flat list of string key/value pairs. axBinaryFormatter.Serialize asks
 * the object to add its pairs through AddValue, then writes a signature byte of 100 followed by
 * each key and value; Deserialize checks the signature and loads the pairs into a hashtable read
 * by the typed getters. AddValue and the getters use separate stores, so pairs added to an info
 * are not readable through GetString until written and read back.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace axTrans.Map
{
	/// <summary>
	/// thrown when persisted data can not be read or written
	/// </summary>
	public class axFormatterException : Exception
	{
		/// <summary>
		/// True when the stream lacks the leading signature byte; false for truncated or malformed
		/// content after it.
		/// </summary>
		private bool m_bWrongFormat;

		public axFormatterException(bool bWrongFormat)
		{
			m_bWrongFormat = bWrongFormat;
		}

		public bool WrongFormat
		{
			get{return m_bWrongFormat;}
			set{m_bWrongFormat = value;}
		}
	}

	/// <summary>
	/// writes and reads persistable objects as key/value pairs
	/// </summary>
	public class axBinaryFormatter
	{
		/// <summary>
		/// Each Serialize or Deserialize call starts a fresh info object, so pairs from an earlier
		/// call on the same formatter are not carried over.
		/// </summary>
		private axSerializationInfo m_info = new axSerializationInfo();

		public axBinaryFormatter()
		{
		}

		public void Serialize(Stream stream, IaxSerializable obj)
		{
			m_info = new axSerializationInfo();
			// GetObject fills the info before anything is written, so a failure there writes
			// nothing to the stream.
			obj.GetObject(m_info);
			m_info.Serialize(stream);
		}

		public axSerializationInfo Deserialize(Stream stream)
		{
			m_info = new axSerializationInfo();
			m_info.Deserialize(stream);
			return m_info;
		}
	}

	/// <summary>
	/// holds persisted key/value pairs
	/// </summary>
	public class axSerializationInfo
	{
		private Hashtable m_tabPersistData = new Hashtable();
		private ArrayList m_arrKeys = new ArrayList();
		private ArrayList m_arrValues = new ArrayList();

		public axSerializationInfo()
		{
		}

		public void Serialize(Stream stream)
		{
			stream.WriteByte(100);
			for(int i=0; i<m_arrKeys.Count; i++)
			{
				SaveString(stream, (string)m_arrKeys[i]);
				SaveString(stream, (string)m_arrValues[i]);
			}
		}

		public void Deserialize(Stream stream)
		{
			int nSignature = stream.ReadByte();
			if(nSignature!=100)
				throw new axFormatterException(true);
			while(true)
			{
				int nHigh = stream.ReadByte();
				// End of stream where a key would start ends loading normally; ending anywhere
				// inside a pair is a format error.
				if(nHigh==-1)
					return;
				string strKey = LoadString(stream, nHigh);
				if(strKey==null || strKey.Length==0)
					throw new axFormatterException(false);
				nHigh = stream.ReadByte();
				if(nHigh==-1)
					throw new axFormatterException(false);
				string strValue = LoadString(stream, nHigh);
				// A key repeated in the stream makes Hashtable.Add throw ArgumentException, which
				// is not wrapped.
				m_tabPersistData.Add(strKey, strValue);
			}
		}

		private byte[] ToBytes(string strBuffer)
		{
			int nLen = strBuffer.Length;
			byte[] buf = new byte[nLen];
			// Each char keeps only its low byte, so characters above 255 change on a round trip.
			for(int i=0; i<nLen; i++)
				buf[i] = (byte)strBuffer[i];
			return buf;
		}

		private string ToString(byte[] byteBuf)
		{
			int nLen = byteBuf.Length;
			StringBuilder sb = new StringBuilder(nLen + 10);
			for(int i=0; i<nLen; i++)
				sb.Append((char)byteBuf[i]);
			return sb.ToString();
		}

		private string LoadString(Stream stream, int nHigh)
		{
			try
			{
				if(nHigh>255)
					throw new axFormatterException(false);
				int nLow = stream.ReadByte();
				// Length is stored in base 255. For example, 600 bytes is stored as high 2 and low
				// 90 (2*255+90). The high byte goes up to 255, as SaveString writes it.
				int nLen = nHigh*255 + nLow;
				// Flag 1 means null and 2 means empty; the placeholder payload is still read so
				// the stream stays positioned at the next pair.
				int nFlag = stream.ReadByte();
				byte[] buf = new byte[nLen];
				int nRead = stream.Read(buf, 0, nLen);
				if(nRead<nLen)
					throw new axFormatterException(false);
				if(nFlag==1)
					return null;
				if(nFlag==2)
					return "";
				return ToString(buf);
			}
			catch(Exception)
			{
				throw new axFormatterException(false);
			}
		}

		private void SaveString(Stream stream, string str)
		{
			try
			{
				// Null and empty are both written as the one-byte payload "0", told apart only by
				// the flag byte.
				byte[] buf = ToBytes((str==null || str.Length==0) ? "0" : str);
				int nLen = buf.Length;
				// Lengths of 65280 bytes or more overflow Convert.ToByte and surface as
				// axFormatterException.
				byte nHigh = Convert.ToByte(nLen/255);
				byte nLow = Convert.ToByte(nLen%255);
				stream.WriteByte(nHigh);
				stream.WriteByte(nLow);
				if(str==null)
					stream.WriteByte(1);
				else if(str.Length==0)
					stream.WriteByte(2);
				else
					stream.WriteByte(0);
				stream.Write(buf, 0, buf.Length);
			}
			catch(Exception)
			{
				throw new axFormatterException(false);
			}
		}

		public int GetInt32(string strKey)
		{
			// A missing key yields 0, while a stored null value makes int.Parse throw.
			if(m_tabPersistData.ContainsKey(strKey))
				return int.Parse((string)m_tabPersistData[strKey]);
			else
				return 0;
		}

		public bool GetBoolean(string strKey)
		{
			if(m_tabPersistData.ContainsKey(strKey))
				return bool.Parse((string)m_tabPersistData[strKey]);
			else
				return false;
		}

		public string GetString(string strKey)
		{
			if(m_tabPersistData.ContainsKey(strKey))
				return (string)m_tabPersistData[strKey];
			else
				return null;
		}

		public void AddValue(string strKey, string value)
		{
			m_arrKeys.Add(strKey);
			m_arrValues.Add(value);
		}

		public void AddValue(string strKey, int value)
		{
			m_arrKeys.Add(strKey);
			m_arrValues.Add(value.ToString());
		}

		public void AddValue(string strKey, bool value)
		{
			m_arrKeys.Add(strKey);
			m_arrValues.Add(value.ToString());
		}
	}
}
