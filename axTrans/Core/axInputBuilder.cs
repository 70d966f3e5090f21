/*
 * Drives the read side. Read creates one reader, then, for each input that Open accepts, prepares
 * the IDF table, lets the translator read and closes the input, gathering all messages into one
 * list. axFileInputBuilder backs these steps with an axFileReader, so Create must run before Open,
 * Close or Commit.
 */
using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
    public abstract class axInputBuilder
    {
        protected axInputParams m_prInput;
        protected axMap m_prMap;

        public abstract axReader Create(axMapRoot mapRoot);

        public abstract bool Open(axMapRoot mapRoot);

        public abstract void Close();

        public abstract void Commit();

        public axInputBuilder(axInputParams prInput, axMap prMap)
        {
            m_prInput = prInput;
            m_prMap = prMap;
        }

        /// <summary>
        /// An exception from the translator still closes the current input and then leaves the
        /// loop. Commit is not called here.
        /// </summary>
        public virtual axExpList Read(axMapRoot mapRoot, axTranslator xTrans, axIDFTable idfTable)
        {
            axReader inReader = Create(mapRoot);
            axExpList expList = new axExpList();
            while (Open(mapRoot))
            {
                try
                {
                    idfTable.Prepare();
                    xTrans.Read(inReader, idfTable, expList);
                }
                finally
                {
                    Close();
                }
            }
            return expList;
        }
    }

    public class axFileInputBuilder : axInputBuilder
    {
        private axFileReader m_fileReader = null;

        public axFileInputBuilder(axInputParams prInput, axMap prMap)
            : base(prInput, prMap) { }

        public override axReader Create(axMapRoot mapRoot)
        {
            axMapFileMsg fileMsg = (axMapFileMsg)mapRoot;
            m_fileReader = new axFileReader(fileMsg);
            return m_fileReader;
        }
        public override bool Open(axMapRoot mapRoot)
        {
            axMapFileMsg fileMsg = (axMapFileMsg)mapRoot;
            return m_fileReader.Open(m_prInput, m_prMap);
        }

        public override void Close()
        {
            m_fileReader.Close();
        }
        public override void Commit()
        {
            m_fileReader.Commit();
        }
    }
}
