/*
 * Drives the app through scripted steps and checks that each kind of bad input is refused: empty
 * or short searches, an inactive account, bad delivery dates and an empty order, failing sign-ins
 * and a duplicate login title. Each test passes its steps to App.Run and reads back the recorded
 * screen text, either after a named step with App.At (a count chooses among repeats of that step)
 * or the last one with s[^1]. The sign-in test changes a process-wide environment variable and
 * restores it in a finally block, so later runs see the usual address.
 */
using System;
using Xunit;

namespace ObnoRo.Tests
{
    /// <summary>The refusals that the app rests on, through the app's screens.</summary>
    public class ErrorTests
    {
        /// <summary>
        /// The refusal text for searches under three characters, which both the accounts screen and
        /// the items screen show.
        /// </summary>
        const string Short = "Please enter at least 3 characters to perform search.";

        [Fact]
        public void Searches_RefuseEmptyAndShortText()
        {
            // There are two account searches, first on an empty box and then on "ha". Kiosk is
            // then picked so the item search can be opened, where an empty search and a two-letter
            // search follow.
            var s = App.Run(App.SignIn("admin"), "tap ordersFab", "tap accountName", "search txtSearch", "type txtSearch ha", "search txtSearch", "back",
                "type txtSearch kiosk", "search txtSearch", "item mList 0", "tap SaveOrderFAB", "search search", "back", "type search ch", "search search");
            // Accounts: an empty search does nothing, a short one is refused.
            Assert.Contains("mList: list of 0", App.At(s, "search txtSearch", 1));
            // An empty account search must stay silent, with no dialog, unlike the two-letter one
            // checked next.
            Assert.DoesNotContain("[dialog]", App.At(s, "search txtSearch", 1));
            Assert.Contains(Short, App.At(s, "search txtSearch", 2));
            Assert.Contains("mList: list of 0", App.At(s, "search txtSearch", 2));
            // Items: both refused.
            Assert.Contains("Search cannot be performed on empty text.", App.At(s, "search search", 1));
            // s[^1] is the screen after the last step, the two-letter item search.
            Assert.Contains(Short, s[^1]);
            Assert.Contains("itemsListView: list of 0", s[^1]);
        }

        [Fact]
        public void AccountSearch_RefusesAnInactiveAccount()
        {
            // "mill" finds an inactive account at row 0. Tapping it must be refused, and "back"
            // must leave the account search open rather than return the account.
            var s = App.Run(App.SignIn("admin"), "tap ordersFab", "tap accountName", "type txtSearch mill", "search txtSearch", "item mList 0", "back");
            Assert.Contains("mList[0] text1: \"Inactive\"", App.At(s, "search txtSearch"));
            Assert.Contains("An Inactive account cannot be selected. Please select an active account.", App.At(s, "item mList 0"));
            Assert.Contains("== AccountSearchListViewController", s[^1]);
        }

        [Fact]
        public void CreateOrder_RefusesPastDateSundayAndEmptyOrder()
        {
            var yesterday = DateTime.Today.AddDays(-1);
            // Gives the next Sunday strictly after today. DayOfWeek is 0 for Sunday, so on a
            // Wednesday (3) this adds 4 days, and on a Sunday it adds 7.
            var sunday = DateTime.Today.AddDays(7 - (int)DateTime.Today.DayOfWeek);
            var s = App.Run(App.SignIn("customer"), "tap ordersFab", "tap deliveryDate", App.Pick(yesterday), App.Pick(sunday), "back",
                "type orderAddItemListView:0/ItemQty 2", "type orderAddItemListView:0/ItemQty .", "scroll orderAddItemListView 0",
                "type orderAddItemListView:0/ItemQty 0", "menu saveOrder", "choose Yes");
            // Opening the date picker starts on tomorrow.
            Assert.Contains("deliveryDate: \"" + App.Shown(DateTime.Today.AddDays(1)) + "\"", App.At(s, "tap deliveryDate"));
            // A past date puts up a line beginning "! ", and only that start is checked.
            Assert.Contains(Environment.NewLine + "! ", App.At(s, App.Pick(yesterday)));
            var refused = App.At(s, App.Pick(sunday));
            // A Sunday is refused with an error dialog, yet the date field already shows it.
            Assert.Contains("deliveryDate: \"" + App.Shown(sunday) + "\"", refused);
            Assert.Contains("[dialog] Error", refused);
            Assert.Contains("Sundays", refused);
            // A quantity that isn't a number yet survives the row being bound again.
            Assert.Contains("orderAddItemListView[0] ItemQty: \".\"", App.At(s, "scroll orderAddItemListView 0"));
            // Every quantity is back to 0 before saving, so the order is refused as empty and the
            // create screen stays open.
            Assert.Contains("An empty order cannot be placed.", s[^1]);
            Assert.Contains("== OrderCreateViewController", s[^1]);
        }

        [Fact]
        public void SignIn_RefusesUnknownServerWrongOrEmptyPasswordAndNoNetwork()
        {
            // The fourth AddLogin argument names a server that does not exist, and the second
            // login has a wrong password. The third login has no stored password, so choosing it
            // asks for one and btnLogin is tapped with the field left empty.
            var s = App.Run(App.AddLogin("Nowhere", "admin", "admin123", "nowhere"), "item lstLogins 0", "back",
                App.AddLogin("Wrong", "admin", "admin12"), "item lstLogins 0", "back",
                App.AddLogin("Prompt", "parent", null), "item lstLogins 0", "tap btnLogin");
            Assert.Contains("server does not exist", App.At(s, "item lstLogins 0", 1));
            Assert.Contains("UserName and password does not match. Please input correct credentials and try again.", App.At(s, "item lstLogins 0", 2));
            Assert.Contains("password: \"\" hint \"Password\" error \"Your Password cannot be empty\"", s[^1]);
            // No screen at any step may reach the main menu.
            Assert.All(s, shown => Assert.DoesNotContain("TabbedMenuViewController", shown));
            // Points the network check at local port 1, so that sign-in stops at the network
            // message.
            Environment.SetEnvironmentVariable("OBNORO_CHECK_URL", "http://127.0.0.1:1/");
            try
            {
                s = App.Run(App.SignIn("admin"));
                Assert.Contains("Internet Network is not available. Please try again.", s[^1]);
                Assert.DoesNotContain("TabbedMenuViewController", s[^1]);
            }
            finally
            {
                // Restores the address App uses even if an assertion fails, because the variable
                // is shared by the whole process.
                Environment.SetEnvironmentVariable("OBNORO_CHECK_URL", App.Url);
            }
        }

        [Fact]
        public void AddLogin_RefusesATitleThatExists()
        {
            var s = App.Run(App.AddLogin("Deli", "customer", "customer123"), App.AddLogin("Deli", "admin", "admin123"), "back", "back");
            // This is the second tap of the add button, for the duplicate "Deli" title: the dialog
            // stays open and shows the message.
            var again = App.At(s, "tap buttonLgnListItmEdtDialog_btnAddLogin", 2);
            Assert.Contains("== LoginListItemEditDialogViewController", again);
            Assert.Contains("This Login Name already exists.", again);
            // The two "back" steps close the dialog and return to a list that still holds only one
            // login.
            Assert.Contains("lstLogins: list of 1", s[^1]);
        }
    }
}
