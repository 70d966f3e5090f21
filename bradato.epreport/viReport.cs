/*
 * Collects report items in the order they were added and lets callers walk them with foreach;
 * items can only be added, never removed or reordered.
 */
using System.Collections.Generic;

namespace bradato.epreport
{
    public class viReport : IEnumerable<viReportItem>
    {
        private List<viReportItem> _items = new List<viReportItem>();

        public viReport()
        {
        }

        public void Add(viReportItem item)
        {
            _items.Add(item);
        }

        public IEnumerator<viReportItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Non-generic enumeration delegates to the generic enumerator, so both yield the same
        /// list.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
