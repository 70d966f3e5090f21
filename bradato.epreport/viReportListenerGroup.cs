/*
 * Passes one report item to every registered listener, in the order they were registered.
 */
using System.Collections.Generic;

namespace bradato.epreport
{
    public class viReportListenerGroup
    {
        #region Campos ..............

        private List<viReportListener> _listeners = new List<viReportListener>();

        #endregion

        #region Constructores ..............

        public viReportListenerGroup()
        {
        }

        #endregion

        #region Public methods ..............

        public void Register(viReportListener listener)
        {
            // Duplicates are not checked, so registering a listener twice makes it receive each
            // item twice.
            _listeners.Add(listener);
        }

        public void Send(viReportItem reportItem)
        {
            // An exception from one listener stops delivery to the listeners after it.
            foreach (viReportListener listener in _listeners)
                listener.Send(reportItem);
        }

        #endregion
    }
}
