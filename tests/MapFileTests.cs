/*
 * Round-trip tests for map files. Each test builds a small map, turns it into a text description,
 * saves it in one of the two formats and compares the description after loading. Describe lists
 * each root's kind and path, then walks every object depth-first with indentation, giving id,
 * name, item type and each mapping's target id and part range. Equal descriptions mean ids, names,
 * structure and links all survived. Files that are not maps must be refused with axMapException.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using axTrans.Exceptions;
using axTrans.Map;
using Xunit;

namespace axTrans.Tests
{
    // Map files in both formats: axMapFile.Save/Load (BinaryFormatter) and axBinaryFormatter read
    // by axMapFile.Load(file, keepIds).
    public class MapFileTests
    {
        // An input text message HDR(ID, NAME) mapped to an output text message OUT(CODE).
        private static axMap BuildMap()
        {
            var input = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            input.Name = "In";
            input.RootType = axRootType.Input;
            input.DataPath = "in.txt";
            var hdr = new axMapSegment("HDR", "HDR");
            var id = new axMapElement("ID");
            var name = new axMapElement("NAME");
            hdr.Add(id);
            hdr.Add(name);
            input.Add(hdr);

            var output = new axMapFileMsg(axSourceType.File, axTransType.X12);
            output.Name = "Out";
            output.RootType = axRootType.Output;
            output.DataPath = "out.txt";
            var seg = new axMapSegment("OUT", "OUT");
            var code = new axMapElement("CODE");
            seg.Add(code);
            output.Add(seg);

            id.AddMapping(code.Id);
            // This link carries a part range, which Describe writes as [1-3].
            name.AddMapping(code.Id, 1, 3);
            // A segment-level link, so mappings are checked above element level too.
            hdr.AddMapping(seg.Id);

            var map = new axMap();
            map.Add(input);
            map.Add(output);
            return map;
        }

        // Roots with their kind and path, then every object: id, name, item type and mappings.
        private static string Describe(axMap map)
        {
            var sb = new StringBuilder();
            foreach (axMapRoot root in map)
            {
                sb.Append(root.RootType).Append(' ').Append(root.TransType).Append(' ').Append(root.DataPath).Append('\n');
                DescribeObject(root, "", sb);
            }
            return sb.ToString();
        }

        private static void DescribeObject(axMapObject obj, string indent, StringBuilder sb)
        {
            sb.Append(indent).Append(obj.Id).Append(' ').Append(obj.Name).Append(' ').Append(obj.ItemType);
            // Mappings are listed in enumerator order, so a loader that reorders them would fail
            // the comparison.
            for (IEnumerator en = obj.GetMappedEnumerator(); en.MoveNext(); )
            {
                var m = (axMapMapping)en.Current;
                sb.Append(" ->").Append(m.Id).Append('[').Append(m.PartFrom).Append('-').Append(m.PartTo).Append(']');
            }
            sb.Append('\n');
            // Children are described after their parent, indented two more spaces per level.
            for (int i = 0; i < obj.ItemsCount; i++)
                DescribeObject(obj[i], indent + "  ", sb);
        }

        [Fact]
        public void SavedMapLoadsWithSameRootsIdsNamesAndMappings()
        {
            string dir = TestUtil.TempDir();
            axMap map = BuildMap();
            string expected = Describe(map);
            Assert.Contains("Output X12 out.txt", expected);
            // The expected text has the output root and a ranged mapping in it, so an empty or
            // partial description cannot pass.
            Assert.Contains("NAME Element ->" + map[1][0][0].Id + "[1-3]", expected);

            string file = Path.Combine(dir, "map.xmp");
            axMapFile.Save(file, map);
            // Load without keepIds must still give the same ids, since they appear in the
            // description.
            Assert.Equal(expected, Describe(axMapFile.Load(file)));
            // A file of the older format is still read by Load(file, keepIds).
            Assert.Equal(expected, Describe(axMapFile.Load(file, true)));
        }

        [Fact]
        public void CustomFormatMapLoadsWithSameRootsIdsNamesAndMappings()
        {
            string dir = TestUtil.TempDir();
            axMap map = BuildMap();
            string expected = Describe(map);
            // A script of about 30,000 characters is read back whole.
            string code = string.Concat(System.Linq.Enumerable.Repeat("strData = strData.Replace(\"a\", \"b\");\n", 800)) + "return strData;";
            // The script is compared whole after loading, not only the map's structure.
            map.Scripts.Add(new viScriptDef("Long", code));

            string file = Path.Combine(dir, "map.xmp");
            using (var f = File.Create(file))
                new axBinaryFormatter().Serialize(f, map);
            // true makes Load read this format and keep the saved ids.
            axMap loaded = axMapFile.Load(file, true);
            Assert.Equal(expected, Describe(loaded));
            Assert.Equal(code, ((viScriptDef)loaded.Scripts[0]).Code);
        }

        [Fact]
        public void FileThatIsNotAMapIsRefused()
        {
            string dir = TestUtil.TempDir();
            string text = Path.Combine(dir, "text.xmp");
            File.WriteAllText(text, "ISA*00*not a map~");
            Assert.Throws<axMapException>(() => axMapFile.Load(text));
            Assert.Throws<axMapException>(() => axMapFile.Load(text, true));

            // Starts like the custom format but breaks off inside a key.
            string broken = Path.Combine(dir, "broken.xmp");
            File.WriteAllBytes(broken, new byte[] { 100, 0, 9, 0, (byte)'m' });
            // A truncated custom-format file must be refused with axMapException.
            Assert.Throws<axMapException>(() => axMapFile.Load(broken, true));

            // A BinaryFormatter file holding something other than a map: refused before it is built.
            string other = Path.Combine(dir, "other.xmp");
            using (var f = File.Create(other))
                new BinaryFormatter().Serialize(f, new ArrayList { "not a map" });
            // The formatter's SerializationException is kept as the inner exception of the
            // refusal.
            Assert.IsType<SerializationException>(Assert.Throws<axMapException>(() => axMapFile.Load(other)).InnerException);
        }
    }
}
