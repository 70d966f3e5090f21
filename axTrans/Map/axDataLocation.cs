/*
 * Holds five integer positions for one located block: an outer Start and End, an inner DataStart
 * and DataEnd, and a PrevBoundary, all settable and zero by default.
 */
namespace axTrans.Map
{
    public class axDataLocation
    {
        private int m_nStart = 0;
        private int m_nDataStart = 0;
        private int m_nDataEnd = 0;
        private int m_nEnd = 0;
        private int m_nPrevBoundary = 0;

        /// <summary>
        /// Arguments come as start, end, then data start, data end, which differs from the field
        /// order above; PrevBoundary is not set here and stays zero.
        /// </summary>
        public axDataLocation(int nStart, int nEnd, int nDataStart, int nDataEnd)
        {
            m_nStart = nStart;
            m_nEnd = nEnd;
            m_nDataStart = nDataStart;
            m_nDataEnd = nDataEnd;
        }

        /// <summary>
        /// Leaves every position at zero so callers can fill in the properties afterwards.
        /// </summary>
        public axDataLocation()
        {
        }

        public override string ToString()
        {
            // PrevBoundary is left out of this text.
            return string.Format("Start= {0}, End= {1}, DataStart= {2}, DataEnd= {3}",
                m_nStart, m_nEnd, m_nDataStart, m_nDataEnd);
        }

        #region Properties
        /// <summary>
        /// The setters check no ordering between the positions.
        /// </summary>
        public int PrevBoundary
        {
            get { return m_nPrevBoundary; }
            set { m_nPrevBoundary = value; }
        }
        public int Start
        {
            get { return m_nStart; }
            set { m_nStart = value; }
        }
        public int DataStart
        {
            get { return m_nDataStart; }
            set { m_nDataStart = value; }
        }
        public int DataEnd
        {
            get { return m_nDataEnd; }
            set { m_nDataEnd = value; }
        }
        public int End
        {
            get { return m_nEnd; }
            set { m_nEnd = value; }
        }
        #endregion
    }
}
