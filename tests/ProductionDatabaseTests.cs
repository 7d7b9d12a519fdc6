/*
 * Seeds rows of the device_state table directly over Npgsql, then checks how PriroRio.DB and
 * Device_SAP report them. Store writes or removes a row before each test builds its own DB, so
 * every test sees the state it set up no matter what earlier runs left behind. Each test uses its
 * own serial number, so the tests do not disturb one another.
 */
using System;
using Npgsql;
using PageTypeDefinition;
using PriroRio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PriroRio.DB against the PostgreSQL database that .ci/run prepares (PGHOST, PGDATABASE,
    /// PGUSER, PGPASSWORD).
    /// </summary>
    public class ProductionDatabaseTests
    {
        private static string Name { get { return Environment.GetEnvironmentVariable("PGDATABASE"); } }

        private static string Server { get { return Environment.GetEnvironmentVariable("PGHOST"); } }

        /// <summary>
        /// Upserts the state for a serial number, or deletes its row when state is null. ON
        /// CONFLICT needs a unique constraint on serial_number in PostgreSQL, and it makes reruns
        /// overwrite the row instead of failing.
        /// </summary>
        private static void Store(int sn, ProductionState? state)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder { Host = Server, Database = Name }.ConnectionString))
            {
                connection.Open();
                string sql = null == state
                    ? "DELETE FROM device_state WHERE serial_number = @sn"
                    : "INSERT INTO device_state (serial_number, state) VALUES (@sn, @state) ON CONFLICT (serial_number) DO UPDATE SET state = @state";
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("sn", sn);
                    // With a null state GetValueOrDefault yields 0, and the DELETE statement does
                    // not reference @state.
                    command.Parameters.AddWithValue("state", (int)state.GetValueOrDefault());
                    command.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void ProducedDeviceIsInProductionAndDataSavedIsNot()
        {
            Store(7100001, ProductionState.DeviceProduced);
            Store(7100002, ProductionState.DeviceDataSaved);
            DB database = new DB();

            Device_SAP produced = new Device_SAP { SN = 7100001 };
            // InProduction is given the name and server and opens the database itself. A
            // DeviceProduced row yields true and also sets IsInProduction, while DeviceDataSaved
            // yields false.
            Assert.True(produced.InProduction(database, Name, Server));
            Assert.True(produced.IsInProduction);

            Device_SAP saved = new Device_SAP { SN = 7100002 };
            Assert.False(saved.InProduction(database, Name, Server));
        }

        [Fact]
        public void UnknownSerialNumberIsNotInDatabase()
        {
            // Removing the row makes the serial number absent even if an earlier run inserted it.
            Store(7100003, null);
            DB database = new DB();
            Assert.True(database.OpenDB(Name, Server));
            Assert.Equal(ProductionState.DeviceNotInDatabase, database.GetDeviceState(7100003));
        }

        [Fact]
        public void ClosedDatabaseAnswersDatabaseNotOpen()
        {
            DB database = new DB();
            // Before any OpenDB call, and again after one that fails, GetDeviceState answers
            // DatabaseNotOpen.
            Assert.Equal(ProductionState.DatabaseNotOpen, database.GetDeviceState(7100001));
            Assert.False(database.OpenDB("no_such_database", Server));
            Assert.False(database.IsOpen());
            Assert.Equal(ProductionState.DatabaseNotOpen, database.GetDeviceState(7100001));
        }
    }
}
