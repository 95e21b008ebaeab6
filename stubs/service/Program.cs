// Stand-in for the supplier's web service: the calls ObnoRo.Common's clients make, answered from seed.json kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ObnoRo.Common;
using ObnoRo.Common.Accounts;
using ObnoRo.Common.Authentication;
using ObnoRo.Common.Documents;
using ObnoRo.Common.Items;
using ObnoRo.Common.Templates;

namespace ObnoRo.Service
{
    public class SeedUser
    {
        public string UserId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AccountId { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsParent { get; set; }
    }

    public class SeedAccount : Account
    {
        public string ParentId { get; set; }
    }

    public class SeedDocument
    {
        public string Type { get; set; }
        public string AccountId { get; set; }
        public int OrderDay { get; set; }
        public int DeliveryDay { get; set; }
        public List<DocumentItem> Rows { get; set; }
    }

    public class Document
    {
        public DocumentHeader Header { get; set; }
        public List<DocumentRow> Rows { get; set; }
    }

    public class Server
    {
        public string Name { get; set; }
        public string SupplierName { get; set; }
        public List<SeedUser> Users { get; set; }
        public List<SeedAccount> Accounts { get; set; }
        public List<Item> Items { get; set; }
        public Dictionary<string, List<string>> Templates { get; set; }
        public List<SeedDocument> Documents { get; set; }
        // Kept while it runs, built from the seed at start.
        public Dictionary<string, List<TemplateRow>> TemplateRows = new Dictionary<string, List<TemplateRow>>();
        public List<Document> Docs = new List<Document>();
        public int NextDocument = 1001;
        public int NextRow = 1;
        public int NextTemplateRow = 1;
    }

    public class Program
    {
        static readonly byte[] Logo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAIAAAD8GO2jAAAAJklEQVR42u3NMQ0AAAwDoPo33arYsQQMkB6LQCAQCAQCgUAg+BIMi1X0ptsIcT0AAAAASUVORK5CYII=");
        static readonly string[] Types = { "IN", "OR", "QT", "CR" };
        static readonly object Gate = new object();
        static Dictionary<string, Server> servers;

        public static void Main(string[] args)
        {
            servers = Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            app.MapGet("/", () => "ObnoRo service stand-in");
            app.MapGet("/{server}/logo.png", (string server) => servers.ContainsKey(server) ? Results.Bytes(Logo, "image/png") : Results.NotFound());
            app.MapPost("/{server}/api/{area}/{action}", async (HttpContext context, string server, string area, string action) =>
            {
                string r = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync())["r"].ToString() : "";
                string logoUrl = context.Request.Scheme + "://" + context.Request.Host + "/" + server + "/logo.png";
                object answer;
                lock (Gate)
                {
                    answer = Answer(server, (area + "/" + action).ToLowerInvariant(), r, logoUrl);
                }
                return answer == null ? Results.NotFound() : Results.Content(JsonConvert.SerializeObject(answer), "application/json");
            });
            app.Run();
        }

        static Dictionary<string, Server> Load(string path)
        {
            var list = JsonConvert.DeserializeObject<List<Server>>(File.ReadAllText(path));
            foreach (var s in list)
            {
                foreach (var template in s.Templates)
                {
                    s.TemplateRows[template.Key] = template.Value.Select(id => NewTemplateRow(s, FindItem(s, id))).ToList();
                }
                foreach (var d in s.Documents)
                {
                    var doc = NewDocument(s, s.Accounts.First(a => a.AccountId == d.AccountId), d.Type, DateTime.Today.AddDays(d.OrderDay), DateTime.Today.AddDays(d.DeliveryDay));
                    foreach (var line in d.Rows)
                    {
                        AddRow(s, doc, FindItem(s, line.ItemId), line.Quantity, line.Comment);
                    }
                }
            }
            return list.ToDictionary(s => s.Name, StringComparer.OrdinalIgnoreCase);
        }

        static object Answer(string serverName, string call, string r, string logoUrl)
        {
            var calls = new[] { "authentication/login", "accounts/list", "items/search", "templates/get", "templates/additem", "templates/removeitem",
                "documents/list", "documents/details", "documents/checkdeliverydate", "documents/create", "documents/update", "documents/delete" };
            if (!calls.Contains(call))
            {
                return null;
            }
            Server s;
            if (!servers.TryGetValue(serverName, out s))
            {
                return Fail("The server does not exist. Please contact your supplier for the correct server name.");
            }
            try
            {
                if (call == "authentication/login")
                {
                    return Login(s, Read<LoginRequest>(r), logoUrl);
                }
                var user = s.Users.FirstOrDefault(u => u.UserId == Read<ServiceRequest>(r).User);
                if (user == null)
                {
                    return Fail("Unknown user; please sign in again.");
                }
                switch (call)
                {
                    case "accounts/list": return ListAccounts(s, user, Read<AccountListRequest>(r));
                    case "items/search": return SearchItems(s, user, Read<ItemSearchRequest>(r));
                    case "templates/get": return GetTemplate(s, user, Read<TemplateGetRequest>(r));
                    case "templates/additem": return AddTemplateItem(s, user, Read<TemplateAddItemRequest>(r));
                    case "templates/removeitem": return RemoveTemplateItem(s, user, Read<TemplateRemoveItemRequest>(r));
                    case "documents/list": return ListDocuments(s, user, Read<DocumentListRequest>(r));
                    case "documents/details": return Details(s, user, Read<DocumentDetailsRequest>(r));
                    case "documents/checkdeliverydate": return CheckDeliveryDate(s, user, Read<CheckDeliveryDateRequest>(r));
                    case "documents/create": return Create(s, user, Read<DocumentCreateRequest>(r));
                    case "documents/update": return Update(s, user, Read<DocumentUpdateRequest>(r));
                    default: return Delete(s, user, Read<DocumentDetailsRequest>(r));
                }
            }
            catch (JsonException)
            {
                return Fail("The request could not be read.");
            }
        }

        static T Read<T>(string r)
        {
            T request = JsonConvert.DeserializeObject<T>(r);
            if (request == null)
            {
                throw new JsonSerializationException("empty request");
            }
            return request;
        }

        static ServiceResponse Fail(string error)
        {
            return new ServiceResponse { Success = false, Error = error };
        }

        static bool Holds(string text, string keywords)
        {
            return string.IsNullOrEmpty(keywords) || (text != null && text.IndexOf(keywords, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        static object Login(Server s, LoginRequest request, string logoUrl)
        {
            var user = s.Users.FirstOrDefault(u => string.Equals(u.Username, request.Username, StringComparison.OrdinalIgnoreCase) && u.Password == request.Password);
            if (user == null)
            {
                return new LoginResponse { Success = true, CanLogin = false, Error = "User name and password do not match." };
            }
            var account = s.Accounts.First(a => a.AccountId == user.AccountId);
            return new LoginResponse
            {
                Success = true, CanLogin = true, UserId = user.UserId, FirstName = user.FirstName, LastName = user.LastName,
                AccountId = account.AccountId, AccountName = account.Name, IsAdmin = user.IsAdmin, IsParent = user.IsParent,
                SupplierName = s.SupplierName, SupplierLogoUrl = logoUrl
            };
        }

        // Admin sees every account, a parent its own and its children, a customer its own.
        static IEnumerable<SeedAccount> Visible(Server s, SeedUser user)
        {
            return s.Accounts.Where(a => user.IsAdmin || a.AccountId == user.AccountId || (user.IsParent && a.ParentId == user.AccountId));
        }

        static SeedAccount FindAccount(Server s, SeedUser user, string accountId)
        {
            return Visible(s, user).FirstOrDefault(a => a.AccountId == accountId);
        }

        static Item FindItem(Server s, string itemId)
        {
            return s.Items.FirstOrDefault(i => i.ItemId == itemId);
        }

        static Document FindDocument(Server s, SeedUser user, string documentId)
        {
            return s.Docs.FirstOrDefault(d => d.Header.DocumentId == documentId && FindAccount(s, user, d.Header.CustomerId) != null);
        }

        static List<TemplateRow> TemplateOf(Server s, string accountId)
        {
            List<TemplateRow> rows;
            if (!s.TemplateRows.TryGetValue(accountId, out rows))
            {
                rows = s.TemplateRows[accountId] = new List<TemplateRow>();
            }
            return rows;
        }

        static object ListAccounts(Server s, SeedUser user, AccountListRequest request)
        {
            var accounts = Visible(s, user).Where(a => Holds(a.Name, request.Keywords) || Holds(a.AccountId, request.Keywords));
            return new AccountListResponse { Success = true, Accounts = accounts.Select(a => new Account { AccountId = a.AccountId, Name = a.Name, IsActive = a.IsActive }).ToList() };
        }

        static object SearchItems(Server s, SeedUser user, ItemSearchRequest request)
        {
            List<TemplateRow> template = new List<TemplateRow>();
            if (!string.IsNullOrEmpty(request.AccountId))
            {
                if (FindAccount(s, user, request.AccountId) == null)
                {
                    return Fail("Unknown account " + request.AccountId + ".");
                }
                template = TemplateOf(s, request.AccountId);
            }
            var items = s.Items.Where(i => Holds(i.ItemNumber, request.Keywords) || Holds(i.ItemName, request.Keywords)).Select(i => new Item
            {
                ItemId = i.ItemId, ItemNumber = i.ItemNumber, ItemName = i.ItemName, UOM = i.UOM, Quality = i.Quality, Price = i.Price,
                InTemplate = template.Any(t => t.ItemId == i.ItemId)
            });
            return new ItemSearchResponse { Success = true, Items = items.ToList() };
        }

        static TemplateRow NewTemplateRow(Server s, Item item)
        {
            return new TemplateRow
            {
                TemplateRowId = "T" + s.NextTemplateRow++, ItemId = item.ItemId, ItemNumber = item.ItemNumber, ItemName = item.ItemName,
                Uom = item.UOM, Quality = item.Quality, Price = item.Price
            };
        }

        static object GetTemplate(Server s, SeedUser user, TemplateGetRequest request)
        {
            if (FindAccount(s, user, request.AccountId) == null)
            {
                return Fail("Unknown account " + request.AccountId + ".");
            }
            return new TemplateGetResponse { Success = true, Rows = TemplateOf(s, request.AccountId) };
        }

        static object AddTemplateItem(Server s, SeedUser user, TemplateAddItemRequest request)
        {
            var item = FindItem(s, request.ItemId);
            if (FindAccount(s, user, request.AccountId) == null || item == null)
            {
                return Fail(item == null ? "Unknown item " + request.ItemId + "." : "Unknown account " + request.AccountId + ".");
            }
            var rows = TemplateOf(s, request.AccountId);
            if (rows.Any(t => t.ItemId == item.ItemId))
            {
                return Fail(item.ItemName + " is already in the template.");
            }
            rows.Add(NewTemplateRow(s, item));
            return new ServiceResponse { Success = true };
        }

        static object RemoveTemplateItem(Server s, SeedUser user, TemplateRemoveItemRequest request)
        {
            var rows = Visible(s, user).Select(a => TemplateOf(s, a.AccountId)).FirstOrDefault(t => t.Any(row => row.TemplateRowId == request.TemplateRowId));
            if (rows == null)
            {
                return Fail("Unknown template row " + request.TemplateRowId + ".");
            }
            rows.RemoveAll(row => row.TemplateRowId == request.TemplateRowId);
            return new ServiceResponse { Success = true };
        }

        static DateTime Day(DateTime value)
        {
            return DateTime.SpecifyKind(value.Date, DateTimeKind.Local);
        }

        static Document NewDocument(Server s, Account account, string type, DateTime orderDate, DateTime deliveryDate)
        {
            int number = s.NextDocument++;
            var header = new DocumentHeader
            {
                DocumentId = number.ToString(), DocumentNumber = type + number, CustomerId = account.AccountId, CustomerName = account.Name,
                SupplierId = s.Name, SupplierName = s.SupplierName, OrderDate = Day(orderDate), DeliveryDate = Day(deliveryDate),
                DeliveryDateString = deliveryDate.ToString("dd/MM/yyyy"), InvoiceDate = type == "IN" || type == "CR" ? Day(deliveryDate) : (DateTime?)null, Type = type
            };
            var doc = new Document { Header = header, Rows = new List<DocumentRow>() };
            s.Docs.Add(doc);
            return doc;
        }

        // Prices the line from the item and keeps the document's total.
        static void AddRow(Server s, Document doc, Item item, float quantity, string comment)
        {
            doc.Rows.Add(new DocumentRow
            {
                DocumentRowId = "R" + s.NextRow++, ItemId = item.ItemId, ItemNumber = item.ItemNumber, ItemName = item.ItemName,
                Quantity = quantity, Comment = comment, Price = item.Price, Uom = item.UOM
            });
            Total(doc);
        }

        static void Total(Document doc)
        {
            doc.Header.Total = Math.Round(doc.Rows.Sum(row => row.Price * Convert.ToDecimal(row.Quantity)), 2);
        }

        // Without FilteredAccountId: the documents of every account the user may see.
        static object ListDocuments(Server s, SeedUser user, DocumentListRequest request)
        {
            var accounts = Visible(s, user).Select(a => a.AccountId).ToList();
            if (!string.IsNullOrEmpty(request.FilteredAccountId))
            {
                if (FindAccount(s, user, request.FilteredAccountId) == null)
                {
                    return Fail("Unknown account " + request.FilteredAccountId + ".");
                }
                accounts = new List<string> { request.FilteredAccountId };
            }
            var types = (request.DocumentTypes ?? Enumerable.Empty<string>()).ToList();
            var docs = s.Docs.Select(d => d.Header).Where(h => accounts.Contains(h.CustomerId) && types.Contains(h.Type)
                && (request.FromDate == null || h.DeliveryDate.Value >= request.FromDate.Value.Date)
                && (request.ToDate == null || h.DeliveryDate.Value <= request.ToDate.Value.Date));
            return new DocumentListResponse { Success = true, Documents = docs.OrderByDescending(h => h.DeliveryDate).ThenByDescending(h => h.DocumentNumber).ToList() };
        }

        static object Details(Server s, SeedUser user, DocumentDetailsRequest request)
        {
            var doc = FindDocument(s, user, request.DocumentId);
            if (doc == null)
            {
                return Fail("Unknown document " + request.DocumentId + ".");
            }
            return new DocumentDetailsResponse { Success = true, HasDocument = true, Header = doc.Header, Rows = doc.Rows };
        }

        // Status 0 accepted; 1 a day without delivery (Sunday); 2 a date before today.
        static object CheckDeliveryDate(Server s, SeedUser user, CheckDeliveryDateRequest request)
        {
            if (FindAccount(s, user, request.AccountId) == null)
            {
                return Fail("Unknown account " + request.AccountId + ".");
            }
            var date = request.DeliveryDate.Date;
            if (date < DateTime.Today)
            {
                string past = "The delivery date " + date.ToString("dd/MM/yyyy") + " is in the past. Please choose today or a later date.";
                return new CheckDeliveryDateResponse { Success = false, Status = 2, Error = past, Message = past };
            }
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                string closed = "There is no delivery on Sundays. Please choose another delivery date.";
                return new CheckDeliveryDateResponse { Success = true, Status = 1, Error = closed, Message = closed };
            }
            return new CheckDeliveryDateResponse { Success = true, Status = 0, Message = "Delivery on " + date.ToString("dd/MM/yyyy") + " is available." };
        }

        static object Create(Server s, SeedUser user, DocumentCreateRequest request)
        {
            var account = FindAccount(s, user, request.AccountId);
            var lines = (request.DocumentItems ?? Enumerable.Empty<DocumentItem>()).Where(i => i.Quantity > 0).ToList();
            var unknown = lines.FirstOrDefault(i => FindItem(s, i.ItemId) == null);
            if (account == null || !Types.Contains(request.DocumentType) || unknown != null || lines.Count == 0)
            {
                return Fail(account == null ? "Unknown account " + request.AccountId + "." : !Types.Contains(request.DocumentType) ? "Unknown document type " + request.DocumentType + "."
                    : unknown != null ? "Unknown item " + unknown.ItemId + "." : "A document needs at least one line with a quantity.");
            }
            var doc = NewDocument(s, account, request.DocumentType, DateTime.Today, request.DeliveryDate);
            foreach (var line in lines)
            {
                AddRow(s, doc, FindItem(s, line.ItemId), line.Quantity, line.Comment);
            }
            return new ServiceResponse { Success = true };
        }

        // Rows with a DocumentRowId are changed (quantity 0 drops them), lines without one are added.
        static object Update(Server s, SeedUser user, DocumentUpdateRequest request)
        {
            var doc = FindDocument(s, user, request.DocumentId);
            if (doc == null)
            {
                return Fail("Unknown document " + request.DocumentId + ".");
            }
            var lines = (request.DocumentItems ?? Enumerable.Empty<DocumentItem>()).ToList();
            var badRow = lines.FirstOrDefault(i => !string.IsNullOrEmpty(i.DocumentRowId) && !doc.Rows.Any(row => row.DocumentRowId == i.DocumentRowId));
            var badItem = lines.FirstOrDefault(i => string.IsNullOrEmpty(i.DocumentRowId) && FindItem(s, i.ItemId) == null);
            if (badRow != null || badItem != null)
            {
                return Fail(badRow != null ? "Unknown document row " + badRow.DocumentRowId + "." : "Unknown item " + badItem.ItemId + ".");
            }
            foreach (var line in lines)
            {
                var row = doc.Rows.FirstOrDefault(x => !string.IsNullOrEmpty(line.DocumentRowId) && x.DocumentRowId == line.DocumentRowId);
                if (row != null && line.Quantity <= 0)
                {
                    doc.Rows.Remove(row);
                }
                else if (row != null)
                {
                    row.Quantity = line.Quantity;
                    row.Comment = line.Comment;
                }
                else if (string.IsNullOrEmpty(line.DocumentRowId) && line.Quantity > 0)
                {
                    AddRow(s, doc, FindItem(s, line.ItemId), line.Quantity, line.Comment);
                }
            }
            if (request.DeliveryDateHasChanged)
            {
                doc.Header.DeliveryDate = Day(request.DeliveryDate);
                doc.Header.DeliveryDateString = request.DeliveryDate.ToString("dd/MM/yyyy");
            }
            Total(doc);
            return new ServiceResponse { Success = true };
        }

        static object Delete(Server s, SeedUser user, DocumentDetailsRequest request)
        {
            var doc = FindDocument(s, user, request.DocumentId);
            if (doc == null)
            {
                return Fail("Unknown document " + request.DocumentId + ".");
            }
            s.Docs.Remove(doc);
            return new ServiceResponse { Success = true };
        }
    }
}
