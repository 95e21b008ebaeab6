using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ObnoRo.Common.Accounts;

namespace ObnoRo.Common.Documents
{
    public static class DocumentDraftExtensions
    {
        /// <summary>
        /// Returns null when no account has been set yet.
        /// </summary>
        public static Account GetAccount(this DocumentDraft draft)
        {
            var account = JsonConvert.DeserializeObject<Account>(draft.AccountJson);
            return account;
        }

        /// <summary>
        /// Returns null for a new draft whose ItemsJson is still unset.
        /// </summary>
        public static IEnumerable<DocumentEditingLine> GetItems(this DocumentDraft draft)
        {
            var items = JsonConvert.DeserializeObject<IEnumerable<DocumentEditingLine>>(draft.ItemsJson);
            return items;
        }

        public static void SetAccount(this DocumentDraft draft, Account account)
        {
            draft.AccountJson = JsonConvert.SerializeObject(account);
        }

        /// <summary>
        /// Rewrites the whole JSON list; the draft is not saved here, call Save afterwards.
        /// </summary>
        public static void AddItem(this DocumentDraft draft, DocumentEditingLine item)
        {
            // Throws on a draft with no items yet, because GetItems then returns null.
            var items = draft.GetItems().ToList();
            items.Add(item);
            draft.ItemsJson = JsonConvert.SerializeObject(items);
        }
    }
}
