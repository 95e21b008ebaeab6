/*
 * Holds one account from the account list. All builds a fresh entry named All with an empty
 * AccountId on each access.
 */
namespace ObnoRo.Common.Accounts {
    public class Account {
        public string AccountId { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

        public static Account All {
            get { return new Account { AccountId = string.Empty, Name = "All" }; }
        }
    }
}
