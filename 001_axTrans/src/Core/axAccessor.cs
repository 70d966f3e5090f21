using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// axAccessor is an abstract class intended to be extended by subclasses
	/// such as readers and writers.
	/// </summary>
	public abstract class axAccessor
	{
		protected axMapRoot m_mapRoot;

		public axAccessor(axMapRoot mapRoot)
		{
            m_mapRoot = mapRoot;
		}

		public abstract bool Open(axInputParams prInput, axTrans.Map.axMap map);
		public abstract void Close();

		/// <summary>
		/// Common function for determination of the DataPath from which 
		/// readers and writers use for their input and output.
		/// </summary>
		/// <param name="prInput">Runtime input parameters</param>
		/// <param name="map">Map containing parameters</param>
		/// <param name="mapRoot">Mapping object from which the DataPath will be extracted</param>
		protected string DetermineDataPath (axInputParams prInput, axTrans.Map.axMap map, axMapRoot mapRoot)
		{
            // An empty or null DataPath is rejected before the lookups, so a path can never
            // resolve to nothing.
            if (mapRoot.DataPath == null || mapRoot.DataPath.Length == 0)
                throw new axException("Error. DataPath property must be set.");

            // determine the input or output for (file and database)
            if (prInput.IsParam(mapRoot.DataPath))
                return prInput.FindDataPath(mapRoot.DataPath);
            else if (map.InputParams.IsParam(mapRoot.DataPath))
                return map.InputParams.FindDataPath(mapRoot.DataPath);

            return mapRoot.DataPath;
		}
	}
}
