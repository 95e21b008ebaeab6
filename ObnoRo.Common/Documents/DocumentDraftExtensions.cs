/*
 * Reads and writes a DocumentDraft's account and item lines, which are stored as JSON strings,
 * using Newtonsoft.Json. The getters return null while the matching JSON field is still null.
 * AddItem rereads the whole list, appends to it and rewrites the string.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ObnoRo.Common.Accounts;

namespace ObnoRo.Common.Documents
{
    public static class DocumentDraftExtensions
    {
        public static Account GetAccount(this DocumentDraft draft)
        {
            if (draft.AccountJson == null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<Account>(draft.AccountJson);
        }

        public static IEnumerable<DocumentEditingLine> GetItems(this DocumentDraft draft)
        {
            if (draft.ItemsJson == null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<IEnumerable<DocumentEditingLine>>(draft.ItemsJson);
        }

        public static void SetAccount(this DocumentDraft draft, Account account)
        {
            draft.AccountJson = JsonConvert.SerializeObject(account);
        }

        /// <summary>
        /// Null item JSON counts as an empty list, so the first line added yields a one-element
        /// JSON array, and every call reserializes the full list.
        /// </summary>
        public static void AddItem(this DocumentDraft draft, DocumentEditingLine item)
        {
            var items = (draft.GetItems() ?? Enumerable.Empty<DocumentEditingLine>()).ToList();
            items.Add(item);
            draft.ItemsJson = JsonConvert.SerializeObject(items);
        }
    }
}
