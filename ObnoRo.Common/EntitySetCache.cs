/*
 * A record with an auto-incremented SQLite key and a creation time.
 */
using System;
using SQLite;

namespace ObnoRo.Common {
    public class EntitySetCache {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public DateTime CreatedTime { get; set; }
    }
}
