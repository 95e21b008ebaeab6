/*
 * Checks library code without the screens. It covers the login store's save, update, delete and
 * newest-first order, and the draft store keeping one top draft with its account and items across
 * a fresh repository on the same file. It also covers the date helpers for smart labels,
 * Australian Eastern Standard Time and dd/MM/yyyy parsing. Each storage test uses its own new
 * database file in the temp folder.
 */
using System;
using System.IO;
using System.Linq;
using ObnoRo.Common.Accounts;
using ObnoRo.Common.Authentication;
using ObnoRo.Common.Documents;
using ObnoRo.Common.Extensions;
using Xunit;

namespace ObnoRo.Tests
{
    public class LibraryTests
    {
        static string NewDbPath()
        {
            // A fresh file name on each call keeps tests from seeing one another's rows.
            return Path.Combine(Path.GetTempPath(), "obnoro-" + Guid.NewGuid().ToString("N") + ".db");
        }

        [Fact]
        public void LoginRepository_SavesUpdatesDeletesAndOrdersNewestFirst()
        {
            var repository = new LoginRepository(NewDbPath());
            var old = new Login { Name = "old", LastAccessTime = DateTime.Now.AddDays(-3) };
            var recent = new Login { Name = "recent", LastAccessTime = DateTime.Now };
            repository.Save(old);
            repository.Save(recent);
            // OrderedLogins sorts by LastAccessTime, newest first.
            Assert.Equal(new[] { "recent", "old" }, repository.OrderedLogins().Select(l => l.Name));

            // Moving old's access time past recent's puts it first, and saving the same object
            // again updates its row.
            old.LastAccessTime = DateTime.Now.AddMinutes(1);
            old.Name = "renamed";
            repository.Save(old);
            Assert.Equal(new[] { "renamed", "recent" }, repository.OrderedLogins().Select(l => l.Name));

            repository.Delete(recent);
            // All holds a single row after recent is deleted, so the second Save of old did not
            // add a copy.
            Assert.Equal(new[] { "renamed" }, repository.All().Select(l => l.Name));
        }

        [Fact]
        public void Draft_TopAccountAndItemsSurviveANewRepository()
        {
            var path = NewDbPath();
            var repository = new DocumentDraftRepository(path);
            Assert.False(repository.HasDraft());
            // Top creates the draft when none exists and returns the same one on later calls.
            var draft = repository.Top();
            Assert.True(repository.HasDraft());
            Assert.Equal(draft.Id, repository.Top().Id);
            Assert.Null(draft.GetAccount());
            Assert.Null(draft.GetItems());

            draft.SetAccount(new Account { AccountId = "A1", Name = "First" });
            draft.AddItem(new DocumentEditingLine { ItemId = "I1", Quantity = 2 });
            draft.AddItem(new DocumentEditingLine { ItemId = "I2", Quantity = 3 });
            repository.Save(draft);

            // A new repository on the same path reads back the saved draft, with its account and
            // its items in the order they were added.
            var stored = new DocumentDraftRepository(path).Top();
            Assert.Equal(draft.Id, stored.Id);
            Assert.Equal("First", stored.GetAccount().Name);
            Assert.Equal(new[] { "I1", "I2" }, stored.GetItems().Select(i => i.ItemId));
        }

        [Fact]
        public void DateExtensions_SmartDatesEasternStandardTimeAndParsing()
        {
            var today = DateTime.Today;
            Assert.Equal("Today", today.AddHours(5).ToSmartDateString());
            Assert.Equal("Yesterday", today.AddDays(-1).ToSmartDateString());
            Assert.Equal("Tomorrow", today.AddDays(1).ToSmartDateString());
            // Uses June 15, or January 15 when the current month is June, so the date falls in
            // this year but never on today, yesterday or tomorrow.
            var sameYear = new DateTime(today.Year, today.Month == 6 ? 1 : 6, 15);
            Assert.Equal(sameYear.ToString("dd MMM"), sameYear.ToSmartDateString());
            // A date two years back adds the year to the label.
            var otherYear = new DateTime(today.Year - 2, 3, 4);
            Assert.Equal(otherYear.ToString("dd MMM yy"), otherYear.ToSmartDateString());

            // Australian Eastern Standard Time is ten hours ahead of UTC.
            Assert.Equal(new DateTime(2026, 6, 1, 10, 0, 0), new DateTime(2026, 6, 1, 0, 0, 0, DateTimeKind.Utc).ToAUSEasternStandardTime());
            // A null date gives back the fallback unchanged.
            Assert.Equal(today, ((DateTime?)null).ToAUSEasternStandardTime(today));

            // ToDate reads day/month/year. An empty string takes the fallback, and an ISO date
            // with no fallback throws FormatException.
            Assert.Equal(new DateTime(2026, 2, 28), "28/02/2026".ToDate());
            var fallback = new DateTime(2000, 1, 1);
            Assert.Equal(new DateTime(2026, 2, 28), "28/02/2026".ToDate(fallback));
            Assert.Equal(fallback, "".ToDate(fallback));
            Assert.Throws<FormatException>(() => "2026-02-28".ToDate());
        }
    }
}
