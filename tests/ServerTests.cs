/*
 * Tests lizardServer's discovery of servers, instances and catalogs and the connection strings it
 * builds. It then tests lizardSQLSource's commands, readers, column metadata and error reporting
 * against the Lizard catalog. Data written by the source is checked through Lizard.Scalar's
 * separate connection. The error test clears the static global error state at its end, because
 * other tests read the same fields.
 */
using System.Linq;
using Xunit;

namespace LizardControls.Tests
{
    public class ServerTests
    {
        [Fact]
        public void ConnectFindsTheServerItsInstanceAndCatalogs()
        {
            var server = Lizard.Server();

            // Lizard.Server never sets ServerName or InstanceName, so Connect itself fills the
            // lists and picks localhost and LIZARD from them.
            Assert.Contains("localhost", server.Servers);
            Assert.Equal(new[] { "LIZARD" }, server.ServerInstance);
            Assert.Contains("Lizard", server.Catalogs);
            Assert.True(server.GetCatalogs());
            Assert.Equal("localhost", server.ServerName);
            Assert.Equal("LIZARD", server.InstanceName);
            Assert.Equal("Lizard", server.InitialCatalog);
            // The parts follow in a fixed order: Data Source as server\instance, the catalog, the
            // timeout, then Pwd and Uid when credentials are set.
            Assert.Equal("Data Source=localhost\\LIZARD;Initial Catalog=Lizard;Connect Timeout=50;Pwd=" + Lizard.Password + ";Uid=" + Lizard.Login,
                server.BuildConnectionString());

            // With no instance chosen, the first installed one is offered.
            server.InstanceName = "";
            Assert.Equal("LIZARD", server.InstanceName);
        }

        [Fact]
        public void ConnectionStringWithoutCredentialsUsesIntegratedSecurityAndOptionalSettings()
        {
            var server = new lizardServer();
            server.ServerName = "SRV";
            // The instance "(none)" leaves Data Source as the bare server name.
            server.InstanceName = "(none)";
            server.IncludeSqlOptional = true;
            server.CurrentLanguage = "English";

            // With no user id, Integrated Security=True takes the place of Pwd and Uid.
            // IncludeSqlOptional appends the optional keys in alphabetical order, with
            // CurrentLanguage filling Current Language.
            Assert.Equal("Data Source=SRV;Connect Timeout=50;Integrated Security=True;Async=False;Context Connection=False;"
                + "Current Language=English;Encrypt=False;Enlist=False;Packet Size=8192;Persist Security Info=False;"
                + "Replication=False;User Instance=False", server.BuildConnectionString());
        }

        [Fact]
        public void GetCatalogsOfANetworkServerNeedsBothCredentials()
        {
            var server = new lizardServer();
            server.UserID = Lizard.Login;
            server.ServerName = "localhost";

            // A user id without a password makes GetCatalogs fail for a server given by name.
            Assert.False(server.GetCatalogs());
        }

        [Fact]
        public void StatementsReadRowsByNameAndRunInATransaction()
        {
            var source = Lizard.Source();
            // newCommand returns the command and also keeps it on the source; ExecSQL(null) below
            // runs the command kept there.
            var command = source.newCommand(source.ServerSource, "SELECT CustomerId, Name FROM Customers WHERE CustomerId = 1");
            Assert.True(source.ExecuteReader(command));
            Assert.True(source.read());
            Assert.Equal("Alice", source.get("Name"));
            source.terminate();

            source.newCommand(source.ServerSource, "INSERT INTO Categories (Name) VALUES ('Wholesale')");
            Assert.True(source.ExecSQL(null));
            // The count is read over a separate connection, which shows the insert was committed
            // and not only run.
            Assert.Equal(1, (int)Lizard.Scalar("SELECT COUNT(*) FROM Categories WHERE Name = 'Wholesale'"));
        }

        [Fact]
        public void ColumnDefinitionsGiveTypeLengthAndNullability()
        {
            var source = Lizard.Source();

            // FieldData yields three-dimensional arrays; in the last one, index [0, k, 0] with k =
            // 0, 1 and 2 gives the Name column's name, type and length.
            var name = source.FieldData("Customers", "Name", source.ServerSource).Last();
            Assert.Equal(new[] { "Name", "varchar", "50" }, new[] { name[0, 0, 0], name[0, 1, 0], name[0, 2, 0] });
            Assert.False(source.AllowNull("Customers", "Name", source));
            Assert.True(source.AllowNull("Customers", "City", source));
            // A column that does not exist reports false, the same as a NOT NULL column.
            Assert.False(source.AllowNull("Customers", "NoSuchColumn", source));
            // getDataValueByType uses Amount's column type to return the value as quoted SQL text,
            // so 2.5 becomes '2.50'.
            Assert.Equal("'2.50'", sqlWorker.getDataValueByType(source, "Amount", "Orders", "2.5", true));
            // The metadata lookups leave the source's reader closed.
            Assert.True(source.Reader.IsClosed);
        }

        [Fact]
        public void InheritStaticServerSharesTheProcessServer()
        {
            var source = new lizardSQLSource();
            source.InheritStaticServer = true;
            // True points the source at the process-wide static_worker.Server, and false clears it
            // to null.
            Assert.Same(static_worker.Server, source.ServerSource);
            source.InheritStaticServer = false;
            Assert.Null(source.ServerSource);
        }

        [Fact]
        public void AServerErrorReachesLastError()
        {
            var source = Lizard.Source();
            var command = source.newCommand(source.ServerSource, "SELECT * FROM NoSuchTable");

            Assert.False(source.ExecuteReader(command));
            // A failure is reported through the static global.error and global.lastError, which
            // carry the server's message text.
            Assert.True(global.error);
            Assert.Contains("no such table: NoSuchTable", global.lastError);

            // A batch stopped by its first statement is rolled back and leaves the session usable.
            source.newCommand(source.ServerSource, "INSERT INTO Nowhere (x) VALUES (1)\r\nINSERT INTO Categories (Name) VALUES ('Lou')");
            // Both statements travel in one command separated by CRLF, and the failing first
            // statement makes ExecSQL return false.
            Assert.False(source.ExecSQL(null));
            Assert.Contains("no such table: Nowhere", global.lastError);
            Assert.Equal(0, (int)Lizard.Scalar("SELECT COUNT(*) FROM Categories WHERE Name = 'Lou'"));
            // Setting a name to itself changes no data, so this check leaves the table as it was.
            source.newCommand(source.ServerSource, "UPDATE Categories SET Name = Name WHERE CategoryId = 1");
            Assert.True(source.ExecSQL(null));
            // The error flag and text are static, so they are cleared for later tests.
            global.error = false;
            global.lastError = "";
        }
    }
}
