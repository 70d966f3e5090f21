/*
 * Runs a translation map in two passes: input roots read into one new IDF table, then output roots
 * write from that table. Both passes share one plugin engine, whose directory is reset from the
 * map on each run, and one script engine, built from the first map's scripts and kept for later
 * runs. Each builder's non-null exception list is stored in run order and read back by index.
 */
using System.Collections;
using axTrans.Map;
using axTrans.Plugin;
using axTrans.Exceptions;

namespace axTrans.Core
{
	public class axTranslatorJob
	{
		private axPluginEngine m_plEngine = new axPluginEngine();
		// One script engine, built from the map's scripts, serves every root of the job.
		private viScriptEngine m_scEngine = null;

		/// <summary>
		/// Holds one axExpList per root whose builder returned a non-null list, in the order the
		/// roots ran.
		/// </summary>
		private ArrayList m_arrExpList= new ArrayList();

		public axTranslatorJob()
		{
		}

		public axIDFTable RunInput(axInputParams prInput, axMap prMap )
		{
			m_plEngine.PluginDir = prMap.GetFullPluginDir();
			if (m_scEngine == null)
				m_scEngine = new viScriptEngine(prMap.Scripts);

			axIDFTable idfTable = new axIDFTable(prMap);
			idfTable.ParentsTable = prMap.CreateParentTable();
			// The table is attached to the input parameters before any builder or translator is
			// created from them.
			prInput.IDFTable = idfTable;

			for(int i = 0; i < prMap.Count; i++) 
			{
				axMapRoot currRoot = prMap[i];
				// Only input roots are read here, in map index order; other roots are left for
				// RunOutput.
				if (currRoot.RootType == axRootType.Input)
				{

					axInputBuilder inBuilder = currRoot.CreateInputBuilder(prInput, prMap);

					axTranslator translator = currRoot.CreateTranslator(prInput, m_plEngine, m_scEngine);
					AddExceptions(inBuilder.Read(currRoot, translator, idfTable));
				} 
			}

			return idfTable;
		}

		public axIDFTable RunOutput(axInputParams prInput, axMap prMap, axIDFTable idfTable )
		{

			m_plEngine.PluginDir = prMap.GetFullPluginDir();
			if (m_scEngine == null)
				m_scEngine = new viScriptEngine(prMap.Scripts);

			foreach( axMapRoot currRoot in prMap )
			{
				if (currRoot.RootType == axRootType.Output)
				{
					axOutputBuilder outBuilder = 
						currRoot.CreateOutputBuilder(prInput, prMap);

					axTranslator translator = 
						currRoot.CreateTranslator(prInput, m_plEngine, m_scEngine);

					AddExceptions(outBuilder.Write(currRoot, translator, idfTable));
				}
			}

			// The license is checked only after every output root has been written, and a missing
			// License entry throws even though the output is already written.
			if (prInput.ContainsKey(LicenseName)) 
			{
				string strLicense = (string)prInput[LicenseName];
				axLicenseKey.CheckValid(strLicense);
				return idfTable;
			}
			else		
				throw new axLicenseException("License= parameter is missing in command line");
		}

		public axIDFTable RunAll(axInputParams prInput, axMap prMap )
		{
			// The same prInput serves both passes, so it still holds the table that RunInput set
			// when RunOutput runs.
			return RunOutput(prInput, prMap, RunInput(prInput, prMap));
		}		

		public int ExceptionCount
		{ 
			get { return m_arrExpList.Count; }
		}

		/// <summary>
		/// nIndex must lie in 0 to ExceptionCount minus 1, or the ArrayList indexer throws.
		/// </summary>
		public axExpList GetExceptionList( int nIndex )
		{
			return (axExpList)m_arrExpList[nIndex];
		}

		protected void AddExceptions( axExpList expList )
		{
			if ( expList != null )
				m_arrExpList.Add(expList);
		}

		/// <summary>
		/// Key under which RunOutput looks up the license string in the input parameters.
		/// </summary>
		static public string LicenseName
		{		
			get 
			{
				return "License";
			}
		}

		static public string InputName
		{		
			get 
			{
				return "Input";
			}
		}

		static public string OutputName
		{		
			get 
			{
				return "Output";
			}
		}

	}
}
