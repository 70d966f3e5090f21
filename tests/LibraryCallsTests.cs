/*
 * Exercises library calls outside a translation run: IDF frame reads, text and XML documentation,
 * input detection, editing a map, the options file, and report items passed to listeners.
 * TwoRootMap builds a fixed input and output pair by hand, with start and end tags that decide how
 * text is split and written. Find looks objects up by name so a test can keep references across
 * edits. Tests that run a map write in.txt first, then use TestUtil.RunJob and read out.txt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using axTrans.Core;
using axTrans.Detect;
using axTrans.Doc;
using axTrans.Exceptions;
using axTrans.Map;
using bradato.epreport;
using Xunit;

namespace axTrans.Tests
{
    // The library calls the map editor made: documentation, input detection, map editing, the
    // options file and run reports.
    public class LibraryCallsTests
    {
        // A text input root "In" (segment REC: elements Code, Qty) mapped to a text output root "Out"
        // (segment OUT: elements ItemCode, Quantity): Code -> ItemCode, Qty -> Quantity.
        private static axMap TwoRootMap(string dir)
        {
            var map = new axMap();
            var input = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            input.Name = "In";
            input.RootType = axRootType.Input;
            input.DataPath = dir + "\\in.txt";
            // The record ends where the input has \r\n, as the run tests' data shows.
            var rec = new axMapSegment("REC", "R|");
            rec.EndTag = "#13#10";
            var a = new axMapElement("Code");
            // Code ends at '|' and Qty has no end tag, so it runs to the record's end; R|1|2\r\n
            // reads as Code 1 and Qty 2.
            a.EndTag = "|";
            var b = new axMapElement("Qty");
            rec.Add(a);
            rec.Add(b);
            input.Add(rec);

            var output = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            output.Name = "Out";
            output.RootType = axRootType.Output;
            output.DataPath = dir + "\\out.txt";
            var outSeg = new axMapSegment("OUT", "O:");
            outSeg.EndTag = "#13#10";
            var x = new axMapElement("ItemCode");
            x.EndTag = ";";
            var y = new axMapElement("Quantity");
            outSeg.Add(x);
            outSeg.Add(y);
            output.Add(outSeg);

            // Links are held by the input elements and name the output elements' ids.
            a.AddMapping(x.Id);
            b.AddMapping(y.Id);
            map.Add(input);
            map.Add(output);
            return map;
        }

        private static axMapObject Find(axMap map, string name)
        {
            // Returns the first root or object under a root whose name matches, or null. Tests
            // find elements that sit inside segments, so they rely on the root's enumeration
            // reaching them.
            foreach (axMapRoot root in map)
            {
                if (root.Name == name) return root;
                foreach (axMapObject obj in root)
                    if (obj.Name == name) return obj;
            }
            return null;
        }

        [Fact]
        public void IdfFrameGivesItsItemsAgainAfterReset()
        {
            var frame = new axIDFFrame(new axMapFileMsg(axSourceType.File, axTransType.Txt));
            var elem = new axMapElement("E");
            // Both values are stored under the same element id; Next returns them in the order
            // added.
            frame.Add(elem.Id, "a", 0, 0);
            frame.Add(elem.Id, "b", 1, 0);
            Assert.Equal("a", frame.Next(elem, elem.Id, false));
            Assert.Equal("b", frame.Next(elem, elem.Id, false));
            // After the last value Next returns null instead of wrapping round.
            Assert.Null(frame.Next(elem, elem.Id, false));
            frame.Reset();
            // After Reset, reading starts again from the first value.
            Assert.Equal("a", frame.Next(elem, elem.Id, false));
        }

        [Fact]
        public void DocumentationNamesRootsObjectsAndMappings()
        {
            string dir = TestUtil.TempDir();
            axMap map = TwoRootMap(dir);
            string file = Path.Combine(dir, "map.txt");
            new axDocGenerator().Generate(map, new axDocTextFormatter(), file);
            string doc = File.ReadAllText(file);

            // The ids are read from the built map, because the expected documentation lines quote
            // them.
            int a = Find(map, "Code").Id, x = Find(map, "ItemCode").Id;
            Assert.Contains("Root: In, TranslationType: Text, Side: Input", doc);
            Assert.Contains("Root: Out, TranslationType: Text, Side: Output", doc);
            Assert.Contains("Index: " + a + ", Name: Code, MappedTo: " + x + "|ItemCode", doc);
            Assert.Contains("Index: " + x + ", Name: ItemCode, MappedFrom: " + a + "|Code", doc);
            Assert.Contains("Name: REC", doc);
            Assert.Contains("Name: OUT", doc);
            // all input roots come before the outputs
            Assert.True(doc.IndexOf("Root: In,") < doc.IndexOf("Root: Out,"));

            // The XML documentation is one XML document; an error reaches the caller.
            new axDocGenerator().Generate(map, new axDocXMLFormatter(), Path.Combine(dir, "map.xml"));
            // Loading the whole file as one XDocument checks it is a single well-formed document
            // with root element Map.
            Assert.Equal("Map", System.Xml.Linq.XDocument.Load(Path.Combine(dir, "map.xml")).Root.Name.LocalName);
            // The folder does not exist; the exception from creating the file is not caught by the
            // generator.
            Assert.Throws<DirectoryNotFoundException>(() => new axDocGenerator().Generate(map, new axDocTextFormatter(), Path.Combine(dir, "none", "map.txt")));
        }

        [Fact]
        public void DetectorsKnowTheirKindAndRefuseOthers()
        {
            // The detector reports the separators it finds in the ISA header (element *, component
            // >, segment ~) inside MsgVersion and takes the message from ST.
            string isa = "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240305*1200*U*00401*000000001*0*P*>~";
            string x12 = isa + "GS*PO*S*R*20240305*1200*1*X*004010~ST*850*0001~BEG*00*SA*1~SE*3*0001~";
            // The EDIFACT message name comes from the UNH segment: ORDERS.
            string edifact = "UNA:+.? 'UNB+UNOA:1+S+R+240305:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+220+1'";
            string xml = "<?xml version=\"1.0\"?><Order id=\"1\"><Line>a</Line></Order>";
            // The last row has fewer fields than the others and is still accepted as CSV with
            // separator ';'.
            string csv = "a;b;c\r\nd;e;f\r\ng;h\r\n";
            // A line with no separator is not recognised by any detector here.
            string text = "plain words only\r\n";

            axDetectInfo info = new axX12InputDetector().Detect(x12);
            Assert.Equal(axTransType.X12, info.TransType);
            Assert.Equal("850", info.Message);
            Assert.Contains("[*]", info.MsgVersion);
            Assert.Contains("[>]", info.MsgVersion);
            Assert.Contains("[~]", info.MsgVersion);
            Assert.Null(new axX12InputDetector().Detect(edifact));

            info = new axEdifactInputDetector().Detect(edifact);
            Assert.Equal(axTransType.Edifact, info.TransType);
            Assert.Equal("ORDERS", info.Message);
            Assert.Null(new axEdifactInputDetector().Detect(x12));

            info = new axXMLInputDetector().Detect(xml);
            Assert.Equal(axTransType.Xml, info.TransType);
            Assert.Equal("Order", info.Message);
            Assert.Null(new axXMLInputDetector().Detect(csv));

            info = new axCSVInputDetector().Detect(csv);
            Assert.Equal(axTransType.Txt, info.TransType);
            Assert.Contains("[;]", info.MsgVersion);
            Assert.Null(new axCSVInputDetector().Detect(text));

            // DetectInfo reads the start of a file and asks the detectors in turn
            string dir = TestUtil.TempDir();
            // Each sample text is written to the same file in turn and must be recognised by its
            // kind.
            var expected = new Dictionary<string, axTransType> {
                { x12, axTransType.X12 }, { edifact, axTransType.Edifact }, { xml, axTransType.Xml }, { csv, axTransType.Txt } };
            foreach (var sample in expected)
            {
                string file = Path.Combine(dir, "sample.dat");
                File.WriteAllText(file, sample.Key);
                Assert.Equal(sample.Value, axInputDetector.DetectInfo(file).TransType);
            }
            File.WriteAllText(Path.Combine(dir, "sample.dat"), text);
            Assert.Null(axInputDetector.DetectInfo(Path.Combine(dir, "sample.dat")));
        }

        [Fact]
        public void CopyPasteKeepsMappingsAndSwapTurnsRootsAround()
        {
            axMap map = TwoRootMap(TestUtil.TempDir());
            axMapObject outSeg = Find(map, "OUT");
            axMapObject a = Find(map, "Code"), x = Find(map, "ItemCode");

            // copy the output segment and paste it into the output root: a new OUT with new ids,
            // mapped from the same input elements
            map.Copy(outSeg, false);
            map.PasteInto(map[1], false, true);   // the other tree: refused
            Assert.Equal(1, map[1].ItemsCount);
            map.PasteInto(map[1], false, false);
            Assert.Equal(2, map[1].ItemsCount);
            // The pasted segment is appended after the original, as the root's second item.
            axMapObject pasted = map[1][1];
            Assert.Equal("OUT", pasted.Name);
            Assert.NotEqual(outSeg.Id, pasted.Id);
            Assert.NotEqual(x.Id, pasted[0].Id);
            Assert.True(a.IsMappedTo(x.Id));
            Assert.True(a.IsMappedTo(pasted[0].Id));
            // The copy has exactly one source: the input element that was linked to the original.
            Assert.Same(a, Assert.Single(map.FindMappedFrom(pasted[0])));

            // a second copy (the overloads without a tree side) takes along only its own links
            axMapObject b = Find(map, "Qty"), y = Find(map, "Quantity");
            map.Copy(y);
            map.PasteInto(pasted, false);
            Assert.Equal(3, pasted.ItemsCount);
            // a still links only to x and the first pasted element; the new copy of Quantity
            // brings only the link from Qty.
            Assert.Equal(2, map.FindMappedTo(a).Count);
            // The links from Qty are listed in the order the targets were made: original, first
            // copy, second copy.
            Assert.Equal(new[] { y, pasted[1], pasted[2] }, map.FindMappedTo(b).ToArray());

            // map/unmap toggles one link
            Assert.False(map.MapUnmap(a, pasted[0]));
            Assert.False(a.IsMappedTo(pasted[0].Id));
            Assert.True(map.MapUnmap(a, pasted[0]));

            // cut removes the original and the links to it
            map.Cut(outSeg, false);
            // The root is left with only the pasted segment.
            Assert.Equal(1, map[1].ItemsCount);
            Assert.False(a.IsMappedTo(x.Id));
            Assert.True(a.IsMappedTo(pasted[0].Id));

            // matching pairs inputs with outputs by name part or by order
            map.RemoveMappings();
            var byName = (axObjectPair)Assert.Single(map.FindMatchByName(3, false, false));
            Assert.Same(a, byName.First);
            Assert.Same(pasted[0], byName.Second);
            var byType = map.FindMatchByType();
            // Matching by order gives one pair per input element here; the first pairs Code with
            // the pasted ItemCode.
            Assert.Equal(2, byType.Count);
            Assert.Same(a, ((axObjectPair)byType[0]).First);
            Assert.Same(pasted[0], ((axObjectPair)byType[0]).Second);

            map.MapUnmap(a, pasted[0]);
            map.SwapIO();
            Assert.Equal(axRootType.Output, map[0].RootType);
            Assert.Equal(axRootType.Input, map[1].RootType);
            // SwapIO swaps the root types and leaves a with no links.
            Assert.False(a.IsMapped());
        }

        [Fact]
        public void MovedObjectsKeepTheirPlaceAndMappingsInTheSavedMap()
        {
            string dir = TestUtil.TempDir();
            File.WriteAllText(Path.Combine(dir, "in.txt"), "R|1|2\r\n");
            axMap map = TwoRootMap(dir);
            axMapObject outSeg = Find(map, "OUT"), x = Find(map, "ItemCode");
            ((axMapElement)Find(map, "Quantity")).EndTag = ",";
            // ItemCode starts first, so MoveUp leaves it in place; the first MoveDown makes it
            // last and the second leaves it there.
            map.MoveUp(x, outSeg);      // first place: stays
            map.MoveDown(x, outSeg);
            map.MoveDown(x, outSeg);    // last place: stays
            // Moving root Out up puts it first, and moving the new first root up changes nothing.
            map.MoveUp(map[1], null);
            map.MoveUp(map[0], null);

            string mapFile = Path.Combine(dir, "moved.xmp");
            axMapFile.Save(mapFile, map);
            map = axMapFile.Load(mapFile);
            Assert.Equal("Out", map[0].Name);
            Assert.Equal("In", map[1].Name);
            Assert.Equal(new[] { "Quantity", "ItemCode" }, new[] { map[0][0][0].Name, map[0][0][1].Name });
            // After loading, map[1] is In; its Code is still linked to ItemCode, now the second
            // element of Out's segment.
            Assert.True(map[1][0][0].IsMappedTo(map[0][0][1].Id));

            TestUtil.RunJob(map);
            // Qty 2 is written first with ',' and Code 1 after it with ';', then the record end.
            Assert.Equal("O:2,1;\r\n", File.ReadAllText(Path.Combine(dir, "out.txt")));
        }

        [Fact]
        public void OptionsFileSavesAndLoadsListsAndTemplates()
        {
            string file = Path.Combine(TestUtil.TempDir(), "options.dat");
            var options = new axTranOptions();
            options.User = "user";
            options.LicenseKey = "stored-as-given";
            // With room for two entries, adding three keeps b.xmp and c.xmp, b.xmp at index 0, and
            // index 2 gives null.
            options.MaxMRUSize = 2;
            options.AddMRUList("a.xmp");
            options.AddMRUList("b.xmp");
            options.AddMRUList("c.xmp");
            options.AddRunsList("run.xmp");
            options.AddTemplList(new axTranTemplateOption { TemplateName = "T", TemplateFileName = "t.xmp", Page = 3, System = false });
            options.MainWndWidth = 999;
            options.DragDrop = true;

            axTranOptionsFile.Save(file, options);
            axTranOptions loaded = axTranOptionsFile.Load(file);

            Assert.Equal("user", loaded.User);
            Assert.Equal("stored-as-given", loaded.LicenseKey);
            Assert.Equal("b.xmp", loaded.GetMRUFileName(0));
            Assert.Equal("c.xmp", loaded.GetMRUFileName(1));
            Assert.Null(loaded.GetMRUFileName(2));
            Assert.Equal("run.xmp", loaded.GetRunsFileName(0));
            Assert.Equal(1, loaded.TemplCount);
            Assert.Equal("t.xmp", loaded.GetTemplateFileName(0));
            Assert.Equal(3, loaded.GetTemplate(0).Page);
            Assert.False(loaded.GetTemplate(0).System);
            Assert.Equal(999, loaded.MainWndWidth);
            Assert.True(loaded.DragDrop);
            // Loading only reads: it works while another reader has the file open.
            using (File.OpenRead(file))
                Assert.Equal("user", axTranOptionsFile.Load(file).User);

            File.WriteAllText(file, "not an options file");
            // Text that is not an options file is reported as axException.
            Assert.Throws<axException>(() => axTranOptionsFile.Load(file));
        }

        private class CollectingListener : viReportListener
        {
            /// <summary>
            /// Keeps each item sent, in order, so the test can check each listener got the item
            /// exactly once.
            /// </summary>
            public List<viReportItem> Items = new List<viReportItem>();
            public override void Send(viReportItem reportItem) { Items.Add(reportItem); }
        }

        [Fact]
        public void RunFillsReportItemThatListenersReceive()
        {
            string dir = TestUtil.TempDir();
            File.WriteAllText(Path.Combine(dir, "in.txt"), "R|1|2\r\nR|3|4\r\n");
            string mapFile = Path.Combine(dir, "run.xmp");
            axMapFile.Save(mapFile, TwoRootMap(dir));
            // RunJob returns the input parameters, whose ReportItem the run filled with the map
            // file, source and destination names and data paths.
            axInputParams inputParams = TestUtil.RunJob(axMapFile.Load(mapFile));
            Assert.Equal("O:1;2\r\nO:3;4\r\n", File.ReadAllText(Path.Combine(dir, "out.txt")));

            viReportItem item = inputParams.ReportItem;
            Assert.Equal(mapFile, item.MapFile);
            Assert.Equal("In", item.SourceName);
            Assert.EndsWith("in.txt", item.Input);
            Assert.Equal("Out", item.DestName);
            Assert.EndsWith("out.txt", item.Output);

            var report = new viReport();
            report.Add(item);
            var group = new viReportListenerGroup();
            var first = new CollectingListener();
            var second = new CollectingListener();
            group.Register(first);
            group.Register(second);
            foreach (viReportItem reported in report)
                group.Send(reported);
            Assert.Same(item, Assert.Single(first.Items));
            Assert.Same(item, Assert.Single(second.Items));
        }
    }
}
