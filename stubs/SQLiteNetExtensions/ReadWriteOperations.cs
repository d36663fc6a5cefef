// Stand-in for the SQLiteNetExtensions package (SQLiteNetExtensions.Extensions): the
// with-children operations on a plain sqlite-net connection, each in one transaction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>Fills the relationship properties; recursively through those that cascade reads.</summary>
        public static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false)
        {
            Relations.LoadChildren(conn, element, recursive, new HashSet<(Type, object)>());
        }

        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var rows = (filter != null ? query.Where(filter) : query).ToList();
            foreach (var row in rows) conn.GetChildren(row, recursive);
            return rows;
        }
    }

    public static class WriteOperations
    {
        /// <summary>Updates the row and writes the rows its relationships hold (see InsertOrReplaceWithChildren).</summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            conn.RunInTransaction(() => Relations.Save(conn, element, WriteMode.Update, false, new HashSet<object>()));
        }

        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.RunInTransaction(() => Relations.Save(conn, element, WriteMode.Insert, recursive, new HashSet<object>()));
        }

        /// <summary>
        /// Inserts or replaces the row, then its children with their foreign keys set (new ones get
        /// their own keys); stored children missing from a loaded list are deleted.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.RunInTransaction(() => Relations.Save(conn, element, WriteMode.InsertOrReplace, recursive, new HashSet<object>()));
        }

        /// <summary>Deletes the row; when recursive, first its children through the relationships that cascade deletes.</summary>
        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            conn.RunInTransaction(() => Relations.Delete(conn, element, recursive, new HashSet<object>()));
        }

        public static void DeleteAll(this SQLiteConnection conn, IEnumerable objects, bool recursive = false)
        {
            var rows = objects.Cast<object>().ToList();
            conn.RunInTransaction(() =>
            {
                var seen = new HashSet<object>();
                foreach (var row in rows) Relations.Delete(conn, row, recursive, seen);
            });
        }
    }
}
