/*
 * Defines the engine's exception family: a base class that can carry an offset into the input, and
 * subclasses that name the kind of failure. Only the base class stores the offset.
 * axValidationException and axDataPathException set it, while the map, format, license, DB and
 * service exceptions take just a message or an inner exception and so report 0. Every class here
 * derives from axException, so catching it catches all of them.
 */
using System;

namespace axTrans.Exceptions
{
    /// <summary>
    /// Base exception for the engine. Position is an offset into the input and defaults to 0 when
    /// not given.
    /// </summary>
    public class axException : Exception
    {
        /// <summary>
        /// Protected so that a derived constructor which can't call the positional base
        /// constructor, such as axValidationException's, can set it afterwards.
        /// </summary>
        protected int m_nPosition = 0;

        public axException(string strException) : base(strException) { }

        public axException(string strException, int nPosition)
            : base(strException)
        {
            m_nPosition = nPosition;
        }

        /// <summary>
        /// Wraps an inner exception; the position stays 0.
        /// </summary>
        public axException(string strException, Exception exp)
            : base(strException, exp)
        {
        }
        public int Position
        {
            get
            {
                return m_nPosition;
            }
        }
    }
    /// <summary>
    /// Formats the message with two arguments and keeps the position.
    /// </summary>
    public partial class axValidationException : axException
    {
        /// <summary>
        /// The message is formatted before the base call, e.g. strMsg "{0} expected, got {1}" with
        /// "N" and "X" gives "N expected, got X"; the position is set afterwards because the
        /// message-only base constructor leaves it 0.
        /// </summary>
        public axValidationException(string strMsg, object arg0, object arg1, int nPosition) : base(string.Format(strMsg, arg0, arg1)) { m_nPosition = nPosition; }
    }

    public class axMapException : axException
    {
        public axMapException(string strException) : base(strException) { }
        public axMapException(string strException, Exception exp)
            : base(strException, exp)
        {
        }

    }
    public class axFormatException : axException
    {
        public axFormatException(string strException) : base(strException) { }
        public axFormatException(string strException, Exception exp)
            : base(strException, exp)
        {
        }

    }

    public class axLicenseException : axException
    {
        public axLicenseException(string strException) : base(strException) { }
        public axLicenseException(string strException, Exception exp)
            : base(strException, exp)
        {
        }

    }

    public class axDBException : axException
    {
        public axDBException(string strException) : base(strException) { }
        public axDBException(string strException, Exception exp)
            : base(strException, exp)
        {
        }
    }
    /// <summary>
    /// Reports a bad or empty input path.
    /// </summary>
    public class axDataPathException : axException
    {
        public axDataPathException(string strException, int nPosition) : base(strException, nPosition) { }
    }
    public class axSvcException : axException
    {
        public axSvcException(string strException) : base(strException) { }
        public axSvcException(string strException, Exception exp)
            : base(strException, exp)
        {
        }

    }
}
