/*
 * Checks each import adapter by writing a sample to a temp file, importing it into a fresh file
 * root, and checking the tree it builds: segment and element names, tags, separators and lengths.
 * The delimited, fixed-width and tag-per-line imports are then mapped to an output root and run
 * through the translation job, so the imported structure is shown to read and write real data.
 * Import, Names and Segment are shared helpers, and Translate puts two roots into one map and runs
 * it. The last test covers missing files, unreadable samples and empty separators.
 */
using System;
using System.IO;
using System.Linq;
using axTrans.Core;
using axTrans.Exceptions;
using axTrans.Map;
using Xunit;

namespace axTrans.Tests
{
    // The import adapters build a root's segments and elements from a sample file:
    // adapter.ImportMapObjects(sampleFile, root, axMapAdapterParams).
    public class AdapterTests
    {
        /// <summary>
        /// Always writes to the same file name "sample" in the temp directory, so a later call
        /// overwrites an earlier sample. The assert on the return value makes an adapter that
        /// returns false fail here, not at a later index.
        /// </summary>
        static axMapFileMsg Import(axMapAdapter adapter, string sample, axTransType type, axMapAdapterParams param)
        {
            string file = Path.Combine(TestUtil.TempDir(), "sample");
            File.WriteAllText(file, sample);
            var root = new axMapFileMsg(axSourceType.File, type);
            Assert.True(adapter.ImportMapObjects(file, root, param));
            return root;
        }

        /// <summary>
        /// Children are read by index from 0 to ItemsCount-1, so the names come back in the order
        /// the adapter added them.
        /// </summary>
        static string[] Names(axMapObject obj)
        {
            return Enumerable.Range(0, obj.ItemsCount).Select(i => obj[i].Name).ToArray();
        }

        /// <summary>
        /// The cast throws if child i is an element rather than a segment, which makes the cast
        /// itself part of what each test checks.
        /// </summary>
        static axMapSegment Segment(axMapObject obj, int i)
        {
            return (axMapSegment)obj[i];
        }

        [Fact]
        public void DelimitedSamplesBuildAMapThatTranslatesThroughTheJob()
        {
            // Sep2 is given as the name "LF", and the segment's InternEndTag1 asserted below is
            // "\n", so the adapter turns that name into the character.
            var input = Import(new axMapDelimTextAdapter(), "1,apple,3\n2,pear,5\n", axTransType.Txt,
                new axMapAdapterParams { Sep1 = ",", Sep2 = "LF" });
            // A sample of the header row only: its names are used, and its last field is kept.
            var output = Import(new axMapDelimTextAdapter(), "qty;name;id\n", axTransType.Txt,
                new axMapAdapterParams { Sep1 = ";", Sep2 = "LF", ColumnRow = true });

            // Each sample's single line becomes one segment, named "Text record" in the input.
            axMapSegment inSeg = Segment(input, 0), outSeg = Segment(output, 0);
            Assert.Equal(1, input.ItemsCount);
            Assert.Equal("Text record", inSeg.Name);
            Assert.Equal("\n", inSeg.InternEndTag1);
            Assert.Equal(new[] { "Element 1", "Element 2", "Element 3" }, Names(inSeg));
            // For three fields the first two end with the field delimiter and the last has an
            // empty end tag, because the record separator closes it.
            Assert.Equal(new[] { ",", ",", "" }, Enumerable.Range(0, 3).Select(i => ((axMapElement)inSeg[i]).InternEndTag1));
            Assert.Equal(new[] { "qty", "name", "id" }, Names(outSeg));
            Assert.Equal(new[] { ";", ";", "" }, Enumerable.Range(0, 3).Select(i => ((axMapElement)outSeg[i]).InternEndTag1));
            // One record without a record separator at its end keeps its last field too.
            Assert.Equal(new[] { "Element 1", "Element 2", "Element 3" }, Names(Segment(Import(new axMapDelimTextAdapter(), "a,b,c", axTransType.Txt,
                new axMapAdapterParams { Sep1 = ",", Sep2 = "LF" }), 0)));

            // The map as xtranrun runs it: input fields mapped in reverse order to the output.
            for (int i = 0; i < 3; i++)
                inSeg[i].AddMapping(outSeg[2 - i].Id);
            // Field i maps to output field 2-i, so "1,apple,3" is written as "3;apple;1". The
            // third data line is not in the sample, which shows the map reads any number of
            // records.
            Assert.Equal("3;apple;1\n5;pear;2\n1;fig;7\n", Translate(TestUtil.TempDir(), "1,apple,3\n2,pear,5\n7,fig,1\n", input, output));
        }

        // Maps input to output and runs them through the job; returns the output file's text.
        static string Translate(string dir, string data, axMapFileMsg input, axMapFileMsg output)
        {
            // The data file has a fixed name, so each call replaces the previous input.
            File.WriteAllText(Path.Combine(dir, "in.txt"), data);
            input.DataPath = Path.Combine(dir, "in.txt").Replace('/', '\\');
            // Only the output root's RootType is set; the input root keeps the one its constructor
            // gave it.
            output.RootType = axRootType.Output;
            output.DataPath = Path.Combine(dir, "out.txt").Replace('/', '\\');
            var map = new axMap();
            map.Add(input);
            map.Add(output);
            // out.txt is read only after RunJob returns, so the job must have finished writing it
            // by then.
            TestUtil.RunJob(map);
            return File.ReadAllText(Path.Combine(dir, "out.txt"));
        }

        [Fact]
        public void FixedWidthSampleGivesColumnsOfTheFirstRecordThatTranslate()
        {
            // Each record is a 5-character column, a 10-character column, and the rest of the
            // line.
            string data = "1001 ACME      20240301\n1002 GLOBEX    20240302\n";
            var input = Import(new axMapFixedTextAdapter(), data, axTransType.Txt, new axMapAdapterParams { Sep2 = "LF" });
            // With ColumnRow the header line supplies the names. Its columns start at the same
            // offsets as the data, so both imports must give the same widths.
            var named = Import(new axMapFixedTextAdapter(), "ID   NAME      DATE\n" + data, axTransType.Txt, new axMapAdapterParams { Sep2 = "LF", ColumnRow = true });

            axMapSegment inSeg = Segment(input, 0);
            Assert.Equal(new[] { "Text record", "\n" }, new[] { inSeg.Name, inSeg.InternEndTag1 });
            Assert.Equal(new[] { "Element 1", "Element 2", "Element 3" }, Names(inSeg));
            Assert.Equal(new[] { "ID", "NAME", "DATE" }, Names(Segment(named, 0)));
            foreach (axMapSegment seg in new[] { inSeg, Segment(named, 0) })
            {
                // The first two columns are fixed-length, but the last is not, since it runs to
                // the end of the record.
                Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => ((axMapElement)seg[i]).FixedLength));
                // Widths traced from the sample: "1001 " is 5 characters and "ACME      " is 10.
                Assert.Equal(new[] { 5, 10 }, Enumerable.Range(0, 2).Select(i => ((axMapElement)seg[i]).Length));
            }

            var output = Import(new axMapDelimTextAdapter(), "a,b,c\n", axTransType.Txt, new axMapAdapterParams { Sep1 = ",", Sep2 = "LF" });
            for (int i = 0; i < 3; i++)
                inSeg[i].AddMapping(output[0][i].Id);
            // Fixed-width values keep their padding when written to delimited output, as in "1001
            // ,ACME      ,".
            Assert.Equal("1001 ,ACME      ,20240301\n1002 ,GLOBEX    ,20240302\n", Translate(TestUtil.TempDir(), data, input, output));
        }

        [Fact]
        public void ImportTextSampleGivesOneSegmentPerTagThatTranslates()
        {
            string data = "HDR,1001,ACME\nDTL,A1,5\nDTL,B2,7\n";
            // With RemoveDuplicates the two DTL lines give one segment. Without it (next line)
            // every line gives its own segment.
            var input = Import(new axMapImportTextAdapter(), data, axTransType.Txt, new axMapAdapterParams { Sep1 = ",", Sep2 = "LF", RemoveDuplicates = true });
            Assert.Equal(new[] { "HDR", "DTL", "DTL" }, Names(Import(new axMapImportTextAdapter(), data, axTransType.Txt, new axMapAdapterParams { Sep1 = ",", Sep2 = "LF" })));

            Assert.Equal(new[] { "HDR", "DTL" }, Names(input));
            axMapSegment dtl = Segment(input, 1);
            // The start tag is the tag plus the field delimiter, so the tag field is consumed and
            // DTL has only two elements.
            Assert.Equal(new[] { "DTL,", "\n" }, new[] { dtl.InternStartTag, dtl.InternEndTag1 });
            Assert.Equal(new[] { "Element 1", "Element 2" }, Names(dtl));
            Assert.Equal(new[] { ",", "" }, Enumerable.Range(0, 2).Select(i => ((axMapElement)dtl[i]).InternEndTag1));

            var output = Import(new axMapImportTextAdapter(), "H;x;y\nD;x;y\n", axTransType.Txt, new axMapAdapterParams { Sep1 = ";", Sep2 = "LF" });
            for (int s = 0; s < 2; s++)
                for (int i = 0; i < 2; i++)
                    input[s][i].AddMapping(output[s][i].Id);
            // The output sample's tags H and D replace HDR and DTL. Both DTL records are written
            // through the same mapped D segment.
            Assert.Equal("H;1001;ACME\nD;A1;5\nD;B2;7\n", Translate(TestUtil.TempDir(), data, input, output));
        }

        [Fact]
        public void X12SampleGivesSeparatorsFromIsaAndOneSegmentPerTag()
        {
            string x12 = "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240101*1200*U*00401*000000001*0*P*>~\n" +
                "GS*PO*SENDER*RECEIVER*20240101*1200*1*X*004010~\nST*850*0001~\nBEG*00*SA*PO1**20240101~\n" +
                "PO1*1*3*EA*9.5~\nPO1*2*5*EA*1.25~\nSE*5*0001~\nGE*1*1~\nIEA*1*000000001~\n";
            // No separators are passed, so every separator asserted below must come from the ISA
            // header.
            var root = Import(new axMapX12Adapter(), x12, axTransType.X12, new axMapAdapterParams { RemoveDuplicates = true });

            Assert.True(root.UseSep);
            // The segment terminator is the character after ISA's last field, "*" separates the
            // fields, and the sub-element separator is ISA's last field, ">".
            Assert.Equal(new[] { "~", "*", ">" }, new[] { root.InternSegmentSep, root.InternElementSep, root.InternSubElementSep });
            Assert.Equal(new[] { "ISA", "GS", "ST", "BEG", "PO1", "SE", "GE", "IEA" }, Names(root));
            Assert.Equal("BEG", Segment(root, 3).InternStartTag);
            // PO1 occurs twice but is one segment, because of RemoveDuplicates. BEG
            // "BEG*00*SA*PO1**..." counts 5 elements, because the empty field between the two
            // stars still counts.
            Assert.Equal(new[] { 16, 8, 2, 5, 4, 2, 2, 2 }, Enumerable.Range(0, 8).Select(i => root[i].ItemsCount));
            Assert.Equal("Element 5", root[3][4].Name);
        }

        [Fact]
        public void EdifactSampleGivesStandardSeparatorsAndSegments()
        {
            string edi = "UNB+UNOA:1+SENDER+RECEIVER+240101:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+220+PO1+9'" +
                "NAD+BY+123::9'LIN+1++4000862141404:EN'LIN+2++4000862141411:EN'UNT+6+1'UNZ+1+1'";
            // The sample has no UNA segment, so the asserted separators are the defaults the
            // adapter falls back to. Without RemoveDuplicates both LIN segments stay.
            var root = Import(new axMapEdifactAdapter(), edi, axTransType.Edifact, new axMapAdapterParams());

            Assert.True(root.UseSep);
            Assert.Equal(new[] { "'", "+", ":", "?" }, new[] { root.InternSegmentSep, root.InternElementSep, root.InternSubElementSep, root.InternEscapeCharacter });
            Assert.Equal(new[] { "UNB", "UNH", "BGM", "NAD", "LIN", "LIN", "UNT", "UNZ" }, Names(root));
            // A composite such as "UNOA:1" counts as one element, so UNB has 5.
            Assert.Equal(new[] { 5, 2, 3, 2, 3, 3, 2, 2 }, Enumerable.Range(0, 8).Select(i => root[i].ItemsCount));
        }

        [Fact]
        public void HL7SampleTakesTheFieldSeparatorAfterMsh()
        {
            string hl7 = "MSH|^~\\&|SENDAPP|SENDFAC|RECAPP|RECFAC|20240101120000||ADT^A01|MSG00001|P|2.3\r\n" +
                "PID|1||12345||DOE^JOHN||19700101|M\r\nPV1|1|I|WARD^1^2\r\n";
            // The separators are read from the MSH segment, whose field separator is the character
            // right after "MSH".
            var root = Import(new axMapHL7Adapter(), hl7, axTransType.HL7, new axMapAdapterParams());

            // "^~\\&" after MSH supplies the sub-element, second sub-element and escape
            // characters. The "\n" of each CRLF becomes the filter, with "\r" as the segment
            // separator.
            Assert.Equal(new[] { "\r", "|", "^", "~", "\\", "\n" },
                new[] { root.InternSegmentSep, root.InternElementSep, root.InternSubElementSep, root.InternSubElementSep2, root.InternEscapeCharacter, root.InternFilter });
            Assert.Equal(new[] { "MSH", "PID", "PV1" }, Names(root));
            // MSH counts 11 fields after its tag, including the encoding characters and one empty
            // field. PID counts 8, with its empty fields included.
            Assert.Equal(new[] { 11, 8, 3 }, Enumerable.Range(0, 3).Select(i => root[i].ItemsCount));
        }

        [Fact]
        public void XmlSampleNestsElementsAndTakesAttributesAsElements()
        {
            // Empty elements and a repeated element, as samples have them.
            string xml = "<?xml version=\"1.0\"?>\r\n<orders>\r\n  <order id=\"1\" date=\"2024-01-01\">\r\n" +
                "    <line sku=\"A\" qty=\"3\"/>\r\n    <line sku=\"B\" qty=\"5\"/>\r\n  </order>\r\n  <total>8</total>\r\n</orders>\r\n";
            // Assigned inside the task so the assertions below can read the import's result.
            axMapFileMsg root = null;
            // An element the reader does not leave would keep the import going forever.
            Assert.True(System.Threading.Tasks.Task.Run(() => root = Import(new axMapXMLAdapter(), xml, axTransType.Xml, new axMapAdapterParams { RemoveDuplicates = true })).Wait(30000));

            Assert.Equal(new[] { "orders" }, Names(root));
            axMapSegment orders = Segment(root, 0);
            Assert.Equal(new[] { "order", "total" }, Names(orders));
            axMapSegment order = Segment(orders, 0);
            // Attribute and child order is not checked, so the names are sorted before comparing.
            Assert.Equal(new[] { "date", "id", "line" }, Names(order).OrderBy(n => n));
            // Single passes only if the two line elements were merged into one segment.
            axMapSegment line = (axMapSegment)Enumerable.Range(0, order.ItemsCount).Select(i => order[i]).Single(o => o.Name == "line");
            Assert.Equal("line", line.InternStartTag);
            Assert.Equal(new[] { "qty", "sku" }, Names(line).OrderBy(n => n));
            // Attributes become elements, not segments, inside the segment of the element that
            // carries them.
            Assert.IsType<axMapElement>(line[0]);
        }

        [Fact]
        public void XsdSampleGivesSegmentsForElementsAndElementsForAttributes()
        {
            string xsd = "<?xml version=\"1.0\"?>\r\n<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n" +
                " <xs:element name=\"orders\"><xs:complexType><xs:sequence>\r\n" +
                "  <xs:element name=\"order\" maxOccurs=\"unbounded\"><xs:complexType><xs:sequence>\r\n" +
                "   <xs:element name=\"note\" type=\"xs:string\"/>\r\n" +
                "  </xs:sequence><xs:attribute name=\"id\" type=\"xs:string\"/></xs:complexType></xs:element>\r\n" +
                " </xs:sequence></xs:complexType></xs:element>\r\n</xs:schema>\r\n";
            // The schema is walked rather than an instance document. Nested xs:element
            // declarations become nested segments.
            var root = Import(new axMapXSDAdapter(), xsd, axTransType.Xml, new axMapAdapterParams());

            Assert.Equal(new[] { "orders" }, Names(root));
            axMapSegment order = Segment(Segment(root, 0), 0);
            Assert.Equal("order", order.InternStartTag);
            // The attribute id comes before the sequence child note, although it is declared after
            // it.
            Assert.Equal(new[] { "id", "note" }, Names(order));
            Assert.IsType<axMapElement>(order[0]);
            Assert.IsType<axMapSegment>(order[1]);

            // A recursive type (a node holding nodes) is not expanded again inside itself.
            string tree = "<?xml version=\"1.0\"?>\r\n<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\r\n" +
                " <xs:element name=\"tree\" type=\"node\"/>\r\n <xs:complexType name=\"node\"><xs:sequence>\r\n" +
                "  <xs:element name=\"node\" type=\"node\" minOccurs=\"0\" maxOccurs=\"unbounded\"/>\r\n" +
                " </xs:sequence><xs:attribute name=\"id\" type=\"xs:string\"/></xs:complexType>\r\n</xs:schema>\r\n";
            // The root element tree uses the named type node, which contains an element of that
            // same type.
            axMapSegment treeSeg = Segment(Import(new axMapXSDAdapter(), tree, axTransType.Xml, new axMapAdapterParams()), 0);
            Assert.Equal(new[] { "id", "node" }, Names(treeSeg));
            // The inner node holds only its attribute: the recursive child is not expanded a
            // second time.
            Assert.Equal(new[] { "id" }, Names(treeSeg[1]));
        }

        [Fact]
        public void AdaptersRefuseSamplesTheyCannotRead()
        {
            // Each sample goes to a file with a fresh GUID name, so samples in this test never
            // overwrite each other.
            string dir = TestUtil.TempDir();
            Func<string, string> file = text => { string f = Path.Combine(dir, Guid.NewGuid().ToString("N")); File.WriteAllText(f, text); return f; };
            var root = new axMapFileMsg(axSourceType.File, axTransType.X12);
            var param = new axMapAdapterParams { Sep1 = ",", Sep2 = "LF" };

            // A missing file throws FileNotFoundException instead of returning false.
            Assert.Throws<FileNotFoundException>(() => new axMapDelimTextAdapter().ImportMapObjects(Path.Combine(dir, "none.csv"), root, param));
            Assert.Throws<FileNotFoundException>(() => new axMapX12Adapter().ImportMapObjects(Path.Combine(dir, "none.x12"), root, param));

            // X12 without an ISA header: too short to hold one is false, otherwise refused.
            string noIsa = "GS*PO*SENDER*RECEIVER*20240101*1200*1*X*004010~\nST*850*0001~\nBEG*00*SA*PO1**20240101~\n";
            // The same X12 text gives false on its own and an exception once tripled, so the
            // result depends on the file's length.
            Assert.False(new axMapX12Adapter().ImportMapObjects(file(noIsa), root, param));
            Assert.Contains("ISA", Assert.Throws<axMapException>(() => new axMapX12Adapter().ImportMapObjects(file(noIsa + noIsa + noIsa), root, param)).Message);
            Assert.Contains("UNA or UNB", Assert.Throws<axMapException>(() => new axMapEdifactAdapter().ImportMapObjects(file(new string('X', 60) + "'"), root, param)).Message);
            // 120 characters with no MSH returns false rather than throwing.
            Assert.False(new axMapHL7Adapter().ImportMapObjects(file(new string('P', 120) + "\r"), root, param));
            Assert.Throws<axMapException>(() => new axMapXMLAdapter().ImportMapObjects(file("<a x=\"1\"/>"), root, param));
            // The same root went into every failed import above, and none of them added a child to
            // it.
            Assert.Equal(0, root.ItemsCount);

            // Empty separators are refused with a message that names which one is missing.
            Assert.Contains("field delimiter", Assert.Throws<axMapException>(() => new axMapDelimTextAdapter().ImportMapObjects(file("a,b\n"), root, new axMapAdapterParams { Sep1 = "", Sep2 = "LF" })).Message);
            Assert.Contains("record delimiter", Assert.Throws<axMapException>(() => new axMapDelimTextAdapter().ImportMapObjects(file("a,b\n"), root, new axMapAdapterParams { Sep1 = ",", Sep2 = "" })).Message);
        }
    }
}
