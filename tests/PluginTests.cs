/*
 * Calls each plug-in method directly with an id, a data string and a parameter string, and checks
 * the string it returns or the message of the exception it raises. Plug-in objects keep state
 * between calls, so each test builds a fresh instance and depends on the order of its calls:
 * stored variables, per-id filters and counters only show up in later calls on the same object.
 */
using System;
using System.IO;
using Xunit;

namespace axTrans.Tests
{
    // The plug-in classes as the engine calls them: string F(int nId, string strData, string strParameters).
    public class PluginTests
    {
        [Fact]
        public void X12UtilConvertsSqlDates()
        {
            var util = new EDI.X12Util();
            // The dashes of a yyyy-MM-dd value are dropped; the short form also drops the century,
            // so 1999 gives 99.
            Assert.Equal("20240305", util.SQLDateToEDI(1, "2024-03-05", ""));
            Assert.Equal("240305", util.SQLDateToShortEDI(1, "2024-03-05", ""));
            Assert.Equal("990102", util.SQLDateToShortEDI(1, "1999-01-02", ""));
            Assert.Equal("", util.SQLDateToEDI(1, "", ""));
        }

        [Fact]
        public void AppendCollectsTextAndTrimsOnAppendtoStart()
        {
            var append = new Extra.Append();
            append.AppendText(1, "a,", null);
            append.AppendText(1, "b,,", null);
            // The collected "a,b,," goes after "x,", and the separator given as parameter is
            // trimmed from the end, leaving "x,a,b".
            Assert.Equal("x,a,b", append.AppendtoStart(1, "x,", ","));
            Assert.Equal("", append.AppendText(1, null, null));
        }

        [Fact]
        public void FormatUtilKeepsVariablesAndRefusesMissingName()
        {
            var format = new Extra.FormatUtil();
            format.SetVariable(1, "A", "v");
            // The variable named by the parameter is read, a dot and the data are appended, and
            // the result is stored back, as the next GetVariable call shows.
            Assert.Equal("A.B", format.GetVariableAndAppendDot(1, "B", "v"));
            Assert.Equal("A.B", format.GetVariable(1, "x", "v"));
            Assert.Equal("prev", format.UsePreviousIfNull(7, "prev", ""));
            // Empty data under id 7 falls back to the value last seen for that id.
            Assert.Equal("prev", format.UsePreviousIfNull(7, "", ""));
            Assert.Equal("Parameter is missing", Assert.Throws<Exception>(() => format.GetVariable(1, "x", "")).Message);
        }

        [Fact]
        public void FormatUtilSequenceRewritesItsCounterFile()
        {
            string file = Path.Combine(TestUtil.TempDir(), "seq.ini");
            File.WriteAllText(file, "# order numbers\nORDER=41\n");
            var format = new Extra.FormatUtil();
            // The data equals the third parameter field, so the ORDER counter goes from 41 to 42
            // and the new value is returned.
            Assert.Equal("42", format.GenerateSequenceIfEquals(1, "x", file + ",ORDER,x"));
            // The line without '=' is dropped and nothing of the longer old text stays behind.
            Assert.Equal("ORDER=42" + Environment.NewLine, File.ReadAllText(file));
        }

        [Fact]
        public void FilteringSingleLetsAnIdThroughOnceAndLimitCounts()
        {
            var filter = new Extra.Filtering();
            Assert.Equal("a", filter.Single(5, "a", null));
            // A second value for id 5 is filtered out as null; id 6 is counted apart from it.
            Assert.Null(filter.Single(5, "b", null));
            Assert.Equal("c", filter.Single(6, "c", null));
            Assert.Equal("1", filter.Limit(9, "1", "2"));
            Assert.Equal("2", filter.Limit(9, "2", "2"));
            Assert.Null(filter.Limit(9, "3", "2"));
            filter.ResetLimits(0, null, null);
            Assert.Equal("d", filter.Single(5, "d", null));
        }

        [Fact]
        public void FlatUtilTrimsToNull()
        {
            var flat = new Extra.FlatUtil();
            Assert.Equal("X42", flat.TrimSpacesToNull(1, "  42 ", "X"));
            Assert.Null(flat.TrimSpacesToNull(1, "   ", null));
            Assert.Equal("12345", flat.TrimSpacesToNullNoDot(1, " 1.234.5 ", null));
        }

        [Fact]
        public void CountUtilCountsByNameAndRefusesEmptyName()
        {
            var count = new Extra.CountUtil();
            count.IncrementCount(1, "d", "n");
            Assert.Equal("2", count.GetIncrementCountSave(1, "d", "n"));
            Assert.Equal("2", count.GetSavedCount(1, "d", "n"));
            Assert.Equal("Wrong parameter", Assert.Throws<Exception>(() => count.GetCount(1, "d", "")).Message);
        }
    }
}
