using System;
using System.Data;
using Npgsql;

namespace PriroRio
{
    /// <summary>
    /// The production database: the production state of each device, stored by serial number in
    /// the table of ProductionDatabase.sql. User and password come from the PGUSER and PGPASSWORD
    /// environment.
    /// </summary>
    public class DB
    {
        private NpgsqlConnection m_Connection = null;

        /// <summary>
        /// Opens the database name on the host server; false when it cannot.
        /// </summary>
        public bool OpenDB(string name, string server)
        {
            try
            {
                NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder { Host = server, Database = name };
                m_Connection = new NpgsqlConnection(builder.ConnectionString);
                m_Connection.Open();
            }
            catch (Exception)
            {
                m_Connection = null;
            }
            return IsOpen();
        }

        public bool IsOpen()
        {
            return null != m_Connection && ConnectionState.Open == m_Connection.State;
        }

        public ProductionState GetDeviceState(int sn)
        {
            ProductionState state = ProductionState.DatabaseNotOpen;
            try
            {
                if (IsOpen())
                {
                    using (NpgsqlCommand command = new NpgsqlCommand("SELECT state FROM device_state WHERE serial_number = @sn", m_Connection))
                    {
                        command.Parameters.AddWithValue("sn", sn);
                        object stored = command.ExecuteScalar();
                        state = null == stored ? ProductionState.DeviceNotInDatabase : (ProductionState)Convert.ToInt32(stored);
                    }
                }
            }
            catch (Exception)
            {
                state = ProductionState.DeviceQueryError;
            }
            return state;
        }
    }
}
