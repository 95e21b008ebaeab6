/*
 * Stores Login records and lists them most recently accessed first.
 */
using System.Collections.Generic;
using System.Linq;

namespace ObnoRo.Common.Authentication {
    public class LoginRepository : SqliteRepository<Login> {
        public LoginRepository(string dbPath) : base(dbPath) { }

        public IEnumerable<Login> OrderedLogins() {
            // All returns a snapshot array, so the sort runs outside the repository lock.
            return All().OrderByDescending(l => l.LastAccessTime);
        }
    }
}
