// Stand-in for SQL Server (not the product's code): EF6's own SqlProviderServices writes the T-SQL,
// this provider rewrites the few forms SQLite lacks and runs it with Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Настройка EF6: провайдер-заменитель и фабрика подключений SQLite
    /// </summary>
    public class StandInConfiguration : DbConfiguration
    {
        public const string InvariantName = "Microsoft.Data.Sqlite";

        public StandInConfiguration()
        {
            SetProviderServices(InvariantName, new StandInProviderServices());
            SetProviderFactory(InvariantName, SqliteFactory.Instance);
            SetDefaultConnectionFactory(new StandInConnectionFactory());
        }

        /// <summary>
        /// Создание файла базы данных по скрипту схемы
        /// </summary>
        public static void CreateDatabase(string connectionString, string schemaScriptPath)
        {
            using (var connection = new StandInConnectionFactory().CreateConnection(connectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = File.ReadAllText(schemaScriptPath);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Подключение SQLite с внешними ключами и UPPER, переводящим кириллицу в верхний регистр
    /// </summary>
    public class StandInConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder(nameOrConnectionString) { ForeignKeys = true }.ToString());
            connection.CreateFunction("UPPER", (string s) => s == null ? null : s.ToUpperInvariant(), true);
            return connection;
        }
    }

    /// <summary>
    /// Провайдер: T-SQL от SqlProviderServices, переписанный для SQLite
    /// </summary>
    public class StandInProviderServices : DbProviderServices
    {
        /// <summary>
        /// The manifest token is fixed at "2008" here and the connection is never consulted,
        /// whereas SqlProviderServices reads the version of the connected server, so the manifest
        /// and the generated T-SQL always follow the SQL Server 2008 feature set.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "2008";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sqlCommand = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            return new Definition(ToSqlite(sqlCommand.CommandText),
                sqlCommand.Parameters.Cast<DbParameter>().Select(p => new KeyValuePair<string, object>(p.ParameterName, p.Value)).ToList());
        }

        /// <summary>
        /// Переписывание T-SQL в диалект SQLite
        /// </summary>
        public static string ToSqlite(string sql)
        {
            sql = sql.Replace("[dbo].", "").Replace("scope_identity()", "last_insert_rowid()").Replace("@@ROWCOUNT", "changes()");
            sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
            sql = Regex.Replace(sql, @"^INSERT \[", "INSERT INTO [");
            sql = Regex.Replace(sql, @"^DELETE \[", "DELETE FROM [");
            if (sql.StartsWith("INSERT"))
                sql = Regex.Replace(sql, @"\r?\nSELECT \[", ";\nSELECT [");
            Match top;
            while ((top = Regex.Match(sql, @"SELECT TOP \((\d+)\) ")).Success)
            {
                int end = ScopeEnd(sql, top.Index + top.Length);
                sql = sql.Substring(0, end) + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
                sql = sql.Remove(top.Index + 7, top.Length - 7);
            }
            return sql;
        }

        /// <summary>
        /// Конец запроса, начатого в позиции start: закрывающая скобка его уровня или конец текста
        /// </summary>
        private static int ScopeEnd(string sql, int start)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = start; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                    quoted = !quoted;
                else if (!quoted && c == '(')
                    depth++;
                else if (!quoted && c == ')' && depth-- == 0)
                    return i;
            }
            return sql.Length;
        }

        private class Definition : DbCommandDefinition
        {
            private readonly string _text;
            private readonly List<KeyValuePair<string, object>> _parameters;

            public Definition(string text, List<KeyValuePair<string, object>> parameters)
            {
                _text = text;
                _parameters = parameters;
            }

            public override DbCommand CreateCommand()
            {
                // Only the name and value of each parameter are carried over, so the DbType, size
                // and direction that SqlProviderServices sets on its own parameters are dropped,
                // and a null value is passed as DBNull.
                var command = new SqliteCommand(_text);
                foreach (var p in _parameters)
                    command.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                return command;
            }
        }
    }
}
