/*
 * Integration tests against a live server, run in the shared "server" collection through
 * ServerFixture. They fill DataTables and DataSets with ObbetecDataAdapter, then check values,
 * column types, read-only flags and the view's add, edit and delete permissions. They send
 * inserts, updates and deletes back with Update, and list tables with GetSchema. Each test opens
 * its own connection and creates the tables it reads.
 */
using System;
using System.Data;
using Obbetec.Data.ObbetecClient;
using Xunit;

namespace Obbetec.Data.Tests
{
    [Collection("server")]
    public class AdapterTests
    {
        [Fact]
        public void FillLoadsATableWithItsColumnStyles()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE filled(id INTEGER PRIMARY KEY, name TEXT)");
                ServerFixture.Execute(connection, "INSERT INTO filled(name) VALUES('a'), ('b')");
                DataTable table = new DataTable();
                // shout is an expression with no base table, so it is expected to be read-only
                // while name stays editable. id is an INTEGER PRIMARY KEY and maps to long.
                ObbetecDataAdapter adapter = new ObbetecDataAdapter("SELECT id, name, upper(name) AS shout FROM main.filled ORDER BY id", connection);
                Assert.Equal(2, adapter.Fill(table));
                Assert.Equal("b", table.Rows[1]["name"]);
                Assert.Equal("B", table.Rows[1]["shout"]);
                Assert.Equal(typeof(long), table.Columns["id"].DataType);
                Assert.False(table.Columns["name"].ReadOnly);
                Assert.True(table.Columns["shout"].ReadOnly);
                // The source table has a key, so the view allows new rows, edits and deletes.
                Assert.True(table.DefaultView.AllowNew);
                Assert.True(table.DefaultView.AllowEdit);
                Assert.True(table.DefaultView.AllowDelete);

                DataSet set = new DataSet();
                // Filling a DataSet returns the row count, 2, and creates the table at index 0.
                Assert.Equal(2, new ObbetecDataAdapter("SELECT name FROM main.filled", connection).Fill(set));
                Assert.Equal(2, set.Tables[0].Rows.Count);

                // a set that already holds a table: the table filled is the one styled
                ObbetecDataAdapter shouting = new ObbetecDataAdapter("SELECT id, upper(name) AS shout FROM main.filled", connection);
                // The paged fill starts at record 0 and takes at most 1 row. Both named tables
                // must have the read-only style applied, not the table already at index 0.
                shouting.Fill(set, "named");
                shouting.Fill(set, 0, 1, "paged");
                Assert.True(set.Tables["named"].Columns["shout"].ReadOnly);
                Assert.True(set.Tables["paged"].Columns["shout"].ReadOnly);
                // The table filled first keeps its editable name column.
                Assert.False(set.Tables[0].Columns["name"].ReadOnly);
            }
        }

        [Fact]
        public void FillOfExpressionsOnlyIsReadOnly()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                DataTable table = new DataTable();
                // When every column is an expression, no field has a base table, so the view
                // denies all changes.
                new ObbetecDataAdapter("SELECT 1 AS one, 'x' AS ex", connection).Fill(table);
                Assert.True(table.Columns["one"].ReadOnly);
                Assert.False(table.DefaultView.AllowNew);
                Assert.False(table.DefaultView.AllowEdit);
                Assert.False(table.DefaultView.AllowDelete);
            }
        }

        [Fact]
        public void UpdateInsertsUpdatesAndDeletesRows()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE people(id INTEGER PRIMARY KEY, name TEXT NOT NULL, age INT)");
                ServerFixture.Execute(connection, "INSERT INTO people(name, age) VALUES('ann', 30), ('bob', 40)");
                // SELECT * over a keyed table gives the adapter what it needs to build insert,
                // update and delete commands.
                ObbetecDataAdapter adapter = new ObbetecDataAdapter("SELECT * FROM main.people", connection);
                DataTable table = new DataTable();
                adapter.Fill(table);

                DataRow added = table.NewRow();
                added["name"] = "cid";
                added["age"] = 50;
                table.Rows.Add(added);
                // ann is deleted, bob's age changes and cid is added: three changes, so Update
                // returns 3.
                table.Rows[0].Delete();
                table.Rows[1]["age"] = 41;
                Assert.Equal(3, adapter.Update(table));

                // The new row receives the server's key: ann was 1 and bob 2, so cid is 3.
                Assert.Equal(3L, added["id"]);
                ObbetecDataReader reader = new ObbetecCommand("SELECT id, name, age FROM people ORDER BY id", connection).ExecuteReader();
                Assert.True(reader.Read());
                Assert.Equal("bob", reader.GetString(1));
                Assert.Equal(41, reader.GetInt32(2));
                Assert.True(reader.Read());
                Assert.Equal(3L, reader.GetInt64(0));
                Assert.Equal("cid", reader.GetString(1));
                Assert.False(reader.Read());

                // a row deleted meanwhile: the update fails and the row keeps its id
                ServerFixture.Execute(connection, "DELETE FROM people WHERE id = 3");
                // Row 3 no longer exists, so the update changes nothing. Update raises
                // DBConcurrencyException, and the row keeps id 3.
                added["age"] = 51;
                Assert.Throws<DBConcurrencyException>(() => adapter.Update(table));
                Assert.Equal(3L, added["id"]);
            }
        }

        [Fact]
        public void UpdateInsertsIntoATableWithABlobColumn()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE photo(id INTEGER PRIMARY KEY, caption TEXT, image BLOB)");
                ObbetecDataAdapter adapter = new ObbetecDataAdapter("SELECT * FROM photo", connection);
                DataTable table = new DataTable();
                adapter.Fill(table);
                // The null id lets the server assign the key, which is 1 in the empty table. The
                // blob column carries three bytes.
                DataRow added = table.Rows.Add(null, "sunset", new byte[] { 1, 2, 3 });
                Assert.Equal(1, adapter.Update(table));

                Assert.Equal(1L, added["id"]);
                // Reading the caption back confirms that the row reached the server.
                Assert.Equal("sunset", new ObbetecCommand("SELECT caption FROM photo WHERE id = 1", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void UpdateOfATableWithoutKeyFails()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE keyless(name TEXT)");
                ServerFixture.Execute(connection, "INSERT INTO keyless VALUES('kept')");
                ObbetecDataAdapter adapter = new ObbetecDataAdapter("SELECT * FROM main.keyless", connection);
                DataTable table = new DataTable();
                adapter.Fill(table);
                // Without a primary key the view denies every change, Update throws, and the
                // server's row keeps its value.
                Assert.False(table.DefaultView.AllowNew);
                Assert.False(table.DefaultView.AllowEdit);
                Assert.False(table.DefaultView.AllowDelete);
                table.Rows[0]["name"] = "changed";
                Assert.ThrowsAny<Exception>(() => adapter.Update(table));
                Assert.Equal("kept", new ObbetecCommand("SELECT name FROM keyless", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void GetSchemaListsTheTablesOfTheDatabase()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE listed(id INT)");
                // The listing of the user's database includes main tables but not systables. The
                // column schema here has no rows. Collection names are passed in both cases.
                DataTable tables = connection.GetSchema("Tables");
                Assert.Contains(tables.Select(), row => "listed".Equals(row["Name"]) && "main".Equals(row["Database"]));
                Assert.DoesNotContain(tables.Select(), row => "systables".Equals(row["Name"]));
                Assert.Equal(0, connection.GetSchema("columns").Rows.Count);

                // A connection built only from host=localhost lists systables.
                using (ObbetecConnection system = new ObbetecConnection("host=localhost"))
                {
                    system.Open();
                    Assert.Contains(system.GetSchema("tables").Select(), row => "systables".Equals(row["Name"]));
                }
            }
        }
    }
}
