// Stand-in for the app's web services: vehicles, their rentals and odometers (the customers of a vehicle are in CustomerEndpoints).
using System.Text.RegularExpressions;
using static MobileTime.Server.ServerState;

namespace MobileTime.Server;

public static class VehicleEndpoints
{
    /// <summary>The id in an OData "$filter=Field eq value" (a Guid form or an int), or null when there is none.</summary>
    public static int? FilterId(string filter, string field)
    {
        var m = Regex.Match(filter ?? "", field + @"\s+eq\s+'?([0-9a-fA-F-]+)'?", RegexOptions.IgnoreCase);
        if (!m.Success) return null;
        return System.Guid.TryParse(m.Groups[1].Value, out var g) ? BitConverter.ToInt32(g.ToByteArray(), 0) : int.TryParse(m.Groups[1].Value, out var i) ? i : -1;
    }

    public static void Map(WebApplication app)
    {
        // GET /api/GetMobileTimeData/GetOdometerReading/{ID} → {"Table":[{"Odometer":n}]}.
        app.MapGet("/api/GetMobileTimeData/GetOdometerReading/{id:int}", (int id, HttpContext ctx, ServerState s) =>
        {
            lock (s)
            {
                if (s.Bearer(ctx) == null) return Results.StatusCode(401);
                var v = s.Vehicles.FirstOrDefault(x => x.ID == id);
                return v == null ? Results.NotFound() : Replies.JsonDataSet(new[] { "Odometer" }, new[] { new object[] { v.Odometer } });
            }
        });

        // GET /api/GetMobileTimeData/GetAvailableVehicles → the vehicles not in use by someone else.
        app.MapGet("/api/GetMobileTimeData/GetAvailableVehicles", (HttpContext ctx, ServerState s) =>
        {
            lock (s)
            {
                var u = s.Bearer(ctx);
                if (u == null) return Results.StatusCode(401);
                return Replies.JsonDataSet(new[] { "ID", "Make", "Model", "Status", "User", "Odometer", "VehicleName", "Description" },
                    s.Vehicles.Where(v => v.User == "" || v.User == u.UserName).Select(v => new object[] { v.ID, v.Make, v.Model, v.Status, v.User, v.Odometer, v.VehicleName, $"{v.Make} {v.Model}" }));
            }
        });

        // POST /api/GetMobileTimeData/RentVehicle: form TaskID, VehicleID, StartingOdometer, EndingOdometer, Location → <string>rental id</string>, -1 on failure.
        app.MapPost("/api/GetMobileTimeData/RentVehicle", async (HttpContext ctx, ServerState s) =>
        {
            var f = await ctx.Form();
            lock (s)
            {
                var u = s.Bearer(ctx);
                var v = s.Vehicles.FirstOrDefault(x => x.ID == L(f["VehicleID"]));
                if (u == null || v == null || (v.User != "" && v.User != u.UserName)) return Replies.Str(-1);
                var r = new Rental { ID = (int)NextId(s.Rentals.Select(x => (long)x.ID)), VehicleID = v.ID, TaskID = L(f["TaskID"]), StartingOdometer = f["StartingOdometer"],
                    EndingOdometer = f["EndingOdometer"], Location = f["Location"], User = u.UserName, Time = DateTime.Now };
                s.Rentals.Add(r);
                v.Status = "In use"; v.User = u.UserName; v.LastUsed = r.Time;
                if (int.TryParse(r.EndingOdometer, out var end) || int.TryParse(r.StartingOdometer, out end)) v.Odometer = end;
                return Replies.Str(r.ID);
            }
        });

        // GET /api/Vehicle?$filter=ID eq {id}&$orderby=LastUsed desc: JSON array (a DataTable) of vehicles, latest used first.
        app.MapGet("/api/Vehicle", (HttpContext ctx, ServerState s) =>
        {
            lock (s)
            {
                var id = FilterId(ctx.Request.Query["$filter"], "ID");
                return Results.Text(Replies.JsonRows(new[] { "ID", "VehicleID", "VehicleName", "LastUsed", "Make", "Model", "Status", "User", "Odometer" },
                    s.Vehicles.Where(v => id == null || v.ID == id).OrderByDescending(v => v.LastUsed)
                    .Select(v => new object[] { v.ID, v.ID, v.VehicleName, v.LastUsed == default ? None : v.LastUsed, v.Make, v.Model, v.Status, v.User, v.Odometer })), "application/json; charset=utf-8");
            }
        });
    }
}
