using System.Resources;
using axTrans.Exceptions;


namespace axTrans.Map
{
	public class axMapFixedTextAdapter : axMapAdapter
	{
		public				axMapFixedTextAdapter()
		{
		}


		public override bool		ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			// Fixed-width files add nothing to the layout but still report success.
			axMapFileMsg	msg = (axMapFileMsg)root;

			return true;
		}
	}
}
