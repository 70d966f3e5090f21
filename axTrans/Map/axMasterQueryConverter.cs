using System.ComponentModel;

namespace axTrans.Map
{
    //Class used to create a list of string from sql field in Map
    public class axMasterQueryConverter : StringConverter
    {
        /// <summary>
        /// Static and shared by every property grid, so whichever map was assigned last supplies
        /// the query names.
        /// </summary>
        public static axMap m_Map = null;

        //Default Constructor for axMasterQueryConverter
        public axMasterQueryConverter() : base()
        {
        }

        //Member used to return a dropdown for a similar set of strings
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (m_Map == null)
                return new StandardValuesCollection(null);
            else
                return new StandardValuesCollection(m_Map.GetSQLQueryNames());
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Not exclusive, so the user may also type a query name that is not in the list.
            return false;
        }

    }
}
