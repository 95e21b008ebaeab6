using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObnoRo.Common;
using ObnoRo.Common.Authentication;

namespace ObnoRo.Android.Screens.Helper
{
    /// <summary>
    /// Saved logins in the local database, through LoginRepository. Titles (Name) are unique.
    /// </summary>
    public class DbHelper
    {
        private LoginRepository repository;

        public DbHelper()
        {
            createdb();
        }

        /// <summary>
        /// Opens the local database, creating it and its login table when missing.
        /// </summary>
        public void createdb()
        {
            if (repository == null)
            {
                string dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Constants.LocalDbName);
                repository = new LoginRepository(dbPath);
            }
        }

        /// <summary>
        /// All saved logins, newest access first.
        /// </summary>
        public List<Login> getAllLogins()
        {
            return repository.OrderedLogins().ToList();
        }

        /// <summary>
        /// Saves a new login and returns its id, or -1 when a login with the same title exists.
        /// </summary>
        public int insertData(Login login, ref string message)
        {
            if (repository.All().Any(l => l.Name == login.Name))
            {
                message = "This Login Name already exists.";
                return -1;
            }
            repository.Save(login);
            return login.Id;
        }

        /// <summary>
        /// Saves a changed login; false when another login already has its title.
        /// </summary>
        public bool updateData(Login login, ref string message)
        {
            if (repository.All().Any(l => l.Name == login.Name && l.Id != login.Id))
            {
                message = "This Login Name already exists.";
                return false;
            }
            repository.Save(login);
            return true;
        }

        public void deleteLogin(string id)
        {
            Login login = repository.All().FirstOrDefault(l => l.Id.ToString() == id);
            if (login != null)
            {
                repository.Delete(login);
            }
        }
    }
}
