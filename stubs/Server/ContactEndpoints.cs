// Stand-in for the app's web services: colleagues' availability (GetPhoneBook, UpdateSubscriber),
// under /ralnodor/api/GetMobileTimeData.
namespace MobileTime.Server;

public static class ContactEndpoints
{
    const string Root = "/ralnodor/api/GetMobileTimeData";
    static readonly string[] Cols = { "PIN", "Name", "PhoneNumber", "Status", "Email", "StatusChangeTime", "TimeZone", "Availability" };
    static object[] Row(Contact c) => new object[] { c.PIN, c.Name, c.PhoneNumber, c.Status, c.Email, c.StatusChangeTime, c.TimeZone, c.Availability };

    public static void Map(WebApplication app)
    {
        // GET {Root}/GetPhoneBook/{name?}?$orderby=Name: the contacts whose Name or PIN holds name (empty = everyone), by Name.
        app.MapGet(Root + "/GetPhoneBook/{name?}", (string name, HttpContext ctx, ServerState s) =>
        {
            lock (s)
            {
                if (s.Bearer(ctx) == null) return Results.StatusCode(401);
                var filter = (name ?? "").Trim();
                return Replies.JsonDataSet(Cols, s.Contacts.Where(c => c.Name.Contains(filter, StringComparison.OrdinalIgnoreCase) || c.PIN.Contains(filter, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(c => c.Name).Select(Row));
            }
        });

        // POST {Root}/UpdateSubscriber: form PIN (required), Name, PhoneNumber, Status, Email, TimeZone (empty = unchanged) → the updated contact, one row.
        app.MapPost(Root + "/UpdateSubscriber", async (HttpContext ctx, ServerState s) =>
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
                return Replies.JsonDataSet(Cols, new[] { Row(c) });
            }
        });
    }
}
