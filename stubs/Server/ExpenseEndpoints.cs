// Stand-in for the app's web services: expenses, their images and types, vendors.
using System.Text.Json;
using static MobileTime.Server.ServerState;

namespace MobileTime.Server;

public static class ExpenseEndpoints
{
    public static void Map(WebApplication app)
    {
        // POST /api/Expense/SaveExpense: JSON Expense (auth optional) → envelope with Value = the new expense id.
        app.MapPost("/api/Expense/SaveExpense", async (HttpContext ctx, ServerState s) =>
        {
            var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            JsonElement j;
            try { j = JsonDocument.Parse(body).RootElement; if (j.ValueKind != JsonValueKind.Object) throw new JsonException(); }
            catch (JsonException) { return Replies.Envelope(null, 400, "the body is not a JSON expense"); }
            string Str(string n) => j.TryGetProperty(n, out var v) ? v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind is JsonValueKind.Null or JsonValueKind.Undefined ? null : v.GetRawText() : null;
            lock (s)
            {
                var e = Add(s, new Expense { User = s.Bearer(ctx)?.UserName, VendorName = Str("VendorName") ?? "", VendorInvoiceNbr = Str("VendorInvoiceNbr") ?? Str("Reference") ?? "", ReceiptAmt = D(Str("ReceiptAmt") ?? Str("Amount")),
                    Gallons = D(Str("Gallons")), Mileage = (int)D(Str("TotalMiles")), ExpenseType = (int)L(Str("ExpenseType")), TaskID = L(Str("TaskId")), Json = body });
                var image = Str("Image") ?? Str("AttachmentContent");
                if (!string.IsNullOrEmpty(image)) try { e.Image = Convert.FromBase64String(image); } catch (FormatException) { }
                return Replies.Envelope(e.ID);
            }
        });

        // GET /api/Expense/GetExpenseType/{taskId}/null/{checkMaster}/null/{vendorTypeCode}: the types of that vendor type (0 = all).
        app.MapGet("/api/Expense/GetExpenseType/{taskId}/{a}/{checkMaster}/{b}/{vendorTypeCode:int}", (int vendorTypeCode, ServerState s) =>
        {
            lock (s)
                return Replies.Envelope(s.ExpenseTypes.Where(t => vendorTypeCode == 0 || t.VendorTypeCode == vendorTypeCode).Select(t => (object)Replies.Obj("etcl_expencetype", t.Id,
                    "etcl_reimbursable", t.Reimbursable, "etcl_customerlabel", t.CustomerLabel, "IX_ExpenseType", t.Id, "Name", t.Name, "ExpenseTypeName", t.Name, "IsFuel", t.IsFuel)).ToArray());
        });

        // POST /api/GetMobileTimeData/RegisterVendor: form Name, Latitude, Longitude → <string>new id</string>, -1 on failure.
        app.MapPost("/api/GetMobileTimeData/RegisterVendor", async (HttpContext ctx, ServerState s) =>
        {
            var f = await ctx.Form();
            lock (s)
            {
                if (s.Bearer(ctx) == null || string.IsNullOrWhiteSpace(f["Name"])) return Replies.Str(-1);
                var v = new Vendor { ID = NextId(s.Vendors.Select(x => x.ID)), Name = f["Name"].ToString().Trim(), Lat = D(f["Latitude"]), Lng = D(f["Longitude"]), DateCreated = DateTime.Now, DateModified = DateTime.Now };
                s.Vendors.Add(v);
                return Replies.Str(v.ID);
            }
        });

        // GET /api/GetMobileTimeData/FilterVendorListByName/{filter}/{lng}/{lat}: by position IX_Vendor, Name, DateCreated, DateModified, Longitude, Latitude,
        // MiFromCurrent, then RelationType, apCustomerId, byPass. The filter may be empty (the collapsed "//" leaves two segments). Nearest first.
        app.MapGet("/api/GetMobileTimeData/FilterVendorListByName/{**rest}", (string rest, HttpContext ctx, ServerState s) =>
        {
            lock (s)
            {
                if (s.Bearer(ctx) == null) return Results.StatusCode(401);
                var seg = (rest ?? "").Split('/');
                if (seg.Length < 2) return Results.NotFound();
                var filter = seg.Length > 2 ? seg[^3] : "";
                double lng = D(seg[^2]), lat = D(seg[^1]);
                return Replies.JsonDataSet(new[] { "IX_Vendor", "Name", "DateCreated", "DateModified", "Longitude", "Latitude", "MiFromCurrent", "RelationType", "apCustomerId", "byPass" },
                    s.Vendors.Where(v => v.Name.Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase)).Select(v => (v, d: Math.Round(Miles(lat, lng, v.Lat, v.Lng), 2))).OrderBy(x => x.d)
                    .Select(x => new object[] { x.v.ID, x.v.Name, x.v.DateCreated, x.v.DateModified, x.v.Lng, x.v.Lat, x.d, x.v.RelationType, x.v.ApCustomerId, x.v.ByPass }));
            }
        });
    }

    static Expense Add(ServerState s, Expense e)
    {
        e.ID = NextId(s.Expenses.Select(x => x.ID)); e.Time = DateTime.Now;
        s.Expenses.Add(e);
        return e;
    }
}
