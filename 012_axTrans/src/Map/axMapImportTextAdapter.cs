using axTrans.Map;


namespace axTrans.Map
{
	public class axMapImportTextAdapter: axMapAdapter
	{
		public				axMapImportTextAdapter()
		{
		}
	
		public override bool		ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			// The file is loaded, but no segments are added to the layout and the method still
			// returns true.
			axMapFileMsg	msg = (axMapFileMsg)root;
			Open(strFileName);


			int nLen = m_strBuff.Length;
		
			for(int i=0; i<nLen; i++)
			{
				
			}


			return true;
		}

	}
}
