// Stand-in for the app's web services: asset types, assets and moving an asset.
using static MobileTime.Server.ServerState;

namespace MobileTime.Server;

public static class AssetEndpoints
{
    public static void Map(WebApplication app)
    {
        // GetAssetTypes → Id, Name.
        app.Svc("GetAssetTypes", (s, f, u) => Replies.DataSetXml(new[] { "Id", "Name" }, s.AssetTypes.Select(t => new object[] { t.Id, t.Name })));

        // GetAssets: assettype = a type's name or Id (empty = all).
        app.Svc("GetAssets", (s, f, u) =>
        {
            string type = f["assettype"];
            var t = s.AssetTypes.FirstOrDefault(x => x.Name.Equals(type?.Trim(), StringComparison.OrdinalIgnoreCase) || x.Id.ToString() == type?.Trim());
            if (!string.IsNullOrWhiteSpace(type) && t == null) return Replies.XmlText("error: unknown asset type");
            return Replies.DataSetXml(new[] { "ID", "Name", "Description", "Serialnumber", "AssetType", "AssetTypeId", "Customer", "CustomerId", "Location", "TaskDescription", "TaskID", "JobID", "FromDate" },
                s.Assets.Where(a => t == null || a.AssetTypeId == t.Id).Select(a => new object[] { a.ID, a.Name, a.Description, a.Serialnumber,
                    s.AssetTypes.FirstOrDefault(x => x.Id == a.AssetTypeId)?.Name ?? "", a.AssetTypeId, a.Customer, a.CustomerId, a.Location, a.TaskDescription, a.TaskID, a.JobID,
                    a.FromDate == default ? None : a.FromDate }));
        });

        // UpdateAsset: id, customerid, location, jobid (a task id, else a project id) → True, False for an unknown asset or customer.
        // Zero or empty means not set: that part of the asset stays as it is (AssetStore's rule).
        app.Svc("UpdateAsset", (s, f, u) =>
        {
            var a = s.Assets.FirstOrDefault(x => x.ID == L(f["id"]));
            var c = s.Customers.FirstOrDefault(x => x.CustKey == L(f["customerid"]));
            if (a == null || (L(f["customerid"]) != 0 && c == null)) return Replies.XmlText(false);
            long job = L(f["jobid"]);
            var task = s.Task(job);
            if (c != null) { a.CustomerId = c.CustKey; a.Customer = c.Name; }
            if (!string.IsNullOrEmpty(f["location"])) a.Location = f["location"];
            if (job != 0) { a.JobID = job; a.TaskID = task?.ID ?? 0; a.TaskDescription = task?.Description ?? s.Projects.FirstOrDefault(p => p.ID == job)?.Description ?? ""; }
            a.FromDate = DateTime.Now;
            return Replies.XmlText(true);
        });
    }
}
