/*
 * Stores string values under string names in the single table kvs of one SQLite file, with a
 * dictionary that remembers values already read or written. Open creates the instance, opens an
 * unpooled connection and makes sure the table exists. Every other call goes through Command,
 * which binds $key and $value and joins the current transaction if one is open. Transaction wraps
 * a block so its writes commit together, and it clears the cache on rollback so no undone value
 * stays cached. After Dispose, _connection is null and further calls fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Cute
{
    /// <summary>
    /// A key-value store of strings in one SQLite file. Reads are cached in memory unless the cache
    /// is turned off.
    /// </summary>
    public class LocalSqliteKVS : IDisposable
    {
        /// <summary>
        /// Used by EscapeLikePattern and matched by the ESCAPE '\\' clause in FindLike, so the two
        /// have to stay the same character.
        /// </summary>
        private const char LIKE_ESCAPE = '\\';

        private SqliteConnection _connection;
        private SqliteTransaction _transaction;
        private Dictionary<string, string> _cache = new Dictionary<string, string>();

        public string savePath { get; private set; }

        private LocalSqliteKVS(string path)
        {
            savePath = path;
        }

        /// <summary>Opens the store of the file, making the file when create is set.</summary>
        public static LocalSqliteKVS Open(string path, bool create)
        {
            string directory = Path.GetDirectoryName(path);
            if (create && !string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = path;
            // Without create, a missing file makes Open throw instead of producing an empty store.
            builder.Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
            // Pooling is off so that disposing the connection closes the file instead of returning
            // the connection to a pool.
            builder.Pooling = false;

            LocalSqliteKVS kvs = new LocalSqliteKVS(path);
            kvs._connection = new SqliteConnection(builder.ToString());
            kvs._connection.Open();
            kvs.Execute("CREATE TABLE IF NOT EXISTS kvs (key TEXT PRIMARY KEY NOT NULL, value TEXT NOT NULL)", null, null);
            return kvs;
        }

        public void Dispose()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        /// <summary>The value of the name, or null when there is none.</summary>
        public string Get(string name)
        {
            string value;
            if (_cache != null && _cache.TryGetValue(name, out value))
            {
                return value;
            }
            using (SqliteCommand command = Command("SELECT value FROM kvs WHERE key = $key", name, null))
            {
                // When no row matches, the result is null, and the as cast keeps it null.
                value = command.ExecuteScalar() as string;
            }
            // Null results are not cached, so each Get of a missing name queries the file again.
            if (_cache != null && value != null)
            {
                _cache[name] = value;
            }
            return value;
        }

        public void Set(string name, string value)
        {
            // An upsert: inserting an existing key updates its value in place. The value must not
            // be null, because Command then adds no $value parameter and the statement cannot run.
            Execute("INSERT INTO kvs (key, value) VALUES ($key, $value) ON CONFLICT(key) DO UPDATE SET value = excluded.value", name, value);
            if (_cache != null)
            {
                // The cache is updated only after the write succeeds, so a failed write leaves it
                // unchanged.
                _cache[name] = value;
            }
        }

        public void Delete(string name)
        {
            Execute("DELETE FROM kvs WHERE key = $key", name, null);
            if (_cache != null)
            {
                _cache.Remove(name);
            }
        }

        public void DeleteAll()
        {
            Execute("DELETE FROM kvs", null, null);
            if (_cache != null)
            {
                _cache.Clear();
            }
        }

        /// <summary>Every read goes to the file from here on.</summary>
        public void DisableCache()
        {
            // With the dictionary gone, every _cache != null check skips the cache, and nothing on
            // this instance turns caching back on.
            _cache = null;
        }

        /// <summary>Every name in the store.</summary>
        public List<string> GetAll()
        {
            return Names("SELECT key FROM kvs ORDER BY key", null);
        }

        /// <summary>The names matching a LIKE pattern whose literal parts went through EscapeLikePattern.</summary>
        public List<string> FindLike(string patternEscaped)
        {
            return Names("SELECT key FROM kvs WHERE key LIKE $key ESCAPE '\\' ORDER BY key", patternEscaped);
        }

        /// <summary>Makes %, _ and the escape character match themselves in a LIKE pattern.</summary>
        public string EscapeLikePattern(string patternNoEscape)
        {
            // The escape character is doubled first so the backslashes added for % and _ are not
            // doubled again; for example, a_b%c becomes a\_b\%c.
            return patternNoEscape
                .Replace(LIKE_ESCAPE.ToString(), LIKE_ESCAPE.ToString() + LIKE_ESCAPE)
                .Replace("%", LIKE_ESCAPE + "%")
                .Replace("_", LIKE_ESCAPE + "_");
        }

        /// <summary>Gives the space of deleted entries back to the file system.</summary>
        public void Optimize()
        {
            // SQLite cannot VACUUM inside a transaction, so inside Transaction this call does
            // nothing.
            if (_transaction == null)
            {
                Execute("VACUUM", null, null);
            }
        }

        /// <summary>Runs the block in one transaction: all of its changes or, when it throws, none.</summary>
        public void Transaction(Action block)
        {
            // A nested call runs inside the outer transaction: its changes commit or roll back
            // with the outer block, and an exception passes through to it.
            if (_transaction != null)
            {
                block();
                return;
            }
            _transaction = _connection.BeginTransaction();
            try
            {
                block();
                _transaction.Commit();
            }
            catch
            {
                _transaction.Rollback();
                if (_cache != null)
                {
                    // Writes that were rolled back had already reached the cache through Set and
                    // Delete, so the whole cache is cleared and later reads go back to the file.
                    _cache.Clear();
                }
                throw;
            }
            finally
            {
                _transaction.Dispose();
                _transaction = null;
            }
        }

        private SqliteCommand Command(string sql, string key, string value)
        {
            SqliteCommand command = _connection.CreateCommand();
            command.CommandText = sql;
            // Null outside Transaction, so the command then runs in autocommit mode.
            command.Transaction = _transaction;
            if (key != null)
            {
                command.Parameters.AddWithValue("$key", key);
            }
            if (value != null)
            {
                command.Parameters.AddWithValue("$value", value);
            }
            return command;
        }

        private void Execute(string sql, string key, string value)
        {
            using (SqliteCommand command = Command(sql, key, value))
            {
                command.ExecuteNonQuery();
            }
        }

        private List<string> Names(string sql, string key)
        {
            List<string> names = new List<string>();
            using (SqliteCommand command = Command(sql, key, null))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The key column is declared NOT NULL, so every row has a string to read.
                    names.Add(reader.GetString(0));
                }
            }
            return names;
        }
    }
}
