/*
 * Checks ObbetecDataReader over real results: column metadata, typed getters for each column type,
 * NULL handling, partial byte reads, bounds checks, empty results, and reading after the
 * connection closes. One row is inserted through parameters and a second with only a NULL id, then
 * both are read back in id order.
 */
using System;
using System.Data;
using Obbetec.Data.ObbetecClient;
using Xunit;

namespace Obbetec.Data.Tests
{
    [Collection("server")]
    public class ReaderTests
    {
        [Fact]
        public void ReaderReturnsTypedValuesNullsNamesAndTypes()
        {
            DateTime when = new DateTime(2024, 5, 17, 10, 30, 0);
            Guid guid = Guid.NewGuid();
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                // The TIMESTAMP and DATETIMEOFFSET columns are filled from SQL literals and later
                // read back as strings.
                ServerFixture.Execute(connection, "CREATE TABLE typed(id INTEGER PRIMARY KEY, small SMALLINT, whole INT, big BIGINT," +
                    " single FLOAT, dbl DOUBLE, moment DATETIME, name VARCHAR(20), wide NVARCHAR(20), data BLOB, tag GUID," +
                    " stamp TIMESTAMP, offset DATETIMEOFFSET)");
                ObbetecCommand insert = new ObbetecCommand("INSERT INTO typed(small, whole, big, single, dbl, moment, name, wide, data, tag, stamp, offset)" +
                    " VALUES(@small, @whole, @big, @single, @dbl, @moment, @name, @wide, @data, @tag, '2024-01-02 03:04:05', '2024-01-02T03:04:05+02:00')", connection);
                insert.Parameters.Add(new ObbetecParameter("small", (short)-7));
                insert.Parameters.Add(new ObbetecParameter("whole", 123456));
                // 1L << 40 is 1099511627776, beyond the int range, so the BIGINT must keep all 64
                // bits.
                insert.Parameters.Add(new ObbetecParameter("big", 1L << 40));
                // Only this value gets an explicit type; the other parameters are built from name
                // and value alone.
                insert.Parameters.Add(new ObbetecParameter("single", ObbetecDbType.Float) { Value = 1.5f });
                insert.Parameters.Add(new ObbetecParameter("dbl", 2.25));
                insert.Parameters.Add(new ObbetecParameter("moment", when));
                insert.Parameters.Add(new ObbetecParameter("name", "plain"));
                insert.Parameters.Add(new ObbetecParameter("wide", "wide \u00e9\u4e2d"));
                insert.Parameters.Add(new ObbetecParameter("data", new byte[] { 1, 2, 3, 200 }));
                insert.Parameters.Add(new ObbetecParameter("tag", guid));
                Assert.Equal(1, insert.ExecuteNonQuery());
                // The NULL id is filled with 2 by the INTEGER PRIMARY KEY column, and every other
                // column of this row stays NULL.
                ServerFixture.Execute(connection, "INSERT INTO typed(id) VALUES(NULL)");

                ObbetecDataReader reader = new ObbetecCommand("SELECT * FROM typed ORDER BY id", connection).ExecuteReader();
                Assert.True(reader.HasRows);
                Assert.Equal(13, reader.FieldCount);
                Assert.Equal("moment", reader.GetName(6));
                // GetOrdinal ignores case and returns -1 for an unknown name instead of throwing.
                Assert.Equal(6, reader.GetOrdinal("MOMENT"));
                Assert.Equal(-1, reader.GetOrdinal("missing"));
                // The INTEGER PRIMARY KEY column reports long, and the DATETIMEOFFSET column
                // reports string.
                Assert.Equal(typeof(long), reader.GetFieldType(0));
                Assert.Equal(typeof(short), reader.GetFieldType(1));
                Assert.Equal(typeof(float), reader.GetFieldType(4));
                Assert.Equal(typeof(DateTime), reader.GetFieldType(6));
                Assert.Equal(typeof(Guid), reader.GetFieldType(10));
                Assert.Equal(typeof(string), reader.GetFieldType(12));

                Assert.True(reader.Read());
                Assert.Equal(1L, reader.GetInt64(0));
                Assert.Equal((short)-7, reader.GetInt16(1));
                Assert.Equal(123456, reader.GetInt32(2));
                Assert.Equal(1L << 40, reader.GetInt64(3));
                Assert.Equal(1.5f, reader.GetFloat(4));
                Assert.Equal(2.25, reader.GetDouble(5));
                Assert.Equal(when, reader.GetDateTime(6));
                Assert.Equal("plain", reader.GetString(7));
                Assert.Equal("wide \u00e9\u4e2d", reader["wide"]);
                byte[] buffer = new byte[10];
                // With a null buffer GetBytes returns the full length, 4. From offset 2 it copies
                // only what remains, bytes 3 and 200, so it returns 2 though the buffer holds 10.
                Assert.Equal(4L, reader.GetBytes(9, 0, null, 0, 0));
                Assert.Equal(2L, reader.GetBytes(9, 2, buffer, 0, 10));
                Assert.Equal(new byte[] { 3, 200 }, new[] { buffer[0], buffer[1] });
                Assert.Equal(guid, reader.GetGuid(10));
                Assert.Equal("2024-01-02 03:04:05", reader.GetString(11));
                Assert.Equal("2024-01-02T03:04:05+02:00", reader.GetString(12));
                Assert.False(reader.IsDBNull(1));

                Assert.True(reader.Read());
                Assert.Equal(2L, reader.GetInt64(0));
                Assert.True(reader.IsDBNull(1));
                // GetValue on a NULL column returns DBNull.Value, in line with IsDBNull.
                Assert.Equal(DBNull.Value, reader.GetValue(9));
                Assert.False(reader.Read());
                reader.Close();
            }
        }

        [Fact]
        public void ReaderOfAnEmptyResultHasNoRowsAndKeepsItsFields()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                // An empty result still describes its one column, and HasRows is false before any
                // Read.
                ObbetecDataReader reader = new ObbetecCommand("SELECT 1 AS one WHERE 0", connection).ExecuteReader();
                Assert.False(reader.HasRows);
                Assert.Equal(1, reader.FieldCount);
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void ReaderRejectsAnIndexOutOfRange()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ObbetecDataReader reader = new ObbetecCommand("SELECT 1, 2", connection).ExecuteReader();
                Assert.True(reader.Read());
                // Index 2 of a two-column row and index -1 both throw IndexOutOfRangeException.
                Assert.Throws<IndexOutOfRangeException>(() => reader.GetValue(2));
                Assert.Throws<IndexOutOfRangeException>(() => reader.GetName(-1));
                object[] values = new object[4];
                // GetValues fills only as many slots as there are columns and returns that count,
                // leaving the later slots null.
                Assert.Equal(2, reader.GetValues(values));
                Assert.Equal(2L, values[1]);
                Assert.Null(values[2]);
            }
        }

        [Fact]
        public void ReaderIsReadAfterItsConnectionCloses()
        {
            ObbetecConnection connection = ServerFixture.Open();
            // The test expects both rows to stay readable after Close, so reading does not need
            // the live connection.
            ObbetecDataReader reader = new ObbetecCommand("SELECT 'kept' UNION ALL SELECT 'too'", connection).ExecuteReader();
            connection.Close();
            Assert.True(reader.Read());
            Assert.Equal("kept", reader.GetString(0));
            Assert.True(reader.Read());
            Assert.False(reader.Read());
        }
    }
}
