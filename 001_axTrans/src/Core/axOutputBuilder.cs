using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axOutputBuilder.
	/// </summary>
	public abstract class axOutputBuilder
	{
		protected axInputParams	m_prInput;
		protected axMap				m_prMap;

		public axOutputBuilder (axInputParams prInput, axMap prMap)
		{
			m_prInput = prInput;
			m_prMap   = prMap;
		}

		public abstract axWriter Create (axMapRoot mapRoot);
		public abstract void Open (axMapRoot mapRoot);
		public abstract void Close ();

		/// <summary>
		/// Output is opened once, written once and closed once. An exception from Write skips
		/// Close.
		/// </summary>
		public virtual axExpList Write (axMapRoot mapRoot, axTranslator xTrans, axIDFTable idfTable)
		{
			axWriter		    writer	= Create(mapRoot);
			axExpList		expList	= new axExpList();

			Open(mapRoot);

            xTrans.Write(writer,idfTable,expList);

            Close();

			return expList;
		}
	}

    public class axFileOutputBuilder : axOutputBuilder
    {
        axFileWriter m_fileWriter;

        public axFileOutputBuilder(axInputParams prInput, axMap prMap)
            : base(prInput,prMap)
        {}

        public override axWriter Create(axMapRoot mapRoot)
        {
            axMapFileMsg fileMsg = (axMapFileMsg)mapRoot;
            m_fileWriter = new axFileWriter(fileMsg);

            return (axWriter)m_fileWriter;
        }

        /// <summary>
        /// Create must be called first to set m_fileWriter.
        /// </summary>
        public override void Open (axMapRoot mapRoot)
        {
            axMapFileMsg fileMsg = (axMapFileMsg)mapRoot;
            m_fileWriter.Open(m_prInput,m_prMap);
        }

        public override void Close ()
        {
            m_fileWriter.Close();
        }
    }
}
