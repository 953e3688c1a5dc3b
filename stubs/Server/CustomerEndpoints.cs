// Stand-in for the app's web services: customers and projects (jobs).
using static MobileTime.Server.ServerState;

namespace MobileTime.Server;

public static class CustomerEndpoints
{
    static bool Has(string text, string filter) => string.IsNullOrWhiteSpace(filter) || (text ?? "").Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase);
    static object[] Jobs(ServerState s, Customer c) => s.Projects.Where(p => p.CustKey == c.CustKey).Select(p => (object)Replies.Obj("job_id", (int)p.ID, "ID", (int)p.ID, "apcCustomerId", c.CustKey, "CustomerId", c.CustKey, "Name", c.Name, "ShortDescription", p.Description,
        "CustomerName", c.Name, "JobNumber", p.ID.ToString(), "Description", p.Description, "byPass", p.ByPass, "LaborType", p.LaborType, "Status", p.Status)).ToArray();

    public static void Map(WebApplication app)
    {
        // AddProject: customer (name or code), Description → new project id.
        app.Svc("AddProject", (s, f, u) =>
        {
            var c = s.FindCustomer(f["customer"]);
            if (c == null) return Replies.XmlText("error: unknown customer");
            var p = new Project { ID = NextId(s.Projects.Select(x => x.ID)), CustKey = c.CustKey, Description = f["Description"], AddBy = u.UserName, AddDate = DateTime.Now };
            s.Projects.Add(p);
            return Replies.XmlText(p.ID);
        });

        // GetCustomerSearch (GetJobs): the projects (jobs) with their customer; customer, projectid,
        // name (customer, description or job number) filters (empty = none; substring, case-insensitive).
        app.Svc("GetCustomerSearch", (s, f, u) =>
        {
            var pid = L(f["projectid"]);
            var rows = s.Projects.Select(p => (p, c: s.CustomerOf(p))).Where(x => x.c != null && (Has(x.c.Name, f["customer"]) || Has(x.c.Code, f["customer"]))
                && (pid == 0 || x.p.ID == pid) && (Has(x.c.Name, f["name"]) || Has(x.p.Description, f["name"]) || Has(x.p.ID.ToString(), f["name"])));
            return Replies.DataSetXml(new[] { "ProjectID", "Description", "Address_1", "Address_2", "Address_3", "Address_4", "City", "State", "ADD_BY", "ADD_DATE", "Cust_Name", "customer", "email", "notes", "Zip", "cust_key" },
                rows.Select(x => new object[] { x.p.ID, x.p.Description, x.c.Address1, x.c.Address2, x.c.Address3, x.c.Address4, x.c.City, x.c.State, x.p.AddBy, x.p.AddDate, x.c.Name, x.c.Code, x.c.Email, x.c.Notes, x.c.Zip, x.c.CustKey }));
        });

        // GetCustomers: name, lng, lat → customers whose name matches, nearest first.
        app.Svc("GetCustomers", (s, f, u) =>
        {
            double lng = D(f["lng"]), lat = D(f["lat"]);
            return Replies.DataSetXml(new[] { "NameID", "Name", "LocationName", "Address1", "Address2", "City", "State", "Zip", "Country", "Latitude", "Longitude", "Distance" },
                s.Customers.Where(c => Has(c.Name, f["name"])).Select(c => (c, d: Math.Round(Miles(lat, lng, c.Lat, c.Lng), 2))).OrderBy(x => x.d)
                .Select(x => new object[] { x.c.CustKey, x.c.Name, x.c.LocationName, x.c.Address1, x.c.Address2, x.c.City, x.c.State, x.c.Zip, x.c.Country, x.c.Lat, x.c.Lng, x.d }));
        });

        // GET /api/Customer/GetCustomerInfo/{id}: envelope whose Value is the customer with its jobs.
        app.MapGet("/api/Customer/GetCustomerInfo/{id}", (string id, ServerState s) =>
        {
            lock (s)
            {
                var c = s.Customers.FirstOrDefault(x => x.CustKey.ToString() == id);
                if (c == null) return Replies.Envelope(null, 404, "customer not found");
                var jobs = Jobs(s, c);
                return Replies.Envelope(Replies.Obj("apcCustomerId", c.CustKey, "apcCompanyName", c.Name, "NameID", c.CustKey, "Name", c.Name, "IsMultipleJobs", jobs.Length > 1,
                    "Status", c.Status, "LaborType", c.LaborType, "jobs", jobs));
            }
        });

        // GET /api/Customer?$filter=VehicleID eq {vehicle id}&AssignedVendorID=..: JSON array (a DataTable; a read as one customer takes row 0 or none)
        // of the customers the vehicle is working for (the customer of its rentals' tasks, latest first).
        app.MapGet("/api/Customer", (HttpContext ctx, ServerState s) =>
        {
            lock (s)
            {
                var vid = VehicleEndpoints.FilterId(ctx.Request.Query["$filter"], "VehicleID");
                var rows = s.Rentals.Where(r => vid == null || r.VehicleID == vid).OrderByDescending(r => r.Time)
                    .Select(r => (r, c: s.CustomerOf(s.Task(r.TaskID)))).Where(x => x.c != null).DistinctBy(x => x.c.CustKey);
                return Results.Text(Replies.JsonRows(new[] { "ID", "NameID", "Name", "CustomerName", "VehicleID", "UnitOfWorkID", "City", "State" },
                    rows.Select(x => new object[] { x.c.CustKey, x.c.CustKey, x.c.Name, x.c.Name, x.r.VehicleID, x.r.TaskID, x.c.City, x.c.State })), "application/json; charset=utf-8");
            }
        });

        // GET /crm/customer-list/{page}/{size}/{filter?}?lat=&lng=: JSON array of customers (page, nearest first when a position is given).
        app.MapGet("/crm/customer-list/{page:int}/{size:int}/{filter?}", (int page, int size, string filter, HttpContext ctx, ServerState s) =>
        {
            lock (s)
            {
                double lat = D(ctx.Request.Query["lat"]), lng = D(ctx.Request.Query["lng"]);
                var rows = s.Customers.Where(c => Has(c.Name, filter)).OrderBy(c => lat == 0 && lng == 0 ? 0 : Miles(lat, lng, c.Lat, c.Lng)).ThenBy(c => c.Name)
                    .Skip(Math.Max(page - 1, 0) * size).Take(size);
                return Results.Text(Replies.JsonRows(new[] { "NameID", "Name", "LocationName", "Address1", "Address2", "City", "State", "Zip", "Country", "apcCustomerId", "apcCompanyName", "Latitude", "Longitude" },
                    rows.Select(c => new object[] { c.CustKey, c.Name, c.LocationName, c.Address1, c.Address2, c.City, c.State, c.Zip, c.Country, c.CustKey, c.Name, c.Lat, c.Lng })), "application/json; charset=utf-8");
            }
        });
    }
}
