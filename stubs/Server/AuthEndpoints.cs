// Stand-in for the app's web services: sign-in, tokens, claims, the user's status, the STS sign-in and the signed-in user's record.
using static MobileTime.Server.ServerState;

namespace MobileTime.Server;

public static class AuthEndpoints
{
    public static void Map(WebApplication app)
    {
        // Login: username, password → the session token.
        app.Svc("Login", (s, f, _) => Replies.XmlText(s.Login(f["username"], f["password"]) ?? "error: invalid user name or password"), anonymous: true);

        // Auth: username, guid, location → <Token> for a known user and an accepted app GUID.
        app.Svc("Auth", (s, f, _) =>
        {
            var u = s.FindUser(f["username"]);
            if (u == null || !s.AppGuids.Contains(f["guid"].ToString(), StringComparer.OrdinalIgnoreCase))
                return Results.Text("<error>unknown user or application</error>", "text/xml; charset=utf-8");
            return Replies.Token(s.Issue(u));
        }, anonymous: true);

        // GetClaims: application → <Token>[{"Description","Token"}]</Token>.
        app.Svc("GetClaims", (s, f, _) => Replies.Token(Replies.Json(
            (s.AppClaims.GetValueOrDefault(f["application"].ToString()) ?? new()).Select(c => (object)Replies.Obj("Description", c.Description, "Token", c.Token)).ToArray())), anonymous: true);

        // GetUserStatus: one row, the store's 8 columns + the UserStatus model's 12.
        app.Svc("GetUserStatus", (s, f, u) =>
        {
            double lng = D(f["lng"]), lat = D(f["lat"]);
            if (lng != 0 || lat != 0) { u.Lng = lng; u.Lat = lat; }
            var card = s.OpenCard(u) ?? s.TimeCards.Where(c => c.User == u.UserName).MaxBy(c => c.TimeBegin);
            var cust = s.CustomerOf(s.Task(card?.TaskID ?? 0));
            var mine = s.TimeCards.Where(c => c.User == u.UserName).ToList();
            var weekStart = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            var shift = s.OpenShift(u);
            var since = shift?.Time ?? u.TaskPunchInDateTime;
            string[] cols = { "CUst_Name", "TimeCardID", "TimeBegin", "TimeEnd", "VAC_CAT_HOLDAY", "cust_key", "TotalHrs", "GooglePlaces",
                "Extension", "Name", "CellPhone", "WorkStatus", "Division", "StatusDateTime", "TaskDescription", "TaskID", "Customer", "TaskPunchInDateTime", "PunchedInMinutes", "WeeklyHoursWorked" };
            var row = new object[] { cust?.Name ?? "", card?.ID ?? 0, card?.TimeBegin ?? None, card?.TimeEnd ?? None, shift?.LaborCode ?? "", cust?.CustKey ?? 0,
                Math.Round(mine.Where(c => c.TimeBegin.Date == DateTime.Today).Sum(Hours), 2), 0,
                u.Extension, u.Name, u.CellPhone, u.WorkStatus, u.Division, u.StatusDateTime == default ? None : u.StatusDateTime, u.TaskDescription, u.TaskID, u.Customer,
                u.TaskPunchInDateTime ?? None, since == null ? 0 : (int)(DateTime.Now - since.Value).TotalMinutes, Math.Round(mine.Where(c => c.TimeBegin >= weekStart).Sum(Hours), 2) };
            return Replies.DataSetXml(cols, new[] { row });
        });

        // Sign-in (the Xamarin.Auth presenter stand-in): form username, password, client_id → {"access_token","token_type"} or 401.
        app.MapPost("/sts/adfs/oauth2/authorize", async (HttpContext ctx, ServerState s) =>
        {
            var f = await ctx.Form();
            lock (s)
            {
                var t = s.Login(f["username"], f["password"]);
                return t == null ? Results.Json(new { error = "invalid_grant" }, statusCode: 401) : Results.Json(new { access_token = t, token_type = "Bearer", username = f["username"].ToString() });
            }
        });

        // {APISettings.Link}/{ApiVersion}/Users, here /api/{version}/Users: the signed-in user (Bearer), 401 otherwise.
        app.MapGet("/api/{version}/Users", (HttpContext ctx, ServerState s) =>
        {
            lock (s)
            {
                var u = s.Bearer(ctx);
                return u == null ? Results.StatusCode(401) : Results.Text(Replies.Json(Replies.Obj("UserName", u.UserName, "UID", u.UID, "Name", u.Name, "Extension", u.Extension,
                    "CellPhone", u.CellPhone, "Division", u.Division, "apEmplid", u.apEmplid)), "application/json; charset=utf-8");
            }
        });
    }
}
