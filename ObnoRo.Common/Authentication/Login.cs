/*
 * A sign-in record stored in a local SQLite table under an auto-incremented key.
 */
using System;
using ObnoRo.Common;
using SQLite;

namespace ObnoRo.Common.Authentication {
    public class Login : IEntity {
        /// <summary>
        /// Each new instance is stamped with the local current time, which LoginRepository sorts
        /// on.
        /// </summary>
        public Login() {
            LastAccessTime = DateTime.Now;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ServerIdentifier { get; set; }
        public DateTime LastAccessTime { get; set; }
        public string ServerLogoUrl { get; set; }
    }
}
