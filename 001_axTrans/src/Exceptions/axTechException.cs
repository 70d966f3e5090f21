using System;

namespace axTrans.Exceptions
{
    /// <summary>
    /// Carries a generic support message that names the failing module.
    /// </summary>
    public class axTechException : Exception
    {
        public axTechException(string strModule)
            : base("Critical error please contact technical support. Module: " + strModule)
        {
        }
    }
}
