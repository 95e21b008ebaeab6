/*
 * Reply to accounts/list. The service swaps a null Accounts for an empty sequence.
 */
using System.Collections.Generic;

namespace ObnoRo.Common.Accounts {
    public class AccountListResponse : ServiceResponse {
        public IEnumerable<Account> Accounts { get; set; }
    }
}
