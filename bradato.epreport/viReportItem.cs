/*
 * Holds one processing record: the map file, source and destination names, input and output, an
 * error text and the creation time. Input and output calls add to what is already stored, joined
 * by "; ", while the map file and error are replaced by the latest call. ToString joins most
 * fields with commas into a one-line summary.
 */
using System;

namespace bradato.epreport
{
    public class viReportItem
    {
        #region Campos ..............

        private String _mapFile = "";
        private String _sourceName = "";
        private String _destName = "";
        private String _input = "";
        private String _output = "";
        private String _error = "";
        private String _processDateTime = "";

        #endregion

        #region Constructores ..............

        public viReportItem()
        {
            // The timestamp is fixed when the item is created, in the current culture's default
            // format, not when processing ends.
            _processDateTime = DateTime.Now.ToString();
        }

        #endregion

        #region Métodos públicos ..............

        public void SetInputReport(String mapFile, String sourceName, String input)
        {
            _mapFile = mapFile;
            // The separator is added only when something is already stored; for example, calls
            // with "A" and then "B" give "A; B".
            _sourceName += (_sourceName.Length > 0 ? "; " : "") + sourceName;
            _input += (_input.Length > 0 ? "; " : "") + input;
        }

        public void SetOutputReport(String mapFile, String destName, String output)
        {
            _mapFile = mapFile;
            _destName += (_destName.Length > 0 ? "; " : "") + destName;
            _output += (_output.Length > 0 ? "; " : "") + output;
        }

        public void SetErrorReport(String error)
        {
            _error = error;
        }

        #endregion

        #region Propiedades ..............

        public String MapFile
        {
            get { return _mapFile; }
            set { _mapFile = value; }
        }

        public String SourceName
        {
            get { return _sourceName; }
            set { _sourceName = value; }
        }

        public String DestName
        {
            get { return _destName; }
            set { _destName = value; }
        }

        public String Input
        {
            get { return _input; }
            set { _input = value; }
        }

        public String Output
        {
            get { return _output; }
            set { _output = value; }
        }

        public String ProcessDateTime
        {
            get { return _processDateTime; }
            set { _processDateTime = value; }
        }

        public String Error
        {
            get { return _error; }
            set { _error = value; }
        }

        #endregion

        /// <summary>
        /// The error text is left out of this summary.
        /// </summary>
        override public String ToString()
        {
            return _mapFile + ", " + _sourceName + ", " + _input + ", " + _destName + ", " + _output + ", " + _processDateTime;
        }
    }
}
