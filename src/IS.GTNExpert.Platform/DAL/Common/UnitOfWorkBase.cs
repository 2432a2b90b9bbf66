/*
 * Base Entity Framework context shared by the DAOs; it provides entity sets, runs raw SQL and
 * saves changes. Values reach SQL in two ways. ExecuteQuery sends its {0}, {1} placeholders as
 * parameters through Database.SqlQuery. BuildQueryString writes the values into the text as SQL
 * literals using ToSqlLiteral, which is how AbstractViewRegisterDAO builds its date range.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;

namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// Единица работы над базой данных
    /// </summary>
    public abstract class UnitOfWorkBase : DbContext
    {
        protected UnitOfWorkBase(string nameOrConnectionString)
            : base(nameOrConnectionString)
        { }

        /// <summary>
        /// Набор сущностей типа T
        /// </summary>
        public System.Data.Entity.DbSet<T> DbSet<T>() where T : class
        {
            // Set returns the context's single set for T, so all DAOs on one unit of work share
            // the same tracked entities.
            return Set<T>();
        }

        /// <summary>
        /// Выполнение запроса; {0}, {1}... становятся параметрами
        /// </summary>
        public IEnumerable<T> ExecuteQuery<T>(string sql, params object[] parameters)
        {
            return Database.SqlQuery<T>(sql, parameters);
        }

        /// <summary>
        /// Текст запроса, в который {0}, {1}... вписаны как литералы SQL
        /// </summary>
        public string BuildQueryString(string sql, params object[] parameters)
        {
            // Each value is turned into literal text first and then placed into the template; for
            // example, a DateTime of 23:59:59.9999999 from DateHelper.EndOfDay is written with its
            // full fraction.
            return String.Format(CultureInfo.InvariantCulture, sql, parameters.Select(ToSqlLiteral).ToArray());
        }

        /// <summary>
        /// Сохранение изменений
        /// </summary>
        public void Commit()
        {
            // Nothing reaches the database until this call, and DeleteAndCommit and Save both end
            // with it.
            SaveChanges();
        }

        private static object ToSqlLiteral(object value)
        {
            // null becomes the NULL keyword, and strings are quoted with inner quotes doubled, so
            // it's becomes 'it''s'.
            if (value == null)
                return "NULL";
            if (value is string)
                return "'" + ((string)value).Replace("'", "''") + "'";
            // The F fraction digits drop trailing zeros, so a time on a whole second is written
            // without its fraction or the dot.
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
            if (value is bool)
                return (bool)value ? "1" : "0";
            // Other values, such as numbers, use invariant text, so 1.5 keeps its dot in any
            // culture.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
