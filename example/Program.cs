/*
 * Walks a database driver through one session on a single connection: recreate a table, insert
 * rows through a reused parameterized command, read and count them, delete inside a rolled-back
 * transaction, edit through a data adapter, list tables, then read asynchronously. The using block
 * disposes the connection after the last step.
 */
using System;
using System.Data;
using System.Threading;
using Obbetec.Data.ObbetecClient;

// A short tour of Obbetec.Data against the server on this machine.
class Program
{
    static void Main()
    {
        using (ObbetecConnection connection = new ObbetecConnection("host=localhost;database=main"))
        {
            connection.Open();
            Console.WriteLine("Connection: " + connection.State);

            // Dropping first lets a rerun start from a fresh table.
            new ObbetecCommand("DROP TABLE IF EXISTS fruit", connection).ExecuteNonQuery();
            new ObbetecCommand("CREATE TABLE fruit(id INTEGER PRIMARY KEY, name TEXT NOT NULL, price DOUBLE)", connection).ExecuteNonQuery();
            ObbetecCommand insert = new ObbetecCommand("INSERT INTO fruit(name, price) VALUES(@name, @price)", connection);
            insert.Parameters.Add(new ObbetecParameter("name", ObbetecDbType.VarChar));
            insert.Parameters.Add(new ObbetecParameter("price", ObbetecDbType.Double));
            // Each pass overwrites both parameter values on the same command before executing it,
            // so apple, pear and plum go out with 0.5, 0.75 and 0.2.
            foreach (var (name, price) in new[] { ("apple", 0.5), ("pear", 0.75), ("plum", 0.2) })
            {
                insert.Parameters["name"].Value = name;
                insert.Parameters["price"].Value = price;
                Console.WriteLine("Inserted " + name + ": " + insert.ExecuteNonQuery() + " row");
            }

            ObbetecDataReader reader = new ObbetecCommand("SELECT id, name, price FROM fruit ORDER BY id", connection).ExecuteReader();
            while (reader.Read())
                Console.WriteLine("Row: " + reader.GetInt64(0) + " " + reader.GetString(1) + " " + reader.GetDouble(2));
            reader.Close();
            ObbetecCommand count = new ObbetecCommand("SELECT count(*) FROM fruit", connection);
            Console.WriteLine("Count: " + count.ExecuteScalar());

            // Counting inside the transaction and again after Rollback shows in the output whether
            // the DELETE was undone.
            ObbetecTransaction transaction = connection.BeginTransaction();
            new ObbetecCommand("DELETE FROM fruit", connection).ExecuteNonQuery();
            Console.WriteLine("Count inside the transaction: " + count.ExecuteScalar());
            transaction.Rollback();
            Console.WriteLine("Count after rollback: " + count.ExecuteScalar());

            ObbetecDataAdapter adapter = new ObbetecDataAdapter("SELECT * FROM main.fruit", connection);
            DataTable table = new DataTable();
            adapter.Fill(table);
            // The id is passed as null; the last printout shows whatever id the row holds after
            // Update.
            DataRow cherry = table.Rows.Add(null, "cherry", 3.0);
            table.Rows[0]["price"] = 0.55;
            Console.WriteLine("Adapter updated " + adapter.Update(table) + " rows; cherry got id " + cherry["id"]);

            foreach (DataRow row in connection.GetSchema("tables").Rows)
                Console.WriteLine("Table: " + row["Database"] + "." + row["Name"]);

            ObbetecCommand later = new ObbetecCommand("SELECT name FROM fruit WHERE price > 0.5 ORDER BY name", connection);
            // The next line prints the connection state taken right after BeginExecuteReader
            // returns the reader.
            ObbetecDataReader pending = later.BeginExecuteReader(1);
            Console.WriteLine("Started asynchronously: " + connection.State);
            // Rows are read only once the state is Open again, polling every 10 ms with no
            // timeout.
            while (connection.State != ConnectionState.Open)
                Thread.Sleep(10);
            while (pending.Read())
                Console.WriteLine("Async row: " + pending.GetString(0));
        }
    }
}
