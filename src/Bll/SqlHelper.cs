/*
 * Runs parameterised SQL against one SQLite database under App_Data. Execute and Query both go
 * through Run. Inside an ambient System.Transactions transaction, Run reuses the connection kept
 * for that transaction, so statements of one TransactionScope share it; otherwise it opens and
 * closes a connection per call. On first use, the static constructor builds the database from
 * App_Data/schema.sql when the file is missing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Transactions;
using System.Web;
using Mono.Data.Sqlite;

namespace VALRELIO.Services.Dictionary.Bll
{
    /// <summary>
    /// 数据库访问：事务外每次调用一个连接；每个环境事务只用一个打开的连接，事务结束时释放
    /// （Mono.Data.Sqlite 在连接先于事务关闭时提交会失败）
    /// </summary>
    public static class SqlHelper
    {
        private static readonly string DataDirectory = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
        /// <summary>
        /// Expands the |DataDirectory| token, so |DataDirectory|Dictionary.db becomes &lt;app
        /// root&gt;/App_Data/Dictionary.db.
        /// </summary>
        private static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["Dictionary"].ConnectionString
            .Replace("|DataDirectory|", DataDirectory + Path.DirectorySeparatorChar);
        /// <summary>
        /// Shared across request threads, so each access takes its lock. An entry lasts from a
        /// transaction's first statement until that transaction completes.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Transaction, SqliteConnection> TransactionConnections =
            new System.Collections.Generic.Dictionary<Transaction, SqliteConnection>();

        static SqlHelper()
        {
            if (!File.Exists(new SqliteConnectionStringBuilder(ConnectionString).DataSource))
            {
                // Suppressing any ambient transaction makes Run open and close its own connection,
                // so creating the schema does not depend on the caller's transaction.
                using (new TransactionScope(TransactionScopeOption.Suppress))
                {
                    Execute(File.ReadAllText(Path.Combine(DataDirectory, "schema.sql")));
                }
            }
        }

        public static int Execute(string sql, params object[] args)
        {
            return Run(sql, args, cmd => cmd.ExecuteNonQuery());
        }

        public static List<T> Query<T>(string sql, Func<IDataRecord, T> map, params object[] args)
        {
            return Run(sql, args, cmd =>
            {
                var list = new List<T>();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(map(reader));
                    }
                }
                return list;
            });
        }

        private static T Run<T>(string sql, object[] args, Func<SqliteCommand, T> action)
        {
            var transaction = Transaction.Current;
            var conn = transaction == null ? Open() : GetTransactionConnection(transaction);
            try
            {
                using (var cmd = new SqliteCommand(sql, conn))
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        // Arguments bind by position: the first is @p0, the second @p1.
                        cmd.Parameters.AddWithValue("@p" + i, args[i]);
                    }
                    return action(cmd);
                }
            }
            finally
            {
                // A transaction's connection stays open here; the TransactionCompleted handler
                // disposes it.
                if (transaction == null)
                {
                    conn.Dispose();
                }
            }
        }

        private static SqliteConnection GetTransactionConnection(Transaction transaction)
        {
            lock (TransactionConnections)
            {
                SqliteConnection conn;
                if (!TransactionConnections.TryGetValue(transaction, out conn))
                {
                    TransactionConnections[transaction] = conn = Open();
                    // Fires on commit or rollback, possibly on another thread, hence the lock. The
                    // handler removes the entry before disposing, so no later call gets the closed
                    // connection.
                    transaction.TransactionCompleted += (sender, e) =>
                    {
                        lock (TransactionConnections)
                        {
                            TransactionConnections.Remove(transaction);
                        }
                        conn.Dispose();
                    };
                }
                return conn;
            }
        }

        private static SqliteConnection Open()
        {
            var conn = new SqliteConnection(ConnectionString);
            conn.Open();
            return conn;
        }
    }
}
