// Stand-in for the app's web services: colleagues' availability (B7 contacts, I12 UpdateSubscriber),
// under /api/GetMobileTimeData and /ralnodor/api/GetMobileTimeData alike.
namespace MobileTime.Server;

public static class ContactEndpoints
{
    static readonly string[] Cols = { "PIN", "Name", "PhoneNumber", "Status", "Email", "StatusChangeTime", "TimeZone", "Availability" };
    static object[] Row(Contact c) => new object[] { c.PIN, c.Name, c.PhoneNumber, c.Status, c.Email, c.StatusChangeTime, c.TimeZone, c.Availability };

    public static void Map(WebApplication app)
    {
        foreach (var root in new[] { "/api/GetMobileTimeData", "/ralnodor/api/GetMobileTimeData" })
        {
            // B7 GET {root}/{route}/{filter?}/{orderBy?}/{desc?} (also ?filter=&$orderby=, e.g. GetPhoneBook/{name}?$orderby=Name): any GET not matched by B1/B2/B6.
            // filter: substring of Name or PIN ("", "null", "*", "all" = everyone); orderBy: a column name (default Name).
            app.MapGet(root + "/{**rest}", (string rest, HttpContext ctx, ServerState s) =>
            {
                lock (s)
                {
                    if (s.Bearer(ctx) == null) return Results.StatusCode(401);
                    var seg = (rest ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
                    string filter = ctx.Request.Query["filter"].FirstOrDefault() ?? seg.ElementAtOrDefault(1) ?? "";
                    var order = (ctx.Request.Query["$orderby"].FirstOrDefault() ?? ctx.Request.Query["orderby"].FirstOrDefault() ?? string.Join(' ', seg.Skip(2))).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (filter is "null" or "*" or "all") filter = "";
                    var col = Array.FindIndex(Cols, c => c.Equals(order.ElementAtOrDefault(0), StringComparison.OrdinalIgnoreCase));
                    var rows = s.Contacts.Where(c => c.Name.Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase) || c.PIN.Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase))
                        .Select(Row).OrderBy(r => r[Math.Max(col, 1)]);
                    return Replies.Jds(Cols, order.ElementAtOrDefault(1)?.ToLower() == "desc" ? rows.Reverse() : rows);
                }
            });

            // I12 POST {root}/UpdateSubscriber: form PIN (required), Name, PhoneNumber, Status, Email, TimeZone (empty = unchanged) → the updated contact, one row.
            app.MapPost(root + "/UpdateSubscriber", async (HttpContext ctx, ServerState s) =>
            {
                var f = await ctx.Form();
                lock (s)
                {
                    if (s.Bearer(ctx) == null) return Results.StatusCode(401);
                    var c = s.Contacts.FirstOrDefault(x => x.PIN == f["PIN"].ToString());
                    if (c == null) return Results.NotFound();
                    string Or(string name, string old) => string.IsNullOrEmpty(f[name]) ? old : f[name].ToString();
                    c.Name = Or("Name", c.Name); c.PhoneNumber = Or("PhoneNumber", c.PhoneNumber); c.Email = Or("Email", c.Email); c.TimeZone = Or("TimeZone", c.TimeZone);
                    var status = Or("Status", c.Status);
                    if (status != c.Status) { c.Status = status; c.StatusChangeTime = DateTime.Now; c.Availability = status.Equals("Available", StringComparison.OrdinalIgnoreCase) ? "green" : "red"; }
                    return Replies.Jds(Cols, new[] { Row(c) });
                }
            });
        }
    }
}
