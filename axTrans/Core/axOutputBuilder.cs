/*
 * Drives the write side. Write creates a writer, opens it once, lets the translator write the IDF
 * table, closes it in a finally block and returns the collected messages. axFileOutputBuilder
 * backs these steps with an axFileWriter made in Create.
 */
using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
    public abstract class axOutputBuilder
    {
        protected axInputParams m_prInput;
        protected axMap m_prMap;

        public abstract axWriter Create(axMapRoot mapRoot);

        public abstract void Open(axMapRoot mapRoot);

        public abstract void Close();

        public abstract void Commit();

        public axOutputBuilder(axInputParams prInput, axMap prMap)
        {
            m_prInput = prInput;
            m_prMap = prMap;
        }

        public virtual axExpList Write(axMapRoot mapRoot, axTranslator xTrans, axIDFTable idfTable)
        {
            axWriter outWriter = Create(mapRoot);
            axExpList expList = new axExpList();

            try
            {
                // Open sits inside the try, so Close runs even when Open throws.
                Open(mapRoot);
                xTrans.Write(outWriter, idfTable, expList);
            }
            finally
            {
                Close();
            }

            return expList;
        }
    }

    public class axFileOutputBuilder : axOutputBuilder
    {
        private axFileWriter m_fileWriter = null;

        public axFileOutputBuilder(axInputParams prInput, axMap prMap)
            : base(prInput, prMap) { }

        public override axWriter Create(axMapRoot mapRoot)
        {
            axMapFileMsg fileMsg = (axMapFileMsg)mapRoot;
            m_fileWriter = new axFileWriter(fileMsg);
            return m_fileWriter;
        }

        public override void Open(axMapRoot mapRoot)
        {
            axMapFileMsg fileMsg = (axMapFileMsg)mapRoot;
            m_fileWriter.Open(m_prInput, m_prMap);
        }

        public override void Close()
        {
            m_fileWriter.Close();
        }
        public override void Commit()
        {
            m_fileWriter.Commit();
        }
    }
}
