/*
 * Bundles a map object with a loop id, a loop flag and a data location, with no checks.
 */
namespace axTrans.Map
{
	/// <summary>
	/// Description of axMapEnumeratorObj.
	/// </summary>
	internal class axMapEnumeratorObj
	{
		public axMapObject	m_mapObj;
		public int			m_nLoopId;
		public bool 		m_bLoop;
		/// <summary>
		/// The constructor never sets this, so it stays null until assigned.
		/// </summary>
		public axDataLocation		m_datLocation;
		public axMapEnumeratorObj(axMapObject mapObj, int nLoopId, bool bLoop)
		{
			m_mapObj = mapObj;
			m_nLoopId = nLoopId;
			m_bLoop = bLoop;
		}
	}
}
