// Stand-in for the SQLiteNetExtensions package: the engine behind the with-children reads,
// writes and recursive deletes, done by reflection over the relationship attributes on top of
// sqlite-net. A foreign key is found by its name (when the attribute gives one) or as the
// property whose [ForeignKey] points at the other table.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal sealed class Relationship
    {
        public PropertyInfo Property;
        public RelationshipAttribute Attribute;
        public Type Target;            // the related table (element type for a list)
        public bool IsMany;
        public PropertyInfo OwnKey;    // key on this row pointing at the target (many-to-one, one-to-one)
        public PropertyInfo TargetKey; // key on the target rows pointing back here (one-to-many, inverse one-to-one)

        public bool Cascades(CascadeOperation op) => (Attribute.CascadeOperations & op) == op;
    }

    internal enum WriteMode { Insert, InsertOrReplace, Update }

    internal static class Relations
    {
        private static readonly ConcurrentDictionary<Type, List<Relationship>> Cache = new ConcurrentDictionary<Type, List<Relationship>>();

        public static List<Relationship> Of(Type type) => Cache.GetOrAdd(type, Describe);

        private static List<Relationship> Describe(Type type)
        {
            var result = new List<Relationship>();
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attr = p.GetCustomAttribute<RelationshipAttribute>(true);
                if (attr == null) continue;
                var rel = new Relationship { Property = p, Attribute = attr };
                if (attr is OneToManyAttribute)
                {
                    rel.IsMany = true;
                    rel.Target = ElementType(p.PropertyType);
                    rel.TargetKey = ForeignKey(rel.Target, type, attr.InverseForeignKey)
                        ?? throw new InvalidOperationException($"{rel.Target.Name} has no foreign key to {type.Name} for {type.Name}.{p.Name}");
                }
                else
                {
                    rel.Target = p.PropertyType;
                    rel.OwnKey = ForeignKey(type, rel.Target, attr.ForeignKey);
                    if (rel.OwnKey == null && attr is OneToOneAttribute)
                        rel.TargetKey = ForeignKey(rel.Target, type, null);
                    if (rel.OwnKey == null && rel.TargetKey == null)
                        throw new InvalidOperationException($"No foreign key between {type.Name} and {rel.Target.Name} for {type.Name}.{p.Name}");
                }
                result.Add(rel);
            }
            return result;
        }

        private static PropertyInfo ForeignKey(Type holder, Type pointsAt, string name)
        {
            var props = holder.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            if (!string.IsNullOrEmpty(name)) return props.FirstOrDefault(p => p.Name == name);
            return props.FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == pointsAt)
                ?? props.FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType?.IsAssignableFrom(pointsAt) == true);
        }

        private static Type ElementType(Type listType)
        {
            if (listType.IsArray) return listType.GetElementType();
            var enumerable = listType.IsGenericType && listType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? listType
                : listType.GetInterfaces().First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable.GetGenericArguments()[0];
        }

        private static IEnumerable<object> Items(Relationship rel, object value)
        {
            if (value == null) return Enumerable.Empty<object>();
            return rel.IsMany ? ((IEnumerable)value).Cast<object>().Where(o => o != null).ToList() : new[] { value };
        }

        private static object MakeCollection(Type listType, Type element, IList<object> rows)
        {
            if (listType.IsArray)
            {
                var array = Array.CreateInstance(element, rows.Count);
                for (int i = 0; i < rows.Count; i++) array.SetValue(rows[i], i);
                return array;
            }
            var list = listType.IsInterface || listType.IsAbstract
                ? (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element))
                : (IList)Activator.CreateInstance(listType);
            foreach (var row in rows) list.Add(row);
            return list;
        }

        private static object PrimaryKey(SQLiteConnection conn, object row) => conn.GetMapping(row.GetType()).PK?.GetValue(row);

        private static object ConvertKey(object value, Type to)
        {
            if (value == null) return null;
            var type = Nullable.GetUnderlyingType(to) ?? to;
            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
        }

        private static bool IsDefault(object value) =>
            value == null || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));

        /// <summary>Rows of the relationship's target whose key points at the given parent key, in key order.</summary>
        private static List<object> StoredChildren(SQLiteConnection conn, Relationship rel, object parentKey)
        {
            var map = conn.GetMapping(rel.Target);
            var column = map.FindColumnWithPropertyName(rel.TargetKey.Name).Name;
            var order = map.PK != null ? $" order by \"{map.PK.Name}\"" : "";
            return conn.Query(map, $"select * from \"{map.TableName}\" where \"{column}\" = ?{order}", parentKey);
        }

        private static object StoredTarget(SQLiteConnection conn, Relationship rel, object row)
        {
            var key = rel.OwnKey.GetValue(row);
            return IsDefault(key) ? null : conn.Find(key, conn.GetMapping(rel.Target));
        }

        // ---- reads ----

        public static void LoadChildren(SQLiteConnection conn, object row, bool recursive, HashSet<(Type, object)> seen)
        {
            var pk = PrimaryKey(conn, row);
            seen.Add((row.GetType(), pk));
            foreach (var rel in Of(row.GetType()))
            {
                object value;
                if (rel.OwnKey != null)
                    value = StoredTarget(conn, rel, row);
                else
                {
                    var rows = StoredChildren(conn, rel, pk);
                    value = rel.IsMany ? MakeCollection(rel.Property.PropertyType, rel.Target, rows) : rows.FirstOrDefault();
                }
                rel.Property.SetValue(row, value);

                if (!recursive || !rel.Cascades(CascadeOperation.CascadeRead)) continue;
                foreach (var child in Items(rel, value))
                    if (!seen.Contains((child.GetType(), PrimaryKey(conn, child))))
                        LoadChildren(conn, child, true, seen);
            }
        }

        // ---- writes ----

        private static void WriteRow(SQLiteConnection conn, object row, WriteMode mode)
        {
            var map = conn.GetMapping(row.GetType());
            bool isNew = map.HasAutoIncPK && IsDefault(map.PK.GetValue(row));
            switch (mode)
            {
                case WriteMode.Insert: conn.Insert(row); break;
                // A new row (key still 0) gets its own autoincrement key instead of replacing row 0.
                case WriteMode.InsertOrReplace: if (isNew) conn.Insert(row); else conn.InsertOrReplace(row); break;
                case WriteMode.Update: conn.Update(row); break;
            }
        }

        /// <summary>
        /// Writes the row and the rows its relationships hold, with their keys set. The rows
        /// directly held are always written; deeper levels when recursive and the relationship
        /// cascades inserts. Replacing or updating also deletes stored children that are no
        /// longer in a loaded list (recursively when that relationship cascades deletes).
        /// </summary>
        public static void Save(SQLiteConnection conn, object row, WriteMode mode, bool recursive, HashSet<object> seen)
        {
            seen.Add(row);
            // In Update mode this stub still writes every held child row with InsertOrReplace. The
            // real package's UpdateWithChildren updates only this row and the foreign keys of its
            // related rows; it does not write the related rows themselves.
            var childMode = mode == WriteMode.Insert ? WriteMode.Insert : WriteMode.InsertOrReplace;
            var rels = Of(row.GetType());

            // Rows this one points at go first, so that their keys are known.
            foreach (var rel in rels.Where(r => r.OwnKey != null))
            {
                var target = rel.Property.GetValue(row);
                if (target == null) continue;
                if (!seen.Contains(target)) SaveChild(conn, rel, target, childMode, recursive, seen);
                rel.OwnKey.SetValue(row, ConvertKey(PrimaryKey(conn, target), rel.OwnKey.PropertyType));
            }

            WriteRow(conn, row, mode);
            var pk = PrimaryKey(conn, row);

            foreach (var rel in rels.Where(r => r.TargetKey != null))
            {
                var value = rel.Property.GetValue(row);
                if (value == null) continue; // not loaded: stored children stay as they are
                var children = Items(rel, value).ToList();
                foreach (var child in children)
                {
                    rel.TargetKey.SetValue(child, ConvertKey(pk, rel.TargetKey.PropertyType));
                    if (!seen.Contains(child)) SaveChild(conn, rel, child, childMode, recursive, seen);
                }
                if (mode == WriteMode.Insert) continue;
                var keep = new HashSet<object>(children.Select(c => PrimaryKey(conn, c)));
                // This stub deletes stored children that are no longer in the loaded list, and
                // goes recursive when the relationship cascades deletes. The real package leaves
                // those rows in place and sets their foreign key to null.
                foreach (var stale in StoredChildren(conn, rel, pk).Where(c => !keep.Contains(PrimaryKey(conn, c))))
                {
                    if (rel.Cascades(CascadeOperation.CascadeDelete)) Delete(conn, stale, true, new HashSet<object>());
                    else conn.Delete(stale);
                }
            }
        }

        private static void SaveChild(SQLiteConnection conn, Relationship rel, object child, WriteMode mode, bool recursive, HashSet<object> seen)
        {
            if (recursive && rel.Cascades(CascadeOperation.CascadeInsert))
                Save(conn, child, mode, true, seen);
            else
            {
                seen.Add(child);
                WriteRow(conn, child, mode);
            }
        }

        // ---- deletes ----

        /// <summary>
        /// Deletes the row; when recursive, first the related rows of relationships that cascade
        /// deletes: those loaded on the row and those stored with its key.
        /// </summary>
        public static void Delete(SQLiteConnection conn, object row, bool recursive, HashSet<object> seen)
        {
            if (!seen.Add(row)) return;
            if (recursive)
            {
                var pk = PrimaryKey(conn, row);
                foreach (var rel in Of(row.GetType()).Where(r => r.Cascades(CascadeOperation.CascadeDelete)))
                {
                    var value = rel.Property.GetValue(row);
                    if (rel.OwnKey != null)
                    {
                        var target = value ?? StoredTarget(conn, rel, row);
                        if (target != null) Delete(conn, target, true, seen);
                        continue;
                    }
                    var done = new HashSet<object>();
                    foreach (var child in Items(rel, value))
                    {
                        Delete(conn, child, true, seen);
                        done.Add(PrimaryKey(conn, child));
                    }
                    foreach (var child in StoredChildren(conn, rel, pk).Where(c => !done.Contains(PrimaryKey(conn, c))))
                        Delete(conn, child, true, seen);
                }
            }
            conn.Delete(row);
        }
    }
}
