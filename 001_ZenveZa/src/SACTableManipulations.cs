/*
 * Wraps the shared SQLite connection in a singleton that offers generic read, insert, update and
 * delete helpers for table rows. Every helper except MigrateDatabase catches its exceptions and
 * reports failure only through its return value (null, 0, default or false), and dismisses the
 * progress bar in its finally block whether it succeeded or not. Several helpers wait on one
 * SemaphoreSlim, so those calls run one at a time. MigrateDatabase opens its own synchronous
 * connection and rebuilds the photo table once, guided by SQLite's user_version.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensionsAsync.Extensions;

namespace ZenveZa
{
    public class SACTableManipulations
    {

        #region variables
        /// <summary>
        /// Reassigned from SACDBConnection.ConnectionObject on every Instance read, so the helpers
        /// use whatever connection SACDBConnection holds at that moment; it is null until a
        /// SACDBConnection has been constructed.
        /// </summary>
        public static SQLiteAsyncConnection _dbConnection;
        public static SQLiteConnection _dbSyncConnection;
        /// <summary>
        /// A count of 1 makes this a mutex: a second caller waits until the first releases it in
        /// its finally block.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        #endregion

        #region getters/setters

        private static SACTableManipulations _instance;
        /// <summary>
        /// Creates the instance on first read and refreshes the shared connection on every read, so
        /// going through Instance picks up a connection set later.
        /// </summary>
        public static SACTableManipulations Instance
        {
            get
            {
                if(_instance==null)
                {
                    _instance = new SACTableManipulations();
                }
                _dbConnection = SACDBConnection.ConnectionObject;

                return _instance;
            }
        }
        #endregion

        #region Get Data
        /// <summary>
        /// Loads every row of T together with its related children, recursively because of the true
        /// argument. An empty table gives an empty collection, while a failure gives null.
        /// </summary>
        public async Task<ObservableCollection<T>> GetAllData<T>() where T : SACTableModel,new()
        {
            await semaphore.WaitAsync();
            try
            {
                return new ObservableCollection<T>(await _dbConnection.GetAllWithChildrenAsync<T>(null, true));
            }
            catch (Exception)
            {
            }
            finally
            {
                semaphore.Release();
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return null;
        }

        /// <summary>
        /// Sorts by CreatedDate, newest first, and takes the first row. FirstAsync throws on an
        /// empty table, the catch absorbs it, and the method returns default(T), which is null for
        /// these classes.
        /// </summary>
        public async Task<T> GetLastestInsertedRecord<T>() where T : SACTableModel, new()
        {
            try
            {
                return await _dbConnection.Table<T>().OrderByDescending(t => t.CreatedDate).FirstAsync();
            }
            catch (Exception)
            {
            }
            finally
            {
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return default(T);
        }

        /// <summary>
        /// Counts matches by loading every matching row and taking Count. tableName and paramName
        /// are joined into the SQL text while paramValue is bound to the placeholder; a wrong name
        /// makes the query fail and the method returns 0.
        /// </summary>
        public async Task<int> GetRecordCountFromId<T>(string tableName, string paramName, string paramValue)where T:SACTableModel,new()
        {
            try
            {
                string query = "SELECT * FROM " + tableName + " WHERE " + paramName + " = ?";
                var dataFound = await _dbConnection.QueryAsync<T>(query, paramValue);
                return dataFound.Count;
            }
            catch (Exception)
            {
            }
            finally
            {
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return 0;
        }

        /// <summary>
        /// Runs the same query as GetRecordCountFromId but returns the rows; a failure returns null
        /// rather than an empty collection.
        /// </summary>
        public async Task<ObservableCollection<T>> GetRecordsFromId<T>(string tableName,string paramName,string paramValue) where T : SACTableModel, new()
        {
            try
            {
                string query = "SELECT * FROM " + tableName + " WHERE " + paramName + " = ?";
                var dataFound = await _dbConnection.QueryAsync<T>(query, paramValue);
                return new ObservableCollection<T>(dataFound);
            }
            catch (Exception)
            {
            }
            finally
            {
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return null;
        }

        /// <summary>
        /// Runs a LIKE match and appends orderByString, for example an ORDER BY clause, after the
        /// placeholder as given. With isPatternIncludedInValue false the value becomes a prefix
        /// pattern: "AB" binds as "AB%" and matches "ABC" and "AB1", ignoring ASCII case by
        /// SQLite's default. With true, the caller's own wildcards are used as passed.
        /// </summary>
        public async Task<ObservableCollection<T>> GetRecordLikeFrom<T>(string tableName, string paramName, string paramValue,string orderByString = "",bool isPatternIncludedInValue=false) where T:SACTableModel,new()
        {
            try
            {
                string query = "";
                string pattern = "";
                if (isPatternIncludedInValue)
                {
                    query = "SELECT * FROM " + tableName + " WHERE " + paramName + " Like ? "+orderByString;
                    pattern = paramValue;
                }
                else
                {
                    query = "SELECT * FROM " + tableName + " WHERE " + paramName + " Like ? " + orderByString;
                    pattern = paramValue + "%";
                }

                var dataFound = await _dbConnection.QueryAsync<T>(query, pattern);

                return new ObservableCollection<T>(dataFound);
            }
            catch (Exception)
            {
            }
            finally
            {
                SACCommonUtility.Instance.DismisProgressBar();
            }

            return null;
        }
        #endregion

        #region UpdateMethods

        /// <summary>
        /// Updates the row and its cascaded relation children through SQLite-Net Extensions;
        /// returns false on any exception and true otherwise.
        /// </summary>
        public async Task<bool> UpdateDataWithChildren<T>(object item)
        {
            var isSuccess = true;
            try
            {
                await _dbConnection.UpdateWithChildrenAsync(item);
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            finally
            {
                SACCommonUtility.Instance.DismisProgressBar();
            }

            return isSuccess;
        }

        /// <summary>
        /// Inserts item, or replaces the row with the same primary key, together with its cascaded
        /// children, recursively.
        /// </summary>
        public async Task<bool> UpdateorInsertDataWithChildren<T>(object item)
        {
            var isSuccess = true;
            try
            {
                await _dbConnection.InsertOrReplaceWithChildrenAsync(item,true);
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            finally
            {
                SACCommonUtility.Instance.DismisProgressBar();
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns the number of rows updated as sqlite-net reports it, so 0 means either that no
        /// row matched the primary key or that the update threw.
        /// </summary>
        public async Task<int> UpdateData<T>(T item) where T : SACTableModel
        {
            await semaphore.WaitAsync();
            try
            {
                return await _dbConnection.UpdateAsync(item);
            }
            catch (Exception)
            {
            }
            finally
            {
                semaphore.Release();
                SACCommonUtility.Instance.DismisProgressBar();
            }

            return 0;
        }

        #endregion

        #region InsertMethods
        /// <summary>
        /// output is always replaced, either by the InsertAsync row count on success or by 0 on
        /// failure. sqlite-net writes the new auto-increment key back onto item.
        /// </summary>
        public async Task<int> InsertData<T>(T item) where T : SACTableModel
        {
            var output = 1;
            await semaphore.WaitAsync();
            try
            {
                output = await _dbConnection.InsertAsync(item);
            }
            catch (Exception)
            {
                output = 0;
            }
            finally
            {
                semaphore.Release();
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return output;
        }

        /// <summary>
        /// Inserts item and, recursively, its cascaded children; returns false if any part throws.
        /// </summary>
        public async Task<bool> InsertDataWithChildren<T>(object item)
        {
            var isSuccess = true;
            try
            {
                await _dbConnection.InsertWithChildrenAsync(item,true);
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            finally
            {
                SACCommonUtility.Instance.DismisProgressBar();
            }

            return isSuccess;
        }

        /// <summary>
        /// The true argument runs all inserts in one transaction, so one failing row rolls back the
        /// whole batch and the method returns 0. On success it returns the number of rows inserted.
        /// </summary>
        public async Task<int> InsertMultipleData<T>(ObservableCollection<T> items) where T : class
        {
            await semaphore.WaitAsync();
            try
            {
                return await _dbConnection.InsertAllAsync(items, true);
            }
            catch (Exception)
            {
            }
            finally
            {
                semaphore.Release();
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return 0;
        }
        #endregion

        #region DeleteMethods

        /// <summary>
        /// Deletes item and, recursively, its cascaded children, under the semaphore.
        /// </summary>
        public async Task<bool> DeleteAllDataWithChildren<T>(object item) where T : SACTableModel
        {
            var isSuccess = true;
            await semaphore.WaitAsync();
            try
            {
                await _dbConnection.DeleteAsync(item, true);
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            finally
            {
                semaphore.Release();
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return isSuccess;
        }

        /// <summary>
        /// Deletes every item in the collection, with recursive child deletion, under the
        /// semaphore; returns false if any delete throws.
        /// </summary>
        public async Task<bool> DeleteMultipleData<T>(ObservableCollection<T> allItems) where T : SACTableModel
        {
            var isSuccess = true; 
            await semaphore.WaitAsync();
            try
            {
                await _dbConnection.DeleteAllAsync(allItems, true);
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            finally
            {
                semaphore.Release();
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return isSuccess;
        }
        #endregion

        /// <summary>
        /// Inserts a single vehicle row without its children, under the semaphore; returns the row
        /// count, or 0 on failure.
        /// </summary>
        public async Task<int> InsertCarrierRelatedInfo(VehicleInfoTable vehiclaInfo)
        {
            await semaphore.WaitAsync();
            try
            {
                return await _dbConnection.InsertAsync(vehiclaInfo);
            }
            catch (Exception)
            {
            }
            finally
            {
                semaphore.Release();
                SACCommonUtility.Instance.DismisProgressBar();
            }
            return 0;
        }
        /// <summary>
        /// Runs only while user_version is 0 and leaves a database at version 1 or higher
        /// untouched. The using declaration closes this separate connection when the method
        /// returns.
        /// </summary>
        public void MigrateDatabase(string databasePath)
        {
            using var conn = new SQLiteConnection(databasePath, storeDateTimeAsTicks: true);

            var version = conn.ExecuteScalar<int>("pragma user_version");

            if (version == 0)
            {
                conn.RunInTransaction(() =>
                {
                    conn.Execute("PRAGMA foreign_keys = OFF");
                    // Renaming keeps the old rows under a temporary name so they can be copied
                    // into the new layout.
                    conn.Execute("ALTER TABLE InspectionPhotosTable RENAME TO InspectionPhotosTableTemp");
                    // The new layout holds the InspectionPhotosTable columns and the two
                    // SACTableModel dates, stored as bigint ticks.
                    conn.Execute("CREATE TABLE " +
                                 " InspectionPhotosTable ( " +
                                 "InspectionPhotoId integer primary key autoincrement not null , " +
                                 "VehicleId integer " +
                                 ",InspectionId integer " +
                                 ", LocationName varchar " +
                                 ", LocationType integer " +
                                 ", PhotoDate varchar " +
                                 ", CellType integer " +
                                 ", FilePath varchar " +
                                 ", Note varchar " +
                                 ", Latitude float " +
                                 ", Longitude float " +
                                 ", CityName varchar " +
                                 ", State varchar " +
                                 ", InspectionType integer " +
                                 ", ModifiedDate bigint " +
                                 ", CreatedDate bigint " +
                                 ")");

                    // Each photo keeps its inspection and goes to the first vehicle of it, or to
                    // none when the inspection has no vehicle.
                    conn.Execute("INSERT INTO InspectionPhotosTable " +
                                 "(InspectionPhotoId," +
                                 "VehicleId," +
                                 "InspectionId," +
                                 "LocationName," +
                                 "LocationType," +
                                 "PhotoDate," +
                                 "CellType," +
                                 "FilePath," +
                                 "Note," +
                                 "Latitude," +
                                 "Longitude," +
                                 "CityName," +
                                 "State," +
                                 "InspectionType," +
                                 "ModifiedDate," +
                                 "CreatedDate) " +
                                 "Select " +
                                 "i.InspectionPhotoId, " +
                                 "min(v.VehicleId), " +
                                 "i.InspectionId, " +
                                 "i.LocationName, " +
                                 "i.LocationType, " +
                                 "i.PhotoDate, " +
                                 "i.CellType, " +
                                 "i.FilePath, " +
                                 "i.Note, " +
                                 "i.Latitude, " +
                                 "i.Longitude, " +
                                 "i.CityName, " +
                                 "i.State, " +
                                 "i.InspectionType, " +
                                 "i.ModifiedDate, " +
                                 "i.CreatedDate  from InspectionPhotosTableTemp as i left join VehicleInfoTable as v on v.InspectionId = i.InspectionId group by i.InspectionPhotoId");

                    // Example: photo 3 of inspection 7, whose vehicles are 12 and 15, is copied
                    // with VehicleId 12; the group by gives one row per photo. The drop happens
                    // inside the same transaction, so an exception undoes the rename as well.
                    conn.Execute("DROP TABLE InspectionPhotosTableTemp");
                    conn.Execute("PRAGMA foreign_keys = ON");
                    // Set with the copy, so a failed copy leaves version 0 and is retried on the
                    // next launch.
                    conn.Execute("pragma user_version=1");
                });
            }
        }
    }
}
