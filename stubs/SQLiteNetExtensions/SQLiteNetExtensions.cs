// Stand-in for the SQLiteNetExtensions package (not served here): the [ForeignKey]/[ManyToOne]
// attributes and the GetAllWithChildren/UpdateWithChildren calls the app makes, over sqlite-net.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Marks the column that holds the primary key of a row of ForeignType. It is an indexed
    /// column, since sqlite-net indexes every IndexedAttribute, subclasses included.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType) => ForeignType = foreignType;

        public Type ForeignType { get; }
    }

    /// <summary>
    /// Marks a property holding the row that this row's [ForeignKey] column points at. It is no
    /// column: sqlite-net skips every IgnoreAttribute, subclasses included.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToOneAttribute : IgnoreAttribute
    {
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// The rows matching filter (all rows without one), each with its [ManyToOne] properties
        /// loaded by their foreign keys; recursive loads those rows' own relations too.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn,
            Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var rows = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var row in rows)
                Relations.Load(conn, row, recursive, new HashSet<object>());
            return rows;
        }
    }

    public static class WriteOperations
    {
        /// <summary>
        /// Writes the primary key of each non-null [ManyToOne] object into its foreign-key
        /// property, then updates the row. A null relation leaves the foreign key as it is.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            foreach (var (relation, foreignKey) in Relations.ManyToOne(element.GetType()))
            {
                var related = relation.GetValue(element);
                if (related == null)
                    continue;
                var key = conn.GetMapping(related.GetType()).PK?.GetValue(related);
                foreignKey.SetValue(element, Relations.ChangeType(key, foreignKey.PropertyType));
            }
            conn.Update(element);
        }
    }

    static class Relations
    {
        /// <summary>
        /// Each [ManyToOne] property of type with its foreign-key property: the [ForeignKey]
        /// property whose ForeignType is the relation's type.
        /// </summary>
        public static IEnumerable<(PropertyInfo relation, PropertyInfo foreignKey)> ManyToOne(Type type)
        {
            var properties = type.GetRuntimeProperties().ToList();
            foreach (var relation in properties.Where(p => p.GetCustomAttribute<ManyToOneAttribute>(true) != null))
            {
                var foreignKey = properties.FirstOrDefault(p =>
                    p.GetCustomAttribute<ForeignKeyAttribute>(true) is ForeignKeyAttribute fk
                    && fk.ForeignType.IsAssignableFrom(relation.PropertyType));
                if (foreignKey == null)
                    throw new InvalidOperationException(
                        $"{type.Name}.{relation.Name}: no [ForeignKey(typeof({relation.PropertyType.Name}))] property.");
                yield return (relation, foreignKey);
            }
        }

        /// <summary>Sets each [ManyToOne] property of row to the row its foreign key names (or null).</summary>
        public static void Load(SQLiteConnection conn, object row, bool recursive, HashSet<object> loading)
        {
            // A row already being loaded up the chain is not loaded again, so cycles end.
            if (!loading.Add(row))
                return;
            foreach (var (relation, foreignKey) in ManyToOne(row.GetType()))
            {
                var key = foreignKey.GetValue(row);
                object related = null;
                if (key != null)
                {
                    var map = conn.GetMapping(relation.PropertyType);
                    related = conn.Find(ChangeType(key, map.PK.ColumnType), map);
                }
                relation.SetValue(row, related);
                if (recursive && related != null)
                    Load(conn, related, true, loading);
            }
        }

        public static object ChangeType(object value, Type type)
        {
            if (value == null)
                return null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target);
        }
    }
}
