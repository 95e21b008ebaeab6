/*
 * Walks through each feature of the app as a user would: managing stored logins, signing in and
 * out, the main menu and drawer, creating and editing orders, filtering and opening documents,
 * editing templates, searching accounts and items, the help and terms pages, and leaving the app.
 * Each test runs its steps with App.Run and checks the screen text recorded after chosen steps,
 * read back with App.At, or with s[^1] for the last one. Document numbers, names and prices are
 * fixed values the app shows for the "demo" server. Dates are built relative to today and
 * formatted with App.Shown, so the expectations hold on any day. The last test skips the screens
 * and calls the document service directly.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ObnoRo.Common.Authentication;
using ObnoRo.Common.Documents;
using Xunit;
using AppContext = ObnoRo.Android.Screens.Helper.AppContext;

namespace ObnoRo.Tests
{
    /// <summary>One test for each thing the app does, through its screens as a user types (the last through the library).</summary>
    public class FeatureTests
    {
        /// <summary>
        /// Joins expected lines, so an assertion can require two fields to appear one directly
        /// after the other.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        [Fact]
        public void LoginsNewestFirstWithCutTitleSmartDateAndLogo()
        {
            // Two logins are added, then the one at row 1 (the older Corner Deli login) is used to
            // sign in and sign out again.
            var s = App.Run(App.AddLogin("Corner Deli ordering login", "customer", "customer123"), App.AddLogin("Admin", "admin", "admin123"),
                "item lstLogins 1", "menu home", "tap wtbar_signout_text");
            // This is the screen after the second add, where the newest login is on top.
            var added = App.At(s, "tap buttonLgnListItmEdtDialog_btnAddLogin", 2);
            Assert.Contains("lstLogins[0] textview_lsrow_txtName: \"Admin\"", added);
            // Titles are cut to 20 characters plus "...". "Corner Deli ordering" is exactly the
            // first 20 characters of "Corner Deli ordering login".
            Assert.Contains("lstLogins[1] textview_lsrow_txtName: \"Corner Deli ordering...\"", added);
            // A login created today shows the smart date "Today" and keeps the settings image
            // until it has been used to sign in.
            Assert.Contains("lstLogins[1] textview_lsrow_txtDescription: \"Today\"", added);
            Assert.Contains("lstLogins[1] textview_lsrow_txtImage: image imgsettings", added);
            // Signing in made it the newest and gave it the supplier's logo.
            Assert.Contains("lstLogins[0] textview_lsrow_txtName: \"Corner Deli ordering...\"", s[^1]);
            Assert.Contains("lstLogins[0] textview_lsrow_txtImage: image bitmap", s[^1]);
            // The Admin login was never used, so it keeps the default image.
            Assert.Contains("lstLogins[1] textview_lsrow_txtImage: image imgsettings", s[^1]);
        }

        [Fact]
        public void AddLoginRefusesEmptyFieldsThenSaves()
        {
            const string add = "tap buttonLgnListItmEdtDialog_btnAddLogin";
            // Each tap of the add button follows one more filled field. The first four taps are
            // refused for the title, server, user name and password in that order, and the fifth
            // saves.
            var s = App.Run("tap fab", add, "type edittextlogintitle Deli", add, "type edittextloginserver demo", add,
                "type edittextloginuserid customer", add, "type edittextloginpassword customer123", add);
            Assert.Contains("error \"Your login title cannot be empty\"", App.At(s, add, 1));
            Assert.Contains("error \"Your Server Name cannot be empty\"", App.At(s, add, 2));
            Assert.Contains("error \"Your User Name cannot be empty\"", App.At(s, add, 3));
            Assert.Contains("error \"Your Password cannot be empty\"", App.At(s, add, 4));
            // After saving, the dialog is gone, the new login heads the list and a toast confirms
            // it.
            Assert.Contains("== LoginListViewController", s[^1]);
            Assert.Contains("lstLogins[0] textview_lsrow_txtName: \"Deli\"", s[^1]);
            Assert.Contains("[toast] Login was successfully created.", s[^1]);
        }

        [Fact]
        public void EditLogin()
        {
            var s = App.Run(App.AddLogin("Deli", "customer", "customer123"), "hold lstLogins 0", "choose Edit",
                "type edittextlogintitle Corner Deli", "tap buttonLgnListItmEdtDialog_btnAddLogin");
            var editor = App.At(s, "choose Edit");
            // The editor is filled from the stored login, and its button reads "Update" instead of
            // adding.
            Assert.Contains("edittextlogintitle: \"Deli\"", editor);
            Assert.Contains("edittextloginserver: \"demo\"", editor);
            Assert.Contains("edittextloginuserid: \"customer\"", editor);
            Assert.Contains("buttonLgnListItmEdtDialog_btnAddLogin: \"Update\"", editor);
            // The renamed login replaces the old row instead of adding a second one.
            Assert.Contains("lstLogins: list of 1", s[^1]);
            Assert.Contains("textview_lsrow_txtName: \"Corner Deli\"", s[^1]);
        }

        [Fact]
        public void DeleteLoginAfterConfirmation()
        {
            // The first round, answered No, must keep the login; only the second round, answered
            // Yes, removes it.
            var s = App.Run(App.AddLogin("Deli", "customer", "customer123"), "hold lstLogins 0", "choose Delete", "choose No",
                "hold lstLogins 0", "choose Delete", "choose Yes");
            Assert.Contains("[dialog] Deli: Are you sure to delete this login?", App.At(s, "choose Delete"));
            Assert.Contains("lstLogins: list of 1", App.At(s, "choose No"));
            Assert.Contains("lstLogins: list of 0", s[^1]);
        }

        [Fact]
        public void SignInWithStoredPassword()
        {
            // A login with a stored password goes straight to the Orders tab with no dialog.
            var s = App.Run(App.SignIn("admin"));
            Assert.Contains("== TabbedMenuViewController: Orders", s[^1]);
            Assert.DoesNotContain("[dialog]", s[^1]);
        }

        [Fact]
        public void SignInThroughPasswordDialog()
        {
            // The login has no stored password (null), so choosing it opens a Login dialog with an
            // empty password field, which the test then fills in.
            var s = App.Run(App.AddLogin("Harbour", "parent", null), "item lstLogins 0", "type password parent123", "tap btnLogin");
            Assert.Contains("[dialog] Login" + NL + "  password: \"\"", App.At(s, "item lstLogins 0"));
            Assert.Contains("== TabbedMenuViewController: Orders", s[^1]);
            Assert.DoesNotContain("[dialog]", s[^1]);
        }

        [Fact]
        public void MainMenuShowsSessionAndDrawerSwitchesScreens()
        {
            // Drawer row 1 opens Documents and row 2 opens Template; the drawer is opened again
            // before each choice.
            var s = App.Run(App.SignIn("admin"), "menu home", "item wtbar_left_drawer 1", "menu home", "item wtbar_left_drawer 2");
            var drawer = App.At(s, "menu home");
            Assert.Contains("wtbar_serv_name_txt: \"You are logged into server 'demo' as\"", drawer);
            Assert.Contains("wtbar_acc_name_txt: \"Demo Fresh Produce Head Office\"", drawer);
            // Only the date is checked, and the closing quote is left off so that any time after
            // it is allowed.
            Assert.Contains("wtbar_signed_time_txt: \"since " + DateTime.Now.ToShortDateString(), drawer);
            Assert.Contains("wtbar_my_image: image bitmap", drawer);
            // The Search action is hidden on Orders and shown on Documents, where the line ends
            // right after its name with no "hidden". It is hidden again on Template.
            Assert.Contains("action_search \"Search\" hidden", drawer);
            var documents = App.At(s, "item wtbar_left_drawer 1");
            Assert.Contains("wtbar_toolbar: toolbar \"Documents\"", documents);
            Assert.Contains("action_search \"Search\"" + NL, documents);
            Assert.Contains("wtbar_toolbar: toolbar \"Template\"", s[^1]);
            Assert.Contains("action_search \"Search\" hidden", s[^1]);
        }

        [Fact]
        public void SignOutReturnsToLogins()
        {
            var s = App.Run(App.SignIn("customer"), "menu home", "tap wtbar_signout_text");
            Assert.Contains("== LoginListViewController", s[^1]);
            Assert.Contains("[toast] The user Cory Customer has successfully signed out", s[^1]);
        }

        [Fact]
        public void OrdersListOpensAnOrderAndCreatesOne()
        {
            // Opens the first order, goes back, and starts a new one.
            var s = App.Run(App.SignIn("customer"), "item ordersListView 0", "back", "tap ordersFab");
            // "item lstLogins 0" is a step that App.SignIn supplies, so this is the orders list
            // right after sign-in.
            var orders = App.At(s, "item lstLogins 0");
            Assert.Contains("DocumentNo: \"OR1004\"", orders);
            Assert.Contains("DocumentNo: \"OR1006\"", orders);
            // Every row's type and client must match. Assert.All passes when there are no matches,
            // so the Contains checks above are what prove that rows exist.
            Assert.All(Regex.Matches(orders, "DocumentType: (.*) background").Select(m => m.Groups[1].Value), t => Assert.Equal("\"OR\"", t));
            Assert.All(Regex.Matches(orders, "DocumentClientName: (.*)").Select(m => m.Groups[1].Value), n => Assert.Equal("\"Corner Deli\"", n));
            Assert.Contains("== OrderEditViewController: Update Order (OR", App.At(s, "item ordersListView 0"));
            Assert.Contains("== OrderCreateViewController: Create Order", s[^1]);
        }

        [Fact]
        public void CreateOrderForPickedAccountWithEditedLineAndDate()
        {
            // App.DeliveryDay supplies a date that the picker accepts without refusal.
            var day = App.DeliveryDay();
            var s = App.Run(App.SignIn("admin"), "tap ordersFab", "tap accountName", "type txtSearch kiosk", "search txtSearch", "item mList 0",
                "item orderAddItemListView 1", "tap fab_add", "tap fab_add", "tap fab_add", "tap fab_minus", "type edtxtComment Cut in half",
                "menu actionSaveDetailItem", "tap deliveryDate", App.Pick(day), "menu saveOrder", "choose Yes");
            Assert.Contains("accountName: \"Seaside Kiosk\"", App.At(s, "item mList 0"));
            Assert.Contains("orderAddItemListView[1] txtItemName: \"(EA) Lettuce Iceberg\"", App.At(s, "item mList 0"));
            // The taps leave a quantity of 2, and $4.20 for two units means $2.10 each.
            Assert.Contains("edtxtQuantity: \"2\"", App.At(s, "tap fab_minus"));
            Assert.Contains("txtTotalPrice: \"$4.20\"", App.At(s, "tap fab_minus"));
            var order = App.At(s, "menu actionSaveDetailItem");
            Assert.Contains("orderAddItemListView[1] ItemQty: \"2\"", order);
            // Only one line has a quantity, so the count is 1 and the order total equals that
            // line's total.
            Assert.Contains("totalItemCount: \"1\"", order);
            Assert.Contains("totalPrice: \"$4.20\"", order);
            Assert.Contains("deliveryDate: \"" + App.Shown(day) + "\"", App.At(s, App.Pick(day)));
            Assert.DoesNotContain("[dialog]", App.At(s, App.Pick(day)));
            // The confirmation repeats the order total and the chosen date before anything is
            // sent.
            Assert.Contains("[dialog] Create Order: Are you sure to create an order for total price of $4.20 on delivery date " + App.Shown(day) + "?",
                App.At(s, "menu saveOrder"));
            Assert.Contains("[toast] Order created successfully", s[^1]);
            Assert.Contains("DocumentClientName: \"Seaside Kiosk\"", s[^1]);

            // Lines entered for one account are dropped when another account is picked.
            s = App.Run(App.SignIn("admin"), "tap ordersFab", "tap accountName", "type txtSearch cafe", "search txtSearch", "item mList 0",
                "type orderAddItemListView:1/ItemQty 3", "tap deliveryDate", App.Pick(day), "tap accountName", "type txtSearch group", "search txtSearch",
                "item mList 0", "tap accountName", "type txtSearch kiosk", "search txtSearch", "item mList 0", "type orderAddItemListView:1/ItemQty 2",
                "menu saveOrder", "choose Yes");
            Assert.Contains("totalPrice: \"$36.00\"", App.At(s, App.Pick(day)));
            Assert.DoesNotContain("\"Save\" disabled", App.At(s, App.Pick(day)));
            // Harbour Group, the second pick, shows no lines at all.
            Assert.Contains("accountName: \"Harbour Group\"", App.At(s, "item mList 0", 2));
            Assert.Contains("orderAddItemListView: list of 0", App.At(s, "item mList 0", 2));
            // The third pick, the kiosk again, brings its rows back with every quantity cleared.
            // That gives a count of 0, $0.00 and a disabled Save until a quantity is typed; the
            // final 2 then reproduces the $4.20 of the first run.
            var picked = App.At(s, "item mList 0", 3);
            Assert.Contains("accountName: \"Seaside Kiosk\"", picked);
            Assert.Contains("totalItemCount: \"0\"", picked);
            Assert.Contains("totalPrice: \"$0.00\"", picked);
            Assert.Contains("menu: saveOrder \"Save\" disabled", picked);
            Assert.Contains("[dialog] Create Order: Are you sure to create an order for total price of $4.20 on delivery date " + App.Shown(day) + "?",
                App.At(s, "menu saveOrder"));
            Assert.Contains("[toast] Order created successfully", s[^1]);
        }

        [Fact]
        public void EditOrderMarksChangeAsksOnBackAndSaves()
        {
            // Sets row 0 to 9 and puts a lone "." in row 1, then scrolls so the rows are bound
            // again. It sets row 1 to 3, tries to leave, declines, and saves.
            var s = App.Run(App.SignIn("customer"), "item ordersListView 0", "type listView1:0/edtxtQty 9",
                "type listView1:1/edtxtQty .", "scroll listView1 0", "type listView1:1/edtxtQty 3", "back", "choose No",
                "menu menu_order_edit_save", "choose Yes");
            var loaded = App.At(s, "item ordersListView 0");
            // OR1006 is due five days ahead and has 6 on row 0.
            Assert.Contains("toolbar \"Update Order (OR1006)\"", loaded);
            Assert.Contains("editDocDetailDeliveryDate: \"" + App.Shown(DateTime.Today.AddDays(5)) + "\"", loaded);
            Assert.Contains("listView1[0] edtxtQty: \"6\"", loaded);
            // The asterisk added to the title marks unsaved changes.
            Assert.Contains("toolbar \"Update Order (OR1006)*\"", App.At(s, "type listView1:0/edtxtQty 9"));
            Assert.Contains("totalprice: \"$46.50\"", App.At(s, "type listView1:0/edtxtQty 9"));
            // A lone "." (a number not yet finished) survives the row being bound again.
            Assert.Contains("listView1[1] edtxtQty: \".\"", App.At(s, "scroll listView1 0"));
            // A quantity that isn't a number counts as zero in the line total.
            Assert.Contains("listView1[1] txtItemTotalPrice: \"$0.00\"", App.At(s, "scroll listView1 0"));
            // Going back with unsaved changes asks for confirmation, and "No" keeps the edit
            // screen open.
            Assert.Contains("[dialog] Confirmation: You have made changes to this order.", App.At(s, "back"));
            Assert.Contains("== OrderEditViewController", App.At(s, "choose No"));
            // Setting row 1 to 3 leaves the total at $46.50, the same as right after the first
            // change.
            Assert.Contains("Are you sure to update the order #OR1006 for total price of $46.50", App.At(s, "menu menu_order_edit_save"));
            Assert.Contains("[toast] Order updated successfully.", s[^1]);
            Assert.Contains("DocumentTotal: \"$46.50\"", s[^1]);
        }

        [Fact]
        public void DocumentsFilteredByTypeAndDateThenOpened()
        {
            // Opens Documents and then the filter. It turns credit notes off and limits delivery
            // dates to the range from ten days back to five days ahead.
            var s = App.Run(App.SignIn("customer"), "menu home", "item wtbar_left_drawer 1", "menu action_search", "check filterCreditNotes off",
                "type filterFromDate " + App.Shown(DateTime.Today.AddDays(-10)), "type filterToDate " + App.Shown(DateTime.Today.AddDays(5)),
                "tap filterSearch", "item documentsListView 1");
            // Before filtering, the list includes QT1005 and IN1001, which the filter must drop.
            Assert.Contains("DocumentNo: \"QT1005\"", App.At(s, "item wtbar_left_drawer 1"));
            Assert.Contains("DocumentNo: \"IN1001\"", App.At(s, "item wtbar_left_drawer 1"));
            Assert.Contains("wtbar_toolbar: toolbar \"Document Filter\"", App.At(s, "menu action_search"));
            // No credit notes (CR1002), nothing delivered before 10 days ago (IN1001) or after 5 days ahead (QT1005).
            var found = App.At(s, "tap filterSearch");
            // Three documents remain in this order, and the second one, OR1004, is then opened.
            Assert.Contains("documentsListView: list of 3", found);
            Assert.Contains("documentsListView[0] DocumentNo: \"OR1006\"", found);
            Assert.Contains("documentsListView[1] DocumentNo: \"OR1004\"", found);
            Assert.Contains("documentsListView[2] DocumentNo: \"IN1003\"", found);
            Assert.Contains("== DocumentDetailItemListViewController: Document Details (OR1004)", s[^1]);
        }

        [Fact]
        public void DocumentDetailsShowHeaderAndLines()
        {
            // Row 4 of the unfiltered Documents list is IN1003.
            var s = App.Run(App.SignIn("customer"), "menu home", "item wtbar_left_drawer 1", "item documentsListView 4");
            Assert.Contains("toolbar \"Document Details (IN1003)\"", s[^1]);
            // Despite their names, these two fields hold the client name and a date five days
            // back.
            Assert.Contains("OrderListCurrentMonthTextView: \"Corner Deli\"", s[^1]);
            Assert.Contains("CustomerName: \"" + App.Shown(DateTime.Today.AddDays(-5)) + "\"", s[^1]);
            Assert.Contains("Total: \"$54.10\"", s[^1]);
            Assert.Contains("DocumentDetailList: list of 3", s[^1]);
            // A line total is quantity times unit price, and the price shows its unit: 8 × $3.20 =
            // $25.60. Row 2's $19.50 at $6.50 is three dozen, which leaves $54.10 − $25.60 −
            // $19.50 = $9.00 for row 1.
            Assert.Contains("DocumentDetailList[0] DocumentItemName: \" (KG) Bananas Cavendish\"" + NL + "DocumentDetailList[0] Quantity: \"8\"" + NL
                + "DocumentDetailList[0] Price: \"$3.20/ KG\"" + NL + "DocumentDetailList[0] TotalPrice: \"$25.60\"", s[^1]);
            Assert.Contains("DocumentDetailList[2] Price: \"$6.50/ DOZ\"" + NL + "DocumentDetailList[2] TotalPrice: \"$19.50\"", s[^1]);
        }

        [Fact]
        public void TemplateOfPickedAccountAddsAndRemovesARow()
        {
            // Opens Template and picks the kiosk account. It adds onions through the item search,
            // then holds the new row 2 to remove it.
            var s = App.Run(App.SignIn("admin"), "menu home", "item wtbar_left_drawer 2", "tap templateAccountName", "type txtSearch kiosk",
                "search txtSearch", "item mList 0", "tap templateFab", "type search oni", "search search", "item itemsListView 0",
                "hold templateListView 2", "choose Yes");
            // The add button stays disabled until an account is picked.
            Assert.Contains("templateFab: button disabled", App.At(s, "item wtbar_left_drawer 2"));
            Assert.Contains("templateAccountName: \"Seaside Kiosk\"", App.At(s, "item mList 0"));
            Assert.Contains("templateListView: list of 2", App.At(s, "item mList 0"));
            // The added item goes after the kiosk's two rows, at index 2.
            Assert.Contains("templateListView[2] templateItemName: \"(KG) Onions Brown\"", App.At(s, "item itemsListView 0"));
            Assert.Contains("Are you sure to remove Onions Brown from the template?", App.At(s, "hold templateListView 2"));
            // Answering Yes removes it and leaves the two original rows.
            Assert.Contains("templateListView: list of 2", s[^1]);
            Assert.DoesNotContain("Onions", s[^1]);
        }

        [Fact]
        public void AccountSearchListsActiveThenInactiveAndReturnsThePick()
        {
            // The account is chosen from the document filter through the account search, then the
            // filter is applied.
            var s = App.Run(App.SignIn("admin"), "menu home", "item wtbar_left_drawer 1", "menu action_search", "tap filterAccountName",
                "type txtSearch harb", "search txtSearch", "item mList 2", "tap filterSearch");
            var found = App.At(s, "search txtSearch");
            // Results are grouped under headers. Row 0 shows "Active", row 1's header is hidden
            // because it stays in the same group, and row 3 opens the "Inactive" group.
            Assert.Contains("mList[0] text1: \"Active\"" + NL + "mList[0] accountListItemTitle: \"Harbour Group\"", found);
            Assert.Contains("mList[1] text1: hidden", found);
            Assert.Contains("mList[3] text1: \"Inactive\"" + NL + "mList[3] accountListItemTitle: \"Harbour Lights Motel\"", found);
            // Row 2, an active account, is returned to the filter field, and the search then lists
            // only that account's documents.
            Assert.Contains("filterAccountName: \"Harbour Bistro\"", App.At(s, "item mList 2"));
            Assert.Contains("documentsAccountName: \"Harbour Bistro\"", s[^1]);
            Assert.Contains("DocumentNo: \"CR1010\"", s[^1]);
            Assert.All(Regex.Matches(s[^1], "DocumentClientName: (.*)").Select(m => m.Groups[1].Value), n => Assert.Equal("\"Harbour Bistro\"", n));
        }

        [Fact]
        public void ItemSearchShowsPriceAndQualityAndReturnsThePick()
        {
            // SaveOrderFAB on the create screen opens the item search. The pick returns to the
            // create screen as its first line.
            var s = App.Run(App.SignIn("customer"), "tap ordersFab", "tap SaveOrderFAB", "type search oni", "search search", "item itemsListView 0");
            var found = App.At(s, "search search");
            Assert.Contains("itemsListView[0] itemName: \"(KG) Onions Brown\"", found);
            Assert.Contains("itemsListView[0] itemPrice: \"$1.50\"", found);
            Assert.Contains("itemsListView[0] itemQuality: \"Class 2\"", found);
            Assert.Contains("== OrderCreateViewController", s[^1]);
            Assert.Contains("orderAddItemListView[0] txtItemName: \"(KG) Onions Brown\"", s[^1]);
        }

        [Fact]
        public void HelpShowsItsText()
        {
            var s = App.Run(App.SignIn("customer"), "menu home", "item wtbar_left_drawer 3");
            Assert.Contains("wtbar_toolbar: toolbar \"Help\"", s[^1]);
            // The pattern asks for a word character followed by at least 40 more characters, so
            // the page must show real text rather than an empty or short string.
            Assert.Matches("helpTextView: \"\\w.{40,}\"", s[^1]);
        }

        [Fact]
        public void TermsAndConditionsShowTheirText()
        {
            var s = App.Run(App.SignIn("customer"), "menu home", "item wtbar_left_drawer 4");
            Assert.Contains("wtbar_toolbar: toolbar \"Terms and Conditions\"", s[^1]);
            Assert.Matches("termsTextView: \"\\w.{40,}\"", s[^1]);
        }

        [Fact]
        public void BackOnLoginsEndsTheApp()
        {
            var s = App.Run("back", "show");
            // The last recorded text must be exactly these two lines, so no screen is left after
            // going back from the login list.
            Assert.Equal("back" + NL + "app ended" + NL, s[^1]);
        }

        [Fact]
        public async Task DocumentServiceDeleteRemovesADocument()
        {
            // App.Url must be set before the services are called directly.
            Assert.NotNull(App.Url);
            // Signing in yields the user and account ids that the document calls below need.
            var login = await new AuthenticationService(new AppContext("", "admin", "")).Login("demo", "admin", "admin123");
            var service = new DocumentService(new AppContext("", login.UserId, ""));
            var day = DateTime.Today.AddDays(40);
            // Creates a quote for account C400, dated 40 days ahead, with one unit of item I03.
            Assert.True((await service.Create("demo", "C400", "QT", day, new[] { new DocumentItem { ItemId = "I03", Quantity = 1 } })).Success);
            var quotes = await service.List("demo", login.AccountId, false, false, false, true, null, null, "C400", 0);
            // Single throws unless exactly one listed document has that delivery date, so the date
            // is what identifies the new quote.
            string id = quotes.Documents.Single(d => d.DeliveryDate.Value.Date == day).DocumentId;
            Assert.True((await service.Delete("demo", id)).Success);
            // Once deleted, its details fail, and a second delete of the same id also reports
            // failure.
            Assert.False((await service.Details("demo", id)).Success);
            Assert.False((await service.Delete("demo", id)).Success);
        }
    }
}
