/*
 * Builds translation maps in memory with the small helpers below, saves each map into a fresh
 * temporary folder and starts xtranrun.exe there through TestUtil.Run, then checks the exit code,
 * the console text and the file the run wrote. Translate covers the common path: one input root
 * reading in.dat, one output root writing out.dat, and the missing-licence refusal. The program
 * writes its output before it refuses the licence, so each test can compare the output file even
 * though the process exits with a failure. Tests that rerun the program reuse their folder, so
 * earlier files stay in place between runs.
 */
using System;
using System.IO;
using axTrans.Map;
using Xunit;

namespace axTrans.Tests
{
    // xtranrun.exe as a user starts it: a map built with the library's API and saved with
    // axMapFile.Save, an input file, the output file it writes, then the licence refusal.
    public class XtranrunTests
    {
        /// <summary>
        /// Printed when no License= parameter is passed; with no licence given, every successful
        /// translation here ends with this text and the Failed exit code.
        /// </summary>
        const string NoLicence = "License= parameter is missing";
        const int Failed = 255; // exit code -1 as the process exit status

        /// <summary>
        /// Returns the concrete axMapFileMsg so Edi and NestedSegmentsLoopBasedOnAllParents can set
        /// separators and looping on it. Items are added in argument order, which is the order of
        /// the fields or segments in the data. The name joins the two enum names, e.g. "Input Txt".
        /// </summary>
        static axMapFileMsg Root(axRootType rootType, axTransType transType, string dataPath, params axMapObject[] items)
        {
            axMapFileMsg root = new axMapFileMsg(axSourceType.File, transType);
            root.Name = rootType + " " + transType;
            root.RootType = rootType;
            root.DataPath = dataPath;
            foreach (axMapObject item in items)
                root.Add(item);
            return root;
        }

        /// <summary>
        /// The end tags used here are written as "#" codes: the tests show "#10" ending records at
        /// a line feed and "#13#10" writing a carriage return and line feed.
        /// </summary>
        static axMapSegment Seg(string tag, string endTag, params axMapObject[] items)
        {
            axMapSegment segment = new axMapSegment(tag, tag);
            segment.EndTag = endTag;
            foreach (axMapObject item in items)
                segment.Add(item);
            return segment;
        }

        /// <summary>
        /// An empty start tag with "," as end tag makes a comma-delimited field; the last field of
        /// a record gets "" as end tag and is ended by the record's own end tag.
        /// </summary>
        static axMapElement Elem(string tag, string endTag)
        {
            axMapElement element = new axMapElement(tag);
            element.StartTag = tag;
            element.EndTag = endTag;
            return element;
        }

        /// <summary>
        /// Fixed fields are read by character count: with Fixed(4) then Fixed(6), the record
        /// "1001ACME  " yields "1001" and "ACME  ". The name comes from the length, so two fields
        /// of the same length share a name.
        /// </summary>
        static axMapElement Fixed(int length)
        {
            axMapElement element = new axMapElement("Field" + length);
            element.FixedLength = true;
            element.Length = length;
            return element;
        }

        /// <summary>
        /// The mapping is stored on the source object and points at the target's Id, so values flow
        /// from 'from' into 'to' during translation; one source may be mapped to several targets.
        /// </summary>
        static void Map(axMapObject from, axMapObject to)
        {
            from.AddMapping(to.Id);
        }

        // Saves the map as map.xmp in dir, writes the input file and runs xtranrun on the map.
        static int Xtranrun(string dir, axMap map, string input, string inputText, out string stdout, params string[] args)
        {
            // Saving overwrites map.xmp on every call, so a rerun in the same folder always uses
            // the latest map.
            axMapFile.Save(Path.Combine(dir, "map.xmp"), map);
            // A null input name writes nothing, so a rerun can use input files left by an earlier
            // call or written by the test itself.
            if (input != null)
                File.WriteAllText(Path.Combine(dir, input), inputText);
            // xtranrun's Run reads args[0] as the map file and later entries as parameters, so the
            // map name must come first.
            string[] all = new string[args.Length + 1];
            all[0] = "map.xmp";
            args.CopyTo(all, 1);
            return TestUtil.Run("xtranrun.exe", dir, out stdout, all);
        }

        static string Translate(axMapRoot input, axMapRoot output, string inputText)
        {
            axMap map = new axMap();
            map.Add(input);
            map.Add(output);
            string dir = TestUtil.TempDir();
            string stdout;
            // TestUtil.Run appends standard error to standard output, so the licence message is
            // found whichever stream carries it.
            Assert.Equal(Failed, Xtranrun(dir, map, "in.dat", inputText, out stdout));
            Assert.Contains(NoLicence, stdout);
            // Output roots passed to Translate must write to .\out.dat, as this path is fixed.
            return File.ReadAllText(Path.Combine(dir, "out.dat"));
        }

        [Fact]
        public void DelimitedTextInAndOut()
        {
            axMapElement number = Elem("", ","), date = Elem("", ","), name = Elem("", "");
            axMapElement outName = Elem("", ";"), outNumber = Elem("", ";"), outDate = Elem("", "");
            // Input fields are number, date, name; the output order is name, number, date, so each
            // value reaches its target through the mappings and not by position.
            axMapRoot input = Root(axRootType.Input, axTransType.Txt, @".\in.dat", Seg("", "#10", number, date, name));
            axMapRoot output = Root(axRootType.Output, axTransType.Txt, @".\out.dat", Seg("", "#13#10", outName, outNumber, outDate));
            Map(number, outNumber); Map(date, outDate); Map(name, outName);
            Assert.Equal("ACME;1001;20240301\r\nGLOBEX;1002;20240302\r\n",
                Translate(input, output, "1001,20240301,ACME\n1002,20240302,GLOBEX\n"));
        }

        [Fact]
        public void CrLfRecordsReadWithoutStrayCharactersOrExtraRecords()
        {
            // The record itself is mapped, so its value starts each output record and an extra
            // (empty) record would be written too.
            axMapElement number = Elem("", ","), name = Elem("", "");
            axMapElement outName = Elem("|", ";"), outNumber = Elem("", "");
            axMapSegment record = Seg("", "#13#10", number, name), outRecord = Seg("", "#10", outName, outNumber);
            axMapRoot input = Root(axRootType.Input, axTransType.Txt, @".\in.dat", record);
            axMapRoot output = Root(axRootType.Output, axTransType.Txt, @".\out.dat", outRecord);
            Map(record, outRecord); Map(number, outNumber); Map(name, outName);
            // Trace of the first record: the record value "1001,ACME" is written first, then
            // outName's start tag "|", "ACME", its end tag ";", then "1001" and the "#10" line
            // feed.
            Assert.Equal("1001,ACME|ACME;1001\n1002,GLOBEX|GLOBEX;1002\n", Translate(input, output, "1001,ACME\r\n1002,GLOBEX\r\n"));
        }

        [Fact]
        public void RecordWithoutFieldsIsWrittenTagValueTerminator()
        {
            // The whole input record goes to an output record without fields; the next record must
            // not close it a second time.
            axMapElement number = Elem("", ","), name = Elem("", ""), outName = Elem("", "");
            // An output segment with no fields is written as its tag, the whole mapped record
            // value and its end tag, giving "R:1001,ACME" and a line feed.
            axMapSegment record = Seg("", "#10", number, name), outRecord = Seg("R:", "#10");
            axMapRoot input = Root(axRootType.Input, axTransType.Txt, @".\in.dat", record);
            axMapRoot output = Root(axRootType.Output, axTransType.Txt, @".\out.dat", outRecord, Seg("T:", "#10", outName));
            Map(record, outRecord); Map(name, outName);
            Assert.Equal("R:1001,ACME\nT:ACME\n", Translate(input, output, "1001,ACME\n"));
        }

        [Fact]
        public void TagsWithHashAndPartialEndTagsInText()
        {
            // "##" is a literal '#' and a lone '#' at the end of a tag is taken as it is; an end tag
            // right after its own first character (a value ending in '<') is still found.
            axMapElement number = Elem("", "##"), op = Elem("<op>", "</op>"), value = Elem("<v>", "#");
            // The value "5<" in the input shows that the '<' right before "</v>" stays part of the
            // value.
            value.LoopEndTag = "</v>";
            axMapElement outNumber = Elem("", ";"), outOp = Elem("", ";"), outValue = Elem("", "");
            axMapRoot input = Root(axRootType.Input, axTransType.Txt, @".\in.dat", Seg("", "#10", number, op, value));
            axMapRoot output = Root(axRootType.Output, axTransType.Txt, @".\out.dat", Seg("", "#10", outNumber, outOp, outValue));
            Map(number, outNumber); Map(op, outOp); Map(value, outValue);
            // Trace: "1001" ends at "#", then "<" between "<op>" and "</op>", then "5<" before
            // "</v>".
            Assert.Equal("1001;<;5<\n", Translate(input, output, "1001#<op><</op><v>5<</v>\n"));
        }

        [Fact]
        public void FixedWidthTextInAndOut()
        {
            axMapElement number = Fixed(4), name = Fixed(6);
            axMapElement outName = Fixed(8), outNumber = Fixed(6);
            // Right padding puts spaces after the name, so "ACME" becomes "ACME    " at eight
            // characters.
            outName.PadType = axPadType.Right;
            // The expected text shows the zeros going in front: "1001" becomes "001001" at six
            // characters.
            outNumber.PadCharacter = "0";
            axMapSegment record = Seg("", "", number, name);
            record.FixedLength = true;
            // The record length equals the two field lengths, 4 + 6, so the input needs no record
            // separator: "1001ACME  1002GLOBEX" splits into two records of ten characters.
            record.Length = 10;
            axMapRoot input = Root(axRootType.Input, axTransType.Txt, @".\in.dat", record);
            axMapRoot output = Root(axRootType.Output, axTransType.Txt, @".\out.dat", Seg("", "#10", outName, outNumber));
            Map(number, outNumber); Map(name, outName);
            Assert.Equal("ACME    001001\nGLOBEX  001002\n", Translate(input, output, "1001ACME  1002GLOBEX"));
        }

        /// <summary>
        /// Put before every X12 input here, since X12 input roots set no separators; by the X12
        /// standard this header fixes '*' as element separator and '~' as segment terminator.
        /// </summary>
        const string Isa = "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240301*1200*U*00401*000000001*0*P*>~";

        /// <summary>
        /// Only output roots get separators from this helper; "~#10" writes '~' and then a line
        /// feed after each segment, as the X12 expectation shows.
        /// </summary>
        static axMapFileMsg Edi(axRootType rootType, axTransType transType, string dataPath, string segmentSep, string elementSep, params axMapObject[] items)
        {
            axMapFileMsg root = Root(rootType, transType, dataPath, items);
            root.SegmentSep = segmentSep;
            root.ElementSep = elementSep;
            root.SubElementSep = ":";
            return root;
        }

        [Fact]
        public void X12InAndOut()
        {
            // purpose and code are placeholders so that number and name land on the second element
            // of BEG and N1.
            axMapElement purpose = Elem("", ""), number = Elem("", ""), code = Elem("", ""), name = Elem("", "");
            axMapElement outNumber = Elem("", ""), outName = Elem("", "");
            axMapRoot input = Root(axRootType.Input, axTransType.X12, @".\in.dat",
                Seg("ISA", ""), Seg("BEG", "", purpose, number, Seg("N1", "", code, name)));
            axMapRoot output = Edi(axRootType.Output, axTransType.X12, @".\out.dat", "~#10", "*", Seg("ORD", "", outNumber, outName));
            Map(number, outNumber); Map(name, outName);
            // One ORD segment is written for each BEG; N1 is nested under BEG, so each name stays
            // with its own order number.
            Assert.Equal("ORD*1001*ACME~\nORD*1002*GLOBEX~\n",
                Translate(input, output, Isa + "BEG*00*1001~N1*BY*ACME~BEG*00*1002~N1*BY*GLOBEX~"));
        }

        [Fact]
        public void EdifactInAndOutWithSubElements()
        {
            // docName takes "220" from BGM, leaving "1001" for number.
            axMapElement docName = Elem("", ""), number = Elem("", ""), period = Elem("", "");
            axMapElement outNumber = Elem("", ""), outDate = Elem("", ""), outParts = Elem("", "");
            axMapRoot input = Root(axRootType.Input, axTransType.Edifact, @".\in.dat",
                Seg("UNB", ""), Seg("UNH", ""), Seg("BGM", "", docName, number), Seg("DTM", "", period), Seg("UNT", ""), Seg("UNZ", ""));
            axMapRoot output = Edi(axRootType.Output, axTransType.Edifact, @".\out.dat", "'", "+", Seg("ORD", "", outNumber, outDate, outParts));
            Map(number, outNumber);
            // The second argument picks a component of the source counted from 1, so component 2
            // of "137:20240301:102" is the middle value; 0 as the third argument writes the whole
            // target.
            period.AddMapping(outDate.Id, 2, 0);
            // Parts 1 and 3 of a composite: separators only between parts, part 2 kept empty.
            number.AddMapping(outParts.Id, 0, 1);
            // The expected "1001::20240301" shows component 2 written empty between components 1
            // and 3.
            period.AddMapping(outParts.Id, 2, 3);
            Assert.Equal("ORD+1001+20240301+1001::20240301'",
                Translate(input, output, "UNB+UNOA:1+SENDER+RECEIVER+240301:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+220+1001+9'DTM+137:20240301:102'UNT+4+1'UNZ+1+1'"));
        }

        [Fact]
        public void EdifactReleaseCharacterKeepsSeparatorsAsData()
        {
            // "?+" in a middle element; "??" before a ':' in a composite, before a '+' and before the segment's end.
            axMapElement docName = Elem("", ""), number = Elem("", ""), period = Elem("", ""), text = Elem("", ""), text2 = Elem("", "");
            axMapElement outDoc = Elem("", ""), outNumber = Elem("", ""), outPart = Elem("", ""), outText = Elem("", ""), outText2 = Elem("", "");
            axMapRoot input = Root(axRootType.Input, axTransType.Edifact, @".\in.dat",
                Seg("UNB", ""), Seg("UNH", ""), Seg("BGM", "", docName, number), Seg("DTM", "", period), Seg("FTX", "", text, text2), Seg("UNT", ""), Seg("UNZ", ""));
            // The output element separator is '|', so the '+' kept from "2?+20" appears as plain
            // data in the expected text.
            axMapRoot output = Edi(axRootType.Output, axTransType.Edifact, @".\out.dat", "'", "|", Seg("ORD", "", outDoc, outNumber, outPart, outText, outText2));
            Map(docName, outDoc); Map(number, outNumber);
            period.AddMapping(outPart.Id, 2, 0);
            text.AddMapping(outText.Id, 1, 0);
            text2.AddMapping(outText2.Id, 1, 0);
            // Trace: "2?+20" gives "2+20"; component 2 of "137:A??:B:102" gives "A?"; "OK??" and
            // "WHY??" give "OK?" and "WHY?".
            Assert.Equal("ORD|2+20|1001|A?|OK?|WHY?'",
                Translate(input, output, "UNB+UNOA:1+S+R+240301:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+2?+20+1001'DTM+137:A??:B:102'FTX+OK??+WHY??'UNT+5+1'UNZ+1+1'"));
        }

        [Fact]
        public void TrailerCountsLeaveOutEnvelopesAndStartAgainForEachInputFile()
        {
            // A group per input file: UNG and UNE are envelopes, the UNT count takes in UNH and UNT.
            axMapElement number = Elem("", ""), group = Elem("", ""), outNumber = Elem("", ""), count = Elem("", ""), groupEnd = Elem("", "");
            // The wildcard matches both in1.dat and in2.dat, each read as its own input file.
            axMapRoot input = Root(axRootType.Input, axTransType.Txt, @".\in*.dat", Seg("", "#10", number));
            axMapRoot output = Edi(axRootType.Output, axTransType.Edifact, @".\out.dat", "'", "+",
                Seg("UNG", "", group), Seg("UNH", "", outNumber), Seg("UNT", "", count), Seg("UNE", "", groupEnd));
            // One input value feeds all four output elements; for count the special function below
            // puts a segment count in place of the mapped value.
            Map(number, group); Map(number, outNumber); Map(number, count); Map(number, groupEnd);
            count.SpecialFunction = axSpecialFunction.ProduceMultipleUNTCount;
            // Appending keeps the first file's output when the second file is processed.
            output.SpecialInstruction = axSpecialInstruction.AppendToFile;
            axMap map = new axMap();
            map.Add(input);
            map.Add(output);
            string dir = TestUtil.TempDir(), stdout;
            File.WriteAllText(Path.Combine(dir, "in2.dat"), "1002\n");
            Assert.Equal(Failed, Xtranrun(dir, map, "in1.dat", "1001\n", out stdout));
            string text = File.ReadAllText(Path.Combine(dir, "out.dat"));
            // Each group "UNG+1001'UNH+1001'UNT+2'UNE+1001'" is 9 + 9 + 6 + 9 = 33 characters, so
            // 66 means exactly two groups with nothing else.
            Assert.Equal(66, text.Length);
            // Contains checks each group without fixing which input file is processed first; UNT+2
            // in the second group shows the count starting again.
            Assert.Contains("UNG+1001'UNH+1001'UNT+2'UNE+1001'", text);
            Assert.Contains("UNG+1002'UNH+1002'UNT+2'UNE+1002'", text);
        }

        [Fact]
        public void HL7InAndOut()
        {
            axMapElement setId = Elem("", ""), patientId = Elem("", ""), altId = Elem("", ""), name = Elem("", "");
            axMapElement outId = Elem("", ""), outName = Elem("", "");
            axMapRoot input = Root(axRootType.Input, axTransType.HL7, @".\in.dat",
                Seg("MSH", ""), Seg("PID", "", setId, patientId, altId, name));
            axMapRoot output = Edi(axRootType.Output, axTransType.HL7, @".\out.dat", "#13", "|", Seg("PID", "", outId, outName));
            Map(patientId, outId); Map(name, outName);
            // The '^' between components is kept as data in the single mapped value, and "#13"
            // ends the segment with a carriage return.
            Assert.Equal("PID|12345|DOE^JOHN\r",
                Translate(input, output, "MSH|^~\\&|SEND|FAC|RCV|FAC|20240301||ADT^A01|1|P|2.3\rPID|1|12345||DOE^JOHN\r"));
        }

        [Fact]
        public void XmlInAndOut()
        {
            // In XML roots the start tag names an attribute of the enclosing element, so number
            // and name read the attributes of each Order.
            axMapElement number = Elem("number", ""), name = Elem("name", "");
            axMapElement outId = Elem("id", ""), outCustomer = Elem("customer", "");
            axMapRoot input = Root(axRootType.Input, axTransType.Xml, @".\in.dat",
                Seg("Orders", "", Seg("Order", "", number, name)));
            axMapRoot output = Root(axRootType.Output, axTransType.Xml, @".\out.dat", Seg("Purchase", "", outId, outCustomer));
            Map(number, outId); Map(name, outCustomer);
            // "A&amp;B" is read as "A&B" and escaped again on output; each Purchase element is
            // followed by a carriage return and line feed.
            Assert.Equal("<Purchase id='1001' customer='A&amp;B'></Purchase>\r\n<Purchase id='1002' customer='GLOBEX'></Purchase>\r\n",
                Translate(input, output, "<Orders><Order number='1001' name='A&amp;B'/><Order number='1002' name='GLOBEX'/></Orders>"));
        }

        [Fact]
        public void NestedSegmentsLoopBasedOnAllParents()
        {
            axMapElement number = Elem("", ""), name = Elem("", "");
            axMapElement outNumber = Elem("", ""), outName = Elem("", "");
            axMapRoot input = Root(axRootType.Input, axTransType.X12, @".\in.dat",
                Seg("ISA", ""), Seg("BEG", "", number, Seg("N1", "", name)));
            axMapFileMsg output = Edi(axRootType.Output, axTransType.X12, @".\out.dat", "~", "*", Seg("BEG", "", outNumber, Seg("N1", "", outName)));
            // With this looping the two N1 values of the first order are written under its BEG,
            // and the third under the second BEG.
            output.Looping = axLoopingType.BasedOnAllParents;
            Map(number, outNumber); Map(name, outName);
            Assert.Equal("BEG*1001~N1*ACME~N1*ACME2~BEG*1002~N1*GLOBEX~",
                Translate(input, output, Isa + "BEG*1001~N1*ACME~N1*ACME2~BEG*1002~N1*GLOBEX~"));
        }

        [Fact]
        public void XmlSegmentTextIsWrittenOnlyWhereItIsGiven()
        {
            axMapElement number = Elem("", ","), note = Elem("", "");
            axMapElement outId = Elem("id", "");
            axMapSegment purchase = Seg("Purchase", "", outId);
            axMapRoot input = Root(axRootType.Input, axTransType.Txt, @".\in.dat", Seg("", "#10", number, note));
            axMapRoot output = Root(axRootType.Output, axTransType.Xml, @".\out.dat", purchase);
            // Mapping a field to the segment itself writes the value as the element's text
            // content.
            Map(number, outId); Map(note, purchase);
            // "1002" has no comma, so number ends at the line end and note stays empty; the second
            // element is written with no text.
            Assert.Equal("<Purchase id='1001'>NOTE</Purchase>\r\n<Purchase id='1002'></Purchase>\r\n",
                Translate(input, output, "1001,NOTE\n1002\n"));
        }

        // The example's map: a delimited order file to X12, with a mapping per field.
        static axMap OrdersToX12(string inputPath, string outputPath, out axMapElement outName)
        {
            // outName is returned through the out parameter so tests can address its Id in "ID:"
            // parameters.
            axMapElement number = Elem("", ","), name = Elem("", "");
            axMapElement outNumber = Elem("", "");
            outName = Elem("", "");
            axMap map = new axMap();
            map.Add(Root(axRootType.Input, axTransType.Txt, inputPath, Seg("", "#10", number, name)));
            map.Add(Edi(axRootType.Output, axTransType.X12, outputPath, "~", "*", Seg("BEG", "", outNumber, Seg("N1", "", outName))));
            Map(number, outNumber); Map(name, outName);
            return map;
        }

        const string Orders = "1001,ACME\n";
        const string OrdersX12 = "BEG*1001~N1*ACME~";

        [Fact]
        public void LicenceIsRefusedAfterTheOutputIsWritten()
        {
            axMapElement outName;
            // A license key is given, so the refusal differs from NoLicence.
            axMap map = OrdersToX12(@".\in.dat", @".\out.dat", out outName);
            string dir = TestUtil.TempDir(), stdout;
            Assert.Equal(Failed, Xtranrun(dir, map, "in.dat", Orders, out stdout, "License=12345678"));
            Assert.Contains("Product is not licensed", stdout);
            // "Completed" is printed only after the output stage returns, so its absence shows the
            // run ended with an error.
            Assert.DoesNotContain("Completed", stdout);
            // The output file is still complete despite the refusal.
            Assert.Equal(OrdersX12, File.ReadAllText(Path.Combine(dir, "out.dat")));
        }

        [Fact]
        public void InputAndOutputParametersOverrideDataPaths()
        {
            axMapElement outName;
            // Both data paths are plain names, not files; the run fails unless parameters of those
            // names supply real paths.
            axMap map = OrdersToX12("ORDERS", "PURCHASES", out outName);
            string dir = TestUtil.TempDir(), stdout;
            File.WriteAllText(Path.Combine(dir, "other.txt"), "1002,GLOBEX\n");
            // A name used as a data path is replaced by the parameter of that name.
            Assert.Equal(Failed, Xtranrun(dir, map, "orders.txt", Orders, out stdout, @"ORDERS=.\orders.txt", @"PURCHASES=.\orders.x12"));
            Assert.Equal(OrdersX12, File.ReadAllText(Path.Combine(dir, "orders.x12")));
            // Input= and Output= come before it; %#n% in a path is the first value of map object n.
            Assert.Equal(Failed, Xtranrun(dir, map, null, null, out stdout, @"ORDERS=.\orders.txt", @"Input=.\other.txt", @"Output=.\other_%#" + map[0][0][0].Id + "%.x12"));
            Assert.Equal("BEG*1002~N1*GLOBEX~", File.ReadAllText(Path.Combine(dir, "other_1002.x12")));
        }

        [Fact]
        public void IdParameterSetsAPropertyOfAMapObject()
        {
            axMapElement outName;
            axMap map = OrdersToX12(@".\in.dat", @".\out.dat", out outName);
            string dir = TestUtil.TempDir(), stdout;
            // Run's own loop skips "ID:" arguments, but they reach axCommandLineParser through the
            // full argument list; the output shows the name replaced by BUYER.
            Assert.Equal(Failed, Xtranrun(dir, map, "in.dat", Orders, out stdout, "ID:" + outName.Id + ".Format==value(BUYER)"));
            Assert.Contains(NoLicence, stdout);
            Assert.Equal("BEG*1001~N1*BUYER~", File.ReadAllText(Path.Combine(dir, "out.dat")));

            // An unknown Id fails the whole run with the message below.
            Assert.Equal(Failed, Xtranrun(dir, map, null, null, out stdout, "ID:99999.Format=x"));
            Assert.Contains("Unable to find object with Id = 99999", stdout);
            // A property the object does not have is refused naming the Id.
            Assert.Equal(Failed, Xtranrun(dir, map, null, null, out stdout, "ID:" + outName.Id + ".Formt=x"));
            Assert.Contains("Error. Unable to accept parameter passed to Id = " + outName.Id, stdout);

            // Both map formats keep the ids and the input root's trim and case.
            map[0].TrimSpaces = axTrimSpaces.LeftAndRight;
            // Both settings go on the input root, so " acme " is read as "ACME" before the Format
            // parameter acts.
            map[0].ChangeCase = axChangeCase.AllUpperCase;
            axMapFile.Save(Path.Combine(dir, "map.xmp"), map);
            using (var f = File.Create(Path.Combine(dir, "custom.xmp")))
                new axBinaryFormatter().Serialize(f, map);
            File.WriteAllText(Path.Combine(dir, "in.dat"), "1001, acme \n");
            foreach (string file in new[] { "map.xmp", "custom.xmp" })
            {
                // Deleting out.dat first means a file left by the earlier run cannot make the
                // check pass.
                File.Delete(Path.Combine(dir, "out.dat"));
                Assert.Equal(Failed, TestUtil.Run("xtranrun.exe", dir, out stdout, file, "ID:" + outName.Id + ".Format==replace(M;m)"));
                // Trace: " acme " is trimmed and upper-cased to "ACME", then replace(M;m) gives
                // "ACmE".
                Assert.Equal("BEG*1001~N1*ACmE~", File.ReadAllText(Path.Combine(dir, "out.dat")));
            }
        }

        [Fact]
        public void RunFailsWithoutMapOrOnBadMap()
        {
            string dir = TestUtil.TempDir(), stdout;
            // With no arguments Run prints its usage text and returns -1 before any map is loaded.
            Assert.Equal(Failed, TestUtil.Run("xtranrun.exe", dir, out stdout));
            Assert.Contains("Parameter is missing. Map file should be the first parameter", stdout);

            File.WriteAllText(Path.Combine(dir, "text.xmp"), "not a map");
            // A file that is not a map and a file that does not exist both fail on load with the
            // same message.
            foreach (string file in new[] { "text.xmp", "missing.xmp" })
            {
                Assert.Equal(Failed, TestUtil.Run("xtranrun.exe", dir, out stdout, file));
                Assert.Contains("Error. Unable to load data. Unrecognized file format", stdout);
            }
        }
    }
}
