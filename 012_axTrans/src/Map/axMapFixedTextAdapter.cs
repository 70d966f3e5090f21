using System.Resources;
using axGlobals;
using axUtility;
using axLibrary;
using axTrans.Functions;
using axTrans.Dialogs;
using axTrans.Helpers;
using axInfoControls;
using axTrans.ControlHelpers;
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
