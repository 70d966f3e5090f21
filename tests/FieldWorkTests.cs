/*
 * Builds small delimited-text maps in a fresh temporary folder, sets one field property at a time,
 * runs the translators and compares the text written to out.txt or the exception the run ends in.
 * TextMap writes the input data and derives matching input and output roots from it. RunJob runs
 * the job in process, and RunXtranrun saves the map and runs the executable. Both helpers expect
 * the licence refusal, so the returned text is what was written before it. Field(map, 0, n)
 * reaches input fields and Field(map, 1, n) output fields.
 */
using System;
using System.IO;
using axTrans.Core;
using axTrans.Exceptions;
using axTrans.Map;
using axTrans.Plugin;
using Xunit;

namespace axTrans.Tests
{
    // Work on map fields (plug-ins, formats, sequences, formulas, scripts, special functions,
    // validation) run by the translators, from a map through xtranrun's chain: xtranrun.exe itself,
    // or axTranslatorJob's RunInput then RunOutput as xtranrun calls them.
    public class FieldWorkTests
    {
        // A delimited text map (fields split by ',', records by LF) built from the input data by the
        // library's import adapter; each input field is mapped to the same field of the output.
        static axMap TextMap(string dir, string data)
        {
            // The data file must exist first, because the import adapter reads it to create the
            // fields of both roots.
            File.WriteAllText(Path.Combine(dir, "in.txt"), data);
            var map = new axMap();
            // Both roots are imported from the same file, so they get the same fields in the same
            // order; the mapping loop below depends on that to pair field i with field i.
            foreach (var rootType in new[] { axRootType.Input, axRootType.Output })
            {
                var root = new axMapFileMsg(axSourceType.File, axTransType.Txt);
                root.RootType = rootType;
                // The output root writes out.txt next to the input, which is the file RunJob and
                // RunXtranrun read back.
                root.DataPath = dir + (rootType == axRootType.Input ? "\\in.txt" : "\\out.txt");
                new axMapDelimTextAdapter().ImportMapObjects(Path.Combine(dir, "in.txt"), root,
                    new axMapAdapterParams { Sep1 = ",", Sep2 = "LF" });
                map.Add(root);
            }
            // map[0] is the input root and map[1] the output root, as added above, and [0] is the
            // adapter's single child under each. For "a,b\nc,d\n" there are two fields, giving the
            // links input 0 to output 0 and input 1 to output 1.
            for (int i = 0; i < map[0][0].ItemsCount; i++)
                map[0][0][i].AddMapping(map[1][0][i].Id);
            return map;
        }

        static axMapElement Field(axMap map, int nRoot, int nField)
        {
            // The cast assumes the adapter's children are elements, which every caller relies on
            // to set element properties.
            return (axMapElement)map[nRoot][0][nField];
        }

        // Runs the job as xtranrun does (no License= given); the run ends in the licence refusal
        // after the output is written. Returns the output file's text.
        static string RunJob(axMap map, string dir)
        {
            // The same parameters object goes to both calls, and the table RunInput fills carries
            // the read data into RunOutput.
            var prInput = new axInputParams();
            var job = new axTranslatorJob();
            axIDFTable table = job.RunInput(prInput, map);
            // Assert.Throws fails the test if RunOutput finishes without the licence refusal, so a
            // passing call also proves the output was written before the refusal.
            Assert.Throws<axLicenseException>(() => job.RunOutput(prInput, map, table));
            return File.ReadAllText(Path.Combine(dir, "out.txt"));
        }

        static string RunXtranrun(axMap map, string dir)
        {
            string mapFile = Path.Combine(dir, "map.xmp");
            // xtranrun reads the map from a file, so it is saved into the test folder and its path
            // passed as the argument.
            axMapFile.Save(mapFile, map);
            string stdout;
            // Run from the folder of xtranrun.exe, whose plugins folder holds EDI.dll and Extra.dll.
            TestUtil.Run("xtranrun.exe", TestUtil.BinDir, out stdout, mapFile);
            // Checking stdout confirms the executable got as far as the licence check rather than
            // stopping earlier.
            Assert.Contains("License= parameter is missing", stdout);
            return File.ReadAllText(Path.Combine(dir, "out.txt"));
        }

        [Fact]
        public void PluginsFromEdiAndExtraAreLoadedFromThePluginsFolder()
        {
            string dir = TestUtil.TempDir();
            var map = TextMap(dir, "a,b\nc,d\n");
            Field(map, 0, 0).ExternalFunction = "EDI:EDI.X12Util:SimpleCount";
            Field(map, 0, 1).ExternalFunction = "Extra:Extra.CountUtil:GetDecrementCount";
            Field(map, 0, 1).Parameters = "n";
            // Per record the first plug-in yields the record count and the second its negative, so
            // two records give 1,-1 and 2,-2.
            Assert.Equal("1,-1\n2,-2\n", RunXtranrun(map, dir));
        }

        [Fact]
        public void SameClassInTwoPluginAssembliesRunsFromEach()
        {
            string dir = TestUtil.TempDir();
            // The job looks for plug-in assemblies in a plugins folder below map.CurrentDirectory,
            // which is set to this folder further down.
            Directory.CreateDirectory(Path.Combine(dir, "plugins"));
            foreach (string name in new[] { "One", "Two" })
            {
                // Both assemblies define the same class P.U with an F(int, string, string) that
                // returns the assembly's own name, so the output shows which assembly each call
                // used.
                var cp = new System.CodeDom.Compiler.CompilerParameters { OutputAssembly = Path.Combine(dir, "plugins", name + ".dll") };
                Assert.False(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(cp,
                    "namespace P { public class U { public string F(int n, string s, string p) { return \"" + name + "\"; } } }").Errors.HasErrors);
            }
            var map = TextMap(dir, "a,b\n");
            map.CurrentDirectory = dir;
            Field(map, 0, 0).ExternalFunction = "One:P.U:F";
            Field(map, 0, 1).ExternalFunction = "Two:P.U:F";
            // One,Two shows each field was resolved in its own assembly, not in whichever P.U was
            // loaded first.
            Assert.Equal("One,Two\n", RunJob(map, dir));
        }

        [Fact]
        public void MissingPluginAssemblyClassOrMethodEndsInPluginRunException()
        {
            // Each case pairs an ExternalFunction value with the expected message; {0} is filled
            // with the field's Id below.
            var cases = new[] {
                new[] { "Nope:EDI.X12Util:SimpleCount", "Assembly Nope.dll is not found for item with Id={0}" },
                new[] { "EDI:EDI.Nope:SimpleCount", "Type is null" },
                new[] { "EDI:EDI.X12Util:Nope", "Plug-in method Nope not found for map object Id: [{0}]" },
                // A plug-in's own failure is wrapped, its exception kept as the inner one.
                new[] { "Extra:Extra.CountUtil:GetCount", "Plug-in method call [GetCount] map object Id: [{0}]" } };
            foreach (var c in cases)
            {
                string dir = TestUtil.TempDir();
                var map = TextMap(dir, "a\nb\n");
                // The bin folder holds the real EDI and Extra assemblies, so in each case only the
                // named assembly, class or method is missing.
                map.CurrentDirectory = TestUtil.BinDir.TrimEnd('/');
                Field(map, 0, 0).ExternalFunction = c[0];
                var ex = Assert.Throws<axPluginRunException>(() => RunJob(map, dir));
                Assert.Equal(string.Format(c[1], Field(map, 0, 0).Id), ex.Message);
                // No Parameters are set, so GetCount fails itself, and its message sits two levels
                // down the exception chain.
                if (c[0].EndsWith("GetCount"))
                    Assert.Equal("Wrong parameter", ex.InnerException.InnerException.Message);
            }
        }

        [Fact]
        public void FormatsRewriteTheFieldData()
        {
            string dir = TestUtil.TempDir();
            // Trace of the first record: abc becomes c-a, ab12c gives 12, a1b2 becomes a#b#, B
            // maps to 2, v becomes K, the empty field gets D, the empty field stays empty, and g
            // is dropped by null(). In the second record Z falls to *=0, e is kept, and f becomes
            // N, which shows the upper-case format name is accepted.
            var map = TextMap(dir, "abc,ab12c,a1b2,B,v,,,g\nxyz,q,c3,Z,v,e,f,g\n");
            string[] formats = { "=form(@3-@1)", "=match([0-9]+)", "=replace([0-9];#)", "=substitute(A=1,B=2,*=0)",
                "=value(K)", "=valueifnull(D)", "=VALUEIFNOTNULL(N)", "=null()" };
            for (int i = 0; i < formats.Length; i++)
                Field(map, 0, i).Format = formats[i];
            Assert.Equal("c-a,12,a#b#,2,K,D,,\nz-x,,c#,0,K,e,N,\n", RunJob(map, dir));
            // '_' after a position: the position first, then the whole data; a digit after '_' is text.
            map = TextMap(dir, "ab\n");
            Field(map, 0, 0).Format = "=form(@1_2@2)";
            // The data ab gives a for @1, then ab for _, then the text 2, then b for @2: aab2b.
            Assert.Equal("aab2b\n", RunJob(map, dir));
        }

        [Fact]
        public void EvaluateComputesAFormulaOnTheFieldData()
        {
            string dir = TestUtil.TempDir();
            var map = TextMap(dir, "20,A\n3,B\n");
            // _ stands for the field data: 20 gives 20*2+1 = 41 and 3 gives 7; the IIF compares
            // the data with 'A'.
            Field(map, 0, 0).Format = "=evaluate(_*2+1)";
            Field(map, 0, 1).Format = "=evaluate(IIF(_='A','Yes','No'))";
            Assert.Equal("41,Yes\n7,No\n", RunJob(map, dir));
        }

        [Fact]
        public void BadFormatsEndInTheirErrors()
        {
            // {0} in a message is the field's Id and {1} its Name; the cases use different ones.
            var cases = new[] {
                new[] { "=frm(@1)", "Unable to parse expression in format property. Map object: {1}" },
                new[] { "=form(@1", "Missing '(' or ')' bracket in the format property" },
                new[] { "=evaluate(_ +* 2)", "=Evaluate() failed for object Id={0}" } };
            foreach (var c in cases)
            {
                string dir = TestUtil.TempDir();
                var map = TextMap(dir, "7\n8\n");
                Field(map, 0, 0).Format = c[0];
                // ThrowsAny accepts any type derived from axException.
                var ex = Assert.ThrowsAny<axException>(() => RunJob(map, dir));
                Assert.Equal(string.Format(c[1], Field(map, 0, 0).Id, Field(map, 0, 0).Name), ex.Message);
            }
        }

        [Fact]
        public void SequenceNumbersComeFromTheRootsIniFile()
        {
            string dir = TestUtil.TempDir();
            var map = TextMap(dir, "a,b\nc,d\n");
            string ini = Path.Combine(dir, "seq.ini");
            // ORDER starts at 41, so the two records get 42 and 43. NEW is not in the file and
            // starts at 1. The file keeps the last number given out.
            File.WriteAllText(ini, "ORDER=41\n");
            map[0].IniFile = ini;
            Field(map, 0, 0).Sequence = "ORDER";
            Field(map, 0, 1).Sequence = "NEW";
            Assert.Equal("42,1\n43,2\n", RunJob(map, dir));
            var saved = new axIniFile(ini);
            Assert.Equal("43", saved["ORDER"]);
            Assert.Equal("2", saved["NEW"]);

            // An ini file that cannot be read (a key twice) stops the run and keeps its numbers.
            File.WriteAllText(ini, "ORDER=43\nORDER=43\nNEW=2\n");
            // The message carries the ini file's full path as set on the root.
            Assert.Equal("Unable to read ini file " + ini, Assert.ThrowsAny<axException>(() => RunJob(map, dir)).Message);
            Assert.Equal("ORDER=43\nORDER=43\nNEW=2\n", File.ReadAllText(ini));
        }

        [Fact]
        public void ScriptsStoredInTheMapRunOnTheFieldData()
        {
            string dir = TestUtil.TempDir();
            var map = TextMap(dir, "abc,x\nd,y\n");
            // The script body is code over strData whose return value replaces the field data; the
            // field names the script by its definition name.
            map.Scripts.Add(new viScriptDef("Shout", "return strData.ToUpper() + \"!\";"));
            Field(map, 0, 0).Script = "Shout";
            // Saved as xtranrun loads it (BinaryFormatter) and run by xtranrun.exe.
            Assert.Equal("ABC!,x\nD!,y\n", RunXtranrun(map, dir));

            // The other map format keeps the scripts too.
            string mapFile = Path.Combine(dir, "map2.xmp");
            // This writes the map with axBinaryFormatter, which axMapFile.Load reads back when
            // given true.
            using (var f = File.Create(mapFile))
                new axBinaryFormatter().Serialize(f, map);
            var loaded = axMapFile.Load(mapFile, true);
            Assert.Equal("return strData.ToUpper() + \"!\";", ((viScriptDef)loaded.Scripts[0]).Code);
            // Deleting the earlier output makes the following read show only what this run wrote.
            File.Delete(Path.Combine(dir, "out.txt"));
            Assert.Equal("ABC!,x\nD!,y\n", RunJob(loaded, dir));
        }

        [Fact]
        public void MissingOrBrokenScriptEndsInAnError()
        {
            var cases = new[] {
                new[] { "Nope", "Item : {1}. Unable to find script defined in Script property" },
                new[] { "Broken", "Item : {1}. Error in script execution" } };
            foreach (var c in cases)
            {
                string dir = TestUtil.TempDir();
                var map = TextMap(dir, "a\nb\n");
                // Broken is added in both cases, so in the Nope case the failure comes only from
                // the name lookup.
                map.Scripts.Add(new viScriptDef("Broken", "return nothing here"));
                Field(map, 0, 0).Script = c[0];
                var ex = Assert.Throws<axException>(() => RunJob(map, dir));
                // The 0 fills an unused {0}; only the field name appears in these messages.
                Assert.Equal(string.Format(c[1], 0, Field(map, 0, 0).Name), ex.Message);
            }
        }

        [Fact]
        public void SpecialFunctionsAndMustEqualToWorkOnTheFieldData()
        {
            string dir = TestUtil.TempDir();
            // Conversion to Integer turns 007 into 7 and 010 into 10. The third field gets the
            // input file's path, and the output segment count gives 1 and then 2.
            var map = TextMap(dir, "007,H,x,y\n010,H,x,y\n");
            Field(map, 0, 0).SpecialFunction = axSpecialFunction.DataTypeConversion;
            Field(map, 0, 0).DataType = axDataType.Integer;
            Field(map, 0, 1).ValidationType = axValidationType.MustEqualTo;
            Field(map, 0, 1).Validation = "H";
            Field(map, 0, 2).SpecialFunction = axSpecialFunction.CurrentInputFile;
            // On the output side the translator counts the segments it has written.
            Field(map, 1, 3).SpecialFunction = axSpecialFunction.ProduceSegmentCount;
            // The name as the reader found it from the data path.
            string inFile = Directory.GetFiles(dir + "\\", "in.txt")[0];
            Assert.Equal("7,H," + inFile + ",1\n10,H," + inFile + ",2\n", RunJob(map, dir));

            // A value that is not the one required, or not a number to convert, stops the run.
            map = TextMap(dir, "007,X,x,y\n1,H,x,y\n");
            Field(map, 0, 1).ValidationType = axValidationType.MustEqualTo;
            Field(map, 0, 1).Validation = "H";
            // ThrowsAny catches the base type, and IsType then pins the exact validation type.
            Assert.IsType<axValidationException>(Assert.ThrowsAny<axException>(() => RunJob(map, dir)));
            // 7x cannot be converted to an integer.
            map = TextMap(dir, "7x,H,x,y\n1,H,x,y\n");
            Field(map, 0, 0).SpecialFunction = axSpecialFunction.DataTypeConversion;
            Field(map, 0, 0).DataType = axDataType.Integer;
            // Throws needs exactly axException here, unlike the validation case above.
            Assert.Equal("Item : " + Field(map, 0, 0).Name + ". Error in data type conversion", Assert.Throws<axException>(() => RunJob(map, dir)).Message);

            // A mandatory field with no data in a record is written empty, not converted.
            map = TextMap(dir, "7,1\n8\n");
            Field(map, 1, 1).Mandatory = true;
            Field(map, 1, 1).SpecialFunction = axSpecialFunction.DataTypeConversion;
            Field(map, 1, 1).DataType = axDataType.Integer;
            Assert.Equal("7,1\n8,\n", RunJob(map, dir));
        }
    }
}
