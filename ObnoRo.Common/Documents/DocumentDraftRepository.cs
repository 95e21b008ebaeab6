/*
 * Stores document drafts in a SQLite table through SqliteRepository, with DocumentDraft as the row
 * type whose Id the database assigns.
 */
using System;
using System.Linq;

namespace ObnoRo.Common.Documents
{
    public class DocumentDraftRepository: SqliteRepository<DocumentDraft>
    {
        public DocumentDraftRepository(String dbPath)
            :base(dbPath)
        {

        }

        public Boolean HasDraft()
        {
            return All().Any();
        }

        /// <summary>
        /// Returns the first stored draft, or creates and saves an empty one when none exists, so
        /// the caller gets a non-null draft; HasDraft checks for one without that side effect.
        /// </summary>
        public DocumentDraft Top()
        {
            var draft = All().FirstOrDefault();
            if (draft == null)
            {
                draft = new DocumentDraft();
                Save(draft);
            }
            return draft;
        }
    }

    public class DocumentDraft : IEntity
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public Int32 Id { get; set; }
        public String AccountJson { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public String ItemsJson { get; set; }
    }
}
