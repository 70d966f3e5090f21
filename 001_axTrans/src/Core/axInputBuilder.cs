using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
    /// <summary>
    /// Summary description for axInputBuilder.
    /// </summary>
    public abstract class axInputBuilder
    {
        protected axInputParams  m_prInput;
        protected axMap             m_prMap;

        public axInputBuilder(axInputParams prInput, axMap prMap)
        {
            m_prInput = prInput;
            m_prMap   = prMap;
        }

        public abstract axReader Create(axMapRoot mapRoot);
        public abstract bool Open(axMapRoot mapRoot);
        public abstract void Close();

        /// <summary>
        /// Open is called again after each Close, and every opened input is read into the same
        /// idfTable. All errors go into a single list that is returned at the end.
        /// </summary>
        public virtual axExpList Read(axMapRoot mapRoot, axTranslator xTrans, axIDFTable idfTable)
        {
            axReader	reader	= Create(mapRoot);
            axExpList	expList	= new axExpList();

            // The loop stops only when Open returns false. An Open that always returns true never
            // stops.
            while (Open(mapRoot))
            {
                xTrans.Read(reader,idfTable,expList);
                Close();
            }

            return expList;
        }
    }

    /// <summary>
    /// Summary description for axFileInputBuilder.
    /// </summary>
    public class axFileInputBuilder : axInputBuilder
    {
        private axFileReader m_fileReader;

        public axFileInputBuilder(axInputParams prInput, axMap prMap):base(prInput,prMap)
        {}

        public override axReader Create (axMapRoot mapRoot)
        {
            // Throws InvalidCastException unless the map root is a file message.
            axMapFileMsg mapFile = (axMapFileMsg)mapRoot;

            m_fileReader = new axFileReader(mapFile);
            return (axReader)m_fileReader;
        }

        /// <summary>
        /// Create must be called first, because m_fileReader is set there.
        /// </summary>
        public override bool Open(axMapRoot mapRoot)
        {
            axMapFileMsg mapFile = (axMapFileMsg)mapRoot;
            return m_fileReader.Open(m_prInput,m_prMap);
        }

        public override void Close ()
        {
            m_fileReader.Close();
        }
    }
}
