/*
 * A SQLite table row with an auto-incrementing integer key, string fields for name, credentials,
 * server identifier and logo URL, and a LastAccessTime that each new instance sets to local time.
 */
using System;
using SQLite;

namespace ObnoRo.Android.Screens.Helper
{
    public class AndroidLogin
    {
        public AndroidLogin()
        {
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
