/*
 * Base for receivers that are handed each report item through Send.
 */
namespace bradato.epreport
{
    public abstract class viReportListener
    {
        abstract public void Send(viReportItem reportItem);

        public viReportListener()
        {
        }
    }
}
