/*
 * Owns the single static SQLiteAsyncConnection that SACTableManipulations reads through
 * ConnectionObject. The constructor opens the connection only on the first call, so later
 * instances reuse it whatever path they are given. CreateAllTablesInitially creates the tables on
 * that connection, so it must run after a SACDBConnection has been constructed.
 */
using System.Threading.Tasks;
using SQLite;

namespace ZenveZa
{
    public class SACDBConnection
    {
        private readonly SQLiteConnectionString _connectionParameters;


        private static SQLiteAsyncConnection _dbConnection;
        public static SQLiteAsyncConnection DbConnection
        {
            get
            {
                return _dbConnection;
            }
            set
            {
                _dbConnection = value;
            }
        }

        public static SQLiteAsyncConnection ConnectionObject
        {
            get
            {
                return _dbConnection;
            }
        }

        public SACDBConnection(string databasePath)
        {
            if (_dbConnection== null)
            {
                // Stores DateTime values as ticks; MigrateDatabase opens with the same setting, so
                // both connections read the bigint date columns the same way.
                DbConnection = new SQLiteAsyncConnection(databasePath, storeDateTimeAsTicks: true);
            }
        }

        public async Task CreateAllTablesInitially()
        {
                await _dbConnection.CreateTableAsync<UserProfileTable>();
                await _dbConnection.CreateTableAsync<InspectionsTable>();
                await _dbConnection.CreateTableAsync<CarrierInfoTable>();
                await _dbConnection.CreateTableAsync<VehicleInfoTable>();
                await _dbConnection.CreateTableAsync<InspectionPhotosTable>();

        }
    }
}
