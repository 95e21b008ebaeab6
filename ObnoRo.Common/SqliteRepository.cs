/*
 * Generic SQLite store for one entity type. The constructor opens the database file and creates
 * the table if needed. All, Save, Delete and DeleteAll each run under one lock per entity type.
 * Save updates when a row with the entity's Id exists and inserts otherwise.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace ObnoRo.Common {
    public abstract class SqliteRepository<TEntity> : IRepository<TEntity> where TEntity : IEntity, new() {
        /// <summary>
        /// A static field in a generic class, so each TEntity gets its own lock that all its
        /// repositories share.
        /// </summary>
        static object syncRoot = new object();

        SQLiteConnection database;

        protected SQLiteConnection Database {
            get { return database; }
        }

        public SqliteRepository(string dbPath) {
            // The true argument tells sqlite-net to store DateTime values as ticks.
            database = new SQLiteConnection(dbPath, true);
            database.CreateTable<TEntity>();
        }

        public IEnumerable<TEntity> All() {
            lock (syncRoot) {
                // ToArray runs inside the lock, so callers get a snapshot.
                return database.Table<TEntity>().ToArray();
            }
        }

        public void Save(TEntity entity) {
            lock (syncRoot) {
                // A new entity has Id 0, which matches no auto-incremented row, so it is inserted.
                // sqlite-net then sets its Id.
                if (database.Table<TEntity>().Any(e => e.Id == entity.Id))
                    database.Update(entity);
                else
                    database.Insert(entity);
            }
        }

        public void Delete(TEntity entity) {
            lock (syncRoot) {
                database.Delete(entity);
            }
        }

        public void DeleteAll() {
            lock (syncRoot) {
                database.DeleteAll<TEntity>();
            }
        }
    }
}
