/*
 * Checks how ObbetecParameter values reach the server and come back. Input parameters are typed by
 * DbType, by ObbetecDbType, or built from the value alone. Wrong or unmapped types are refused,
 * null values arrive as SQL NULL, and Output parameters are filled from variables declared in the
 * batch or procedure once the command finishes. Names are written with or without the @ prefix.
 */
using System;
using System.Data;
using Obbetec.Data.ObbetecClient;
using Xunit;

namespace Obbetec.Data.Tests
{
    [Collection("server")]
    public class ParameterTests
    {
        [Fact]
        public void InputParametersTakeTheirTypeFromDbType()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                // typeof reports the server-side type of the bound value, so integer confirms that
                // Int64 binds as an integer.
                ObbetecCommand command = new ObbetecCommand("SELECT typeof(@whole), @whole + 1, @text || '!'", connection);
                ObbetecParameter whole = (ObbetecParameter)command.CreateParameter();
                // This name keeps its @ prefix while the other parameter omits it. Both bind to @
                // placeholders in the text.
                whole.ParameterName = "@whole";
                whole.DbType = DbType.Int64;
                whole.Value = 41L;
                command.Parameters.Add(whole);
                command.Parameters.Add(new ObbetecParameter("text", ObbetecDbType.NVarChar) { Value = "hi" });
                ObbetecDataReader reader = command.ExecuteReader();
                Assert.True(reader.Read());
                Assert.Equal("integer", reader.GetString(0));
                Assert.Equal(42L, reader.GetInt64(1));
                Assert.Equal("hi!", reader.GetString(2));
            }
        }

        [Fact]
        public void ValuesOfTheWrongTypeOrNoTypeAreRefused()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ObbetecCommand wrongType = new ObbetecCommand("SELECT @n", connection);
                wrongType.Parameters.Add(new ObbetecParameter("n", ObbetecDbType.Int) { Value = "text" });
                // A string on an Int parameter is refused with ArgumentException.
                Assert.Throws<ArgumentException>(() => wrongType.ExecuteScalar());

                ObbetecCommand noType = new ObbetecCommand("SELECT @n", connection);
                noType.Parameters.Add(new ObbetecParameter("n", true));
                // A bool value has no mapped type, and the thrown exception is matched only by its
                // type name.
                Assert.Equal("UnsupportedDataType", Assert.ThrowsAny<Exception>(() => noType.ExecuteScalar()).GetType().Name);

                // Setting DbType to Decimal throws ServerException at once, with no command run.
                Assert.Throws<ServerException>(() => new ObbetecParameter().DbType = DbType.Decimal);
            }
        }

        [Fact]
        public void NullParametersAreSentAsNull()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ObbetecCommand command = new ObbetecCommand("SELECT @a IS NULL AND @b IS NULL", connection);
                // DBNull.Value and a never-assigned Value both go out as NULL, so the expression
                // is true and comes back as 1L.
                command.Parameters.Add(new ObbetecParameter("a", ObbetecDbType.Int) { Value = DBNull.Value });
                command.Parameters.Add(new ObbetecParameter("b", ObbetecDbType.VarChar));
                Assert.Equal(1L, command.ExecuteScalar());
            }
        }

        [Fact]
        public void OutputParametersReceiveBatchVariables()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                // Each DECLARE and SET makes a batch variable that fills the Output parameter of
                // the same name. That gives total 21 * 2 = 42 and label n=21, while none, declared
                // but never set, returns DBNull.Value.
                ObbetecCommand command = new ObbetecCommand("DECLARE @total Int\nSET @total=@a * 2\nDECLARE @label NChar\nSET @label='n=' || @a\nDECLARE @none Int", connection);
                command.Parameters.Add(new ObbetecParameter("a", 21));
                command.Parameters.Add(new ObbetecParameter("total", ObbetecDbType.Int) { Direction = ParameterDirection.Output });
                command.Parameters.Add(new ObbetecParameter("label", ObbetecDbType.NVarChar) { Direction = ParameterDirection.Output });
                command.Parameters.Add(new ObbetecParameter("none", ObbetecDbType.Int) { Direction = ParameterDirection.Output });
                command.ExecuteNonQuery();
                Assert.Equal(42, command.Parameters["total"].Value);
                Assert.Equal("n=21", command.Parameters["label"].Value);
                Assert.Equal(DBNull.Value, command.Parameters["none"].Value);
            }
        }

        [Fact]
        public void StoredProceduresRunWithTheirParameters()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ServerFixture.Execute(connection, "CREATE TABLE procedural(name TEXT)");
                ServerFixture.Execute(connection, "CREATE PROCEDURE add_name AS\nINSERT INTO procedural VALUES(@name);\nDECLARE @count Int\nSET @count=(SELECT count(*) FROM procedural)");
                // With CommandType.StoredProcedure the text is the procedure name. The 1 returned
                // is the row the procedure inserts, and count comes from the procedure's declared
                // variable.
                ObbetecCommand call = new ObbetecCommand("add_name", connection) { CommandType = CommandType.StoredProcedure };
                call.Parameters.Add(new ObbetecParameter("name", "one"));
                call.Parameters.Add(new ObbetecParameter("count", ObbetecDbType.Int) { Direction = ParameterDirection.Output });
                Assert.Equal(1, call.ExecuteNonQuery());
                Assert.Equal(1, call.Parameters["count"].Value);
                Assert.Equal("one", new ObbetecCommand("SELECT name FROM procedural", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void UnknownProcedureRaisesServerError()
        {
            using (ObbetecConnection connection = ServerFixture.Open())
            {
                ObbetecCommand call = new ObbetecCommand("no_such_procedure", connection) { CommandType = CommandType.StoredProcedure };
                ServerException error = Assert.Throws<ServerException>(() => call.ExecuteNonQuery());
                // The server reports an unknown procedure with this exact message.
                Assert.Equal("Unknown procedure name", error.Message);
            }
        }
    }
}
