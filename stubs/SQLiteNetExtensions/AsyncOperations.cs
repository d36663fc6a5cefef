// Stand-in for the SQLiteNetExtensionsAsync package (SQLiteNetExtensionsAsync.Extensions): the
// with-children operations on an async connection, run off the caller's thread under the
// connection's lock, as the real package does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SQLiteNetExtensionsAsync.Extensions
{
    internal static class Locked
    {
        public static Task<T> Run<T>(SQLiteAsyncConnection async, Func<SQLiteConnection, T> work) => Task.Run(() =>
        {
            var conn = async.GetConnection();
            using (conn.Lock()) return work(conn);
        });

        public static Task Run(SQLiteAsyncConnection async, Action<SQLiteConnection> work) =>
            Run(async, conn => { work(conn); return true; });
    }

    public static class ReadOperations
    {
        public static Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
            => Locked.Run(conn, c => c.GetAllWithChildren(filter, recursive));

        public static Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false) where T : new()
            => Locked.Run(conn, c => c.GetWithChildren<T>(pk, recursive));
    }

    public static class WriteOperations
    {
        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection conn, object element)
            => Locked.Run(conn, c => c.UpdateWithChildren(element));

        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false)
            => Locked.Run(conn, c => c.InsertWithChildren(element, recursive));

        public static Task InsertOrReplaceWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false)
            => Locked.Run(conn, c => c.InsertOrReplaceWithChildren(element, recursive));

        public static Task DeleteAsync(this SQLiteAsyncConnection conn, object element, bool recursive)
            => Locked.Run(conn, c => c.Delete(element, recursive));

        public static Task DeleteAllAsync(this SQLiteAsyncConnection conn, IEnumerable objects, bool recursive = false)
            => Locked.Run(conn, c => c.DeleteAll(objects, recursive));
    }
}
