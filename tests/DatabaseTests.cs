/*
 * Runs database roots through ODBC against a live PostgreSQL database. Helpers run setup SQL, read
 * rows back as comma-joined strings, and build map objects: queries with their fields, and text
 * segments with their elements. Each test creates tables under random names and drops them in
 * finally. Maps are saved as .xmp files and run by the command-line runner, then the output file
 * or the table rows are compared. One test calls axTranslatorJob directly to check the messages it
 * refuses with.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using axTrans.Core;
using axTrans.Exceptions;
using axTrans.Map;
using Xunit;

namespace axTrans.Tests
{
    // Database roots through ODBC against the local PostgreSQL that .ci/run starts on 127.0.0.1
    // (role and database axtest). Without it these tests fail.
    public class DatabaseTests
    {
        /// <summary>
        /// Used for the test's own SQL, as an input root's DataPath, and as the runner's Output=
        /// argument.
        /// </summary>
        const string Conn = "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=axtest;Uid=axtest;Pwd=axtest";

        // Runs test SQL; values go in as ? parameters.
        static void Sql(string sql, params object[] values)
        {
            using (var conn = new OdbcConnection(Conn))
            {
                conn.Open();
                using (var cmd = new OdbcCommand(sql, conn))
                {
                    // Each value becomes an unnamed parameter; passing DBNull.Value stores NULL.
                    foreach (var v in values)
                        cmd.Parameters.Add(new OdbcParameter { Value = v });
                    cmd.ExecuteNonQuery();
                }
            }
        }

        static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var conn = new OdbcConnection(Conn))
            {
                conn.Open();
                using (var cmd = new OdbcCommand(sql, conn))
                using (var rd = cmd.ExecuteReader())
                    while (rd.Read())
                    {
                        var cols = new string[rd.FieldCount];
                        for (int i = 0; i < rd.FieldCount; i++)
                            cols[i] = rd.IsDBNull(i) ? "null" : rd.GetValue(i).ToString();
                        rows.Add(string.Join(",", cols));
                    }
            }
            return rows;
        }

        static string Table(string prefix)
        {
            // Gives names such as prefix_ followed by 10 hex digits of a new GUID, so each run
            // works on its own tables.
            return prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// Fields are added in call order, and that order is the column order of the query.
        /// </summary>
        static axMapField Field(axMapSQLQuery query, string name, axDataType type, axFieldType fieldType)
        {
            var field = new axMapField();
            field.Name = name;
            field.DataType = type;
            field.FieldType = fieldType;
            query.Add(field);
            return field;
        }

        static axMapSQLQuery Query(axMapDatabase root, string name, axSQLType type, string sql)
        {
            var query = new axMapSQLQuery();
            query.Name = name;
            query.SQLType = type;
            query.SQL = sql;
            root.Add(query);
            return query;
        }

        static axMapSegment Segment(axMapObject parent, string tag)
        {
            // The tag is used as both the name and the start tag.
            var segment = new axMapSegment(tag, tag);
            segment.EndTag = "#10";
            parent.Add(segment);
            return segment;
        }

        static axMapElement Element(axMapSegment segment, string name)
        {
            var element = new axMapElement(name);
            // A comma before each element gives lines like "H,1,": the tag, ",1", then ","
            // followed by an empty customer.
            element.StartTag = ",";
            segment.Add(element);
            return element;
        }

        [Fact]
        public void MasterAndDetailRowsBecomeTextLines()
        {
            string orders = Table("ord"), lines = Table("line");
            Sql("CREATE TABLE " + orders + " (id integer primary key, customer varchar(20))");
            Sql("CREATE TABLE " + lines + " (order_id integer, item varchar(20), qty integer)");
            // NULL columns (order 1's customer, the nut's qty) stay empty in their own lines.
            Sql("INSERT INTO " + orders + " VALUES (?, ?), (?, ?)", 1, DBNull.Value, 2, "Beta");
            Sql("INSERT INTO " + lines + " VALUES (?, ?, ?), (?, ?, ?), (?, ?, ?)", 1, "bolt", 5, 1, "nut", DBNull.Value, 2, "washer", 1);
            try
            {
                string dir = TestUtil.TempDir();
                var map = new axMap();
                var input = new axMapDatabase(axSourceType.Odbc, axTransType.Database);
                input.RootType = axRootType.Input;
                input.DataPath = Conn;
                var master = Query(input, "orders", axSQLType.Select, "SELECT id, customer FROM " + orders + " ORDER BY id");
                var id = Field(master, "id", axDataType.Integer, axFieldType.PrimaryKey);
                var customer = Field(master, "customer", axDataType.String, axFieldType.NotNull);
                // "@id" names the master query's field id; MasterQuery links the two queries, so
                // the detail rows are fetched for each master row.
                var detail = Query(input, "lines", axSQLType.Select, "SELECT item, qty FROM " + lines + " WHERE order_id = @id ORDER BY item");
                detail.MasterQuery = "orders";
                var item = Field(detail, "item", axDataType.String, axFieldType.NotNull);
                var qty = Field(detail, "qty", axDataType.Integer, axFieldType.NotNull);
                map.Add(input);

                var output = new axMapFileMsg(axSourceType.File, axTransType.Txt);
                output.RootType = axRootType.Output;
                output.DataPath = Path.Combine(dir, "orders.txt");
                var h = Segment(output, "H");
                id.AddMapping(Element(h, "id").Id);
                customer.AddMapping(Element(h, "customer").Id);
                // D is added inside H, so each order's detail lines follow its own header line.
                var d = Segment(h, "D");
                item.AddMapping(Element(d, "item").Id);
                qty.AddMapping(Element(d, "qty").Id);
                map.Add(output);
                axMapFile.Save(Path.Combine(dir, "db2txt.xmp"), map);

                string stdout;
                // The run reports the license message and still writes the output file, which both
                // asserts require.
                TestUtil.Run("xtranrun.exe", dir, out stdout, "db2txt.xmp", "License=none");
                Assert.Contains("License key is not valid", stdout);
                // Traced: order 1 gives "H,1," with its NULL customer empty, then bolt and nut,
                // whose NULL qty is empty. Order 2 gives its header, then washer.
                Assert.Equal("H,1,\nD,bolt,5\nD,nut,\nH,2,Beta\nD,washer,1\n", File.ReadAllText(Path.Combine(dir, "orders.txt")));

                // The parameter at the very end with a one-letter name, followed by a comma with no
                // space after it, closed by a bracket, or ending a line.
                master.SQL = "SELECT id AS i, customer FROM " + orders + " ORDER BY id";
                // The field is renamed to match the new column alias, so the detail parameter must
                // now be @i.
                id.Name = "i";
                foreach (string where in new[] { "order_id=@i", "order_id=COALESCE(@i,0)", "order_id IN (@i)", "order_id=@i\nORDER BY item" })
                {
                    detail.SQL = "SELECT item, qty FROM " + lines + " WHERE " + where;
                    axMapFile.Save(Path.Combine(dir, "db2txt.xmp"), map);
                    // The old output is deleted before each run, so a run that writes nothing
                    // fails the read instead of passing on the previous file.
                    File.Delete(Path.Combine(dir, "orders.txt"));
                    TestUtil.Run("xtranrun.exe", dir, out stdout, "db2txt.xmp", "License=none");
                    Assert.Contains("License key is not valid", stdout);
                    Assert.Equal("H,1,\nD,bolt,5\nD,nut,\nH,2,Beta\nD,washer,1\n", File.ReadAllText(Path.Combine(dir, "orders.txt")));
                }
            }
            finally
            {
                // Drops both tables even when an assert fails; the DROP itself needs the
                // connection to work.
                Sql("DROP TABLE " + orders + ", " + lines);
            }
        }

        // The statement types, keys and empty data path the translator refuses, run as xtranrun
        // runs a job.
        [Fact]
        public void QueryChecksRefuseNonSelectInputAndOutputWithoutKey()
        {
            var map = new axMap();
            var input = new axMapDatabase(axSourceType.Odbc, axTransType.Database);
            input.RootType = axRootType.Input;
            input.DataPath = Conn;
            // The SQL is a SELECT, but the declared type is Update; the job checks SQLType, not
            // the SQL text.
            var select = Query(input, "one", axSQLType.Update, "SELECT 1 AS id");
            var id = Field(select, "id", axDataType.Integer, axFieldType.PrimaryKey);
            map.Add(input);
            var output = new axMapDatabase(axSourceType.Odbc, axTransType.Database);
            output.RootType = axRootType.Output;
            output.DataPath = Conn;
            // An insert with empty SQL and no PrimaryKey field, so the output side has no key.
            var insert = Query(output, "nokey", axSQLType.Insert, "");
            id.AddMapping(Field(insert, "id", axDataType.Integer, axFieldType.NotNull).Id);
            map.Add(output);

            var prInput = new axInputParams();
            prInput.RuntimeMode = axRuntimeMode.Production;
            // ThrowsAny accepts any subclass of axException, so only the message is pinned down.
            var ex = Assert.ThrowsAny<axException>(() => new axTranslatorJob().RunInput(prInput, map));
            Assert.Equal("Table: one. SQLType=Select should be set on input side query.", ex.Message);

            select.SQLType = axSQLType.Select;
            var job = new axTranslatorJob();
            // The table RunInput returns is reused for each of the following RunOutput calls.
            var idfTable = job.RunInput(prInput, map);
            ex = Assert.ThrowsAny<axException>(() => job.RunOutput(prInput, map, idfTable));
            Assert.Equal("Table: [nokey] at least one field in the map needs to be with property FieldType=PrimaryKey", ex.Message);

            // The field still has no key, yet the message is about Select, so the statement type
            // is checked before the key.
            insert.SQLType = axSQLType.Select;
            ex = Assert.ThrowsAny<axException>(() => job.RunOutput(prInput, map, idfTable));
            Assert.Equal("Table: nokey. SQLType=Select is not supported on output side tables.", ex.Message);

            // With the Select type and the missing key still in place, the empty path message
            // wins, so DataPath is checked first.
            output.DataPath = "";
            ex = Assert.ThrowsAny<axException>(() => job.RunOutput(prInput, map, idfTable));
            Assert.Equal("Data path not entered. Check DataPath property", ex.Message);
        }

        // Text lines "R,id,name,qty" (or "R,name,qty,id", keyLast) into the table with the given
        // statement type, qty Nullable; the connection string comes from the command line's Output=.
        static string TextToTable(string table, axSQLType type, string text, bool keyLast = false)
        {
            string dir = TestUtil.TempDir();
            File.WriteAllText(Path.Combine(dir, "in.txt"), text);
            var map = new axMap();
            var input = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            input.RootType = axRootType.Input;
            // The path is joined with a backslash, unlike the Path.Combine paths above.
            input.DataPath = dir + "\\in.txt";
            // The start tag "R," consumes the record tag, so the three elements map to the fields
            // that follow it.
            var r = new axMapSegment("R", "R,");
            r.EndTag = "#10";
            input.Add(r);
            var elements = new Dictionary<string, axMapElement>();
            foreach (var name in keyLast ? new[] { "name", "qty", "id" } : new[] { "id", "name", "qty" })
            {
                var element = new axMapElement(name);
                element.EndTag = ",";
                r.Add(element);
                elements[name] = element;
            }
            map.Add(input);

            var output = new axMapDatabase(axSourceType.Odbc, axTransType.Database);
            output.RootType = axRootType.Output;
            // Any non-empty value does here, since the refusal test shows an empty DataPath is
            // refused.
            output.DataPath = "Database";
            // The query is named after the table and has empty SQL, so the statement comes from
            // its type and fields.
            var query = Query(output, table, type, "");
            // Only id is PrimaryKey, and an output query needs at least one key, as the refusal
            // test shows.
            elements["id"].AddMapping(Field(query, "id", axDataType.Integer, axFieldType.PrimaryKey).Id);
            elements["name"].AddMapping(Field(query, "name", axDataType.String, axFieldType.NotNull).Id);
            elements["qty"].AddMapping(Field(query, "qty", axDataType.Integer, axFieldType.Nullable).Id);
            map.Add(output);
            axMapFile.Save(Path.Combine(dir, "txt2db.xmp"), map);

            string stdout;
            TestUtil.Run("xtranrun.exe", dir, out stdout, "txt2db.xmp", "Output=" + Conn, "License=none");
            return stdout;
        }

        [Fact]
        public void TextLinesInsertUpdateAndInsertOrUpdateRows()
        {
            string table = Table("cust");
            Sql("CREATE TABLE " + table + " (id integer primary key, name varchar(20), qty integer)");
            try
            {
                string stdout = TextToTable(table, axSQLType.Insert, "R,1,Alice,10\nR,2,Bob,20\n");
                Assert.Contains("License key is not valid", stdout);
                Assert.Equal(new[] { "1,Alice,10", "2,Bob,20" }, Rows("SELECT id, name, qty FROM " + table + " ORDER BY id"));

                // With keyLast the key is the last field; "R,...,25,2" updates row 2, so rows are
                // matched by key, not by line order.
                TextToTable(table, axSQLType.Update, "R,Bobby,25,2\nR,Al,12,1\n", true);
                Assert.Equal(new[] { "1,Al,12", "2,Bobby,25" }, Rows("SELECT id, name, qty FROM " + table + " ORDER BY id"));

                // Key 1 exists and is updated, key 3 does not and is inserted.
                stdout = TextToTable(table, axSQLType.InsertOrUpdate, "R,1,Ann,11\nR,3,Cy,30\n");
                Assert.Contains("License key is not valid", stdout);
                // Row 2 is not in this input and keeps the values the update gave it.
                Assert.Equal(new[] { "1,Ann,11", "2,Bobby,25", "3,Cy,30" }, Rows("SELECT id, name, qty FROM " + table + " ORDER BY id"));
            }
            finally
            {
                // Runs even when an assert above fails.
                Sql("DROP TABLE " + table);
            }
        }
    }
}
