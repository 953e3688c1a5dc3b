// Stand-in for the app's web services: tasks, their time cards, shift punches and materials.
using static MobileTime.Server.ServerState;

namespace MobileTime.Server;

public static class TaskEndpoints
{
    static readonly string[] TaskCols = { "B1", "B2", "B3", "B4", "B5", "B6", "B7", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "LastBegin", "LastEnd", "notes",
        "Address_1", "Address_2", "Address_3", "Address_4", "Name", "Customer", "add_by", "Add_Date", "ID", "TaskStatus", "TimeCardID", "TimeBegin", "TimeEnd", "TotalHrs",
        "TaskDescription", "WorkDone", "Lunch", "Materials", "TaskId", "ProjectId" };
    static readonly string[] MaterialCols = { "item_nbr", "description", "Matl_Type", "Src_type", "Vend_Nbr", "Wh_nbr", "Unit", "PQty", "PCost", "pPrice", "tm_type" };

    public static void Map(WebApplication app)
    {
        // AddTask: projectid, description → new task id (found by GetTasks for today).
        app.Svc("AddTask", (s, f, u) =>
        {
            var p = s.Projects.FirstOrDefault(x => x.ID == L(f["projectid"]));
            if (p == null) return Replies.XmlText("error: unknown project");
            var t = new TaskItem { ID = (int)NextId(s.Tasks.Select(x => (long)x.ID)), ProjectID = p.ID, Description = f["description"], AddBy = u.UserName, AddDate = DateTime.Now };
            s.Tasks.Add(t);
            return Replies.XmlText(t.ID);
        });

        // AddTaskStatus: id → closes the user's task (it drops out of GetTasks).
        app.Svc("AddTaskStatus", (s, f, u) =>
        {
            var t = s.Task(L(f["id"]));
            var ok = t != null && (t.AddBy == u.UserName || s.TimeCards.Any(c => c.TaskID == t.ID && c.User == u.UserName));
            if (ok) t.TaskStatus = 1;
            return Replies.XmlText(ok);
        });

        // GetTaskDetails: taskid → its materials, one table.
        app.Svc("GetTaskDetails", (s, f, u) => Replies.DataSetXml(MaterialCols, s.Materials.Where(m => m.TaskID == L(f["taskid"]))
            .Select(m => new object[] { m.ItemNbr, m.Description, m.MatlType, m.SrcType, m.VendNbr, m.WhNbr, m.Unit, m.PQty, m.PCost, m.PPrice, m.TmType })));

        // GetTasks: date (device short date) → the user's open tasks of that day.
        app.Svc("GetTasks", (s, f, u) =>
        {
            var day = Date(f["date"]);
            if (day == null) return Replies.XmlText("error: bad date");
            return Replies.DataSetXml(TaskCols, s.TasksOn(u, day.Value).OrderBy(t => t.ID).Select(t =>
            {
                var p = s.Projects.FirstOrDefault(x => x.ID == t.ProjectID);
                var c = s.CustomerOf(p);
                var cards = s.TimeCards.Where(x => x.TaskID == t.ID).OrderBy(x => x.TimeBegin).ToList();
                var last = cards.LastOrDefault();
                var today = cards.LastOrDefault(x => x.TimeBegin.Date == day.Value.Date);
                return t.B.Concat(t.F).Select(x => (object)(x ?? "")).Concat(new object[] { last?.TimeBegin ?? None, last?.TimeEnd ?? None, t.Notes,
                    c?.Address1 ?? "", c?.Address2 ?? "", c?.Address3 ?? "", c?.Address4 ?? "", p?.Description ?? "", c?.Name ?? "", t.AddBy, t.AddDate, t.ID, t.TaskStatus,
                    today?.ID ?? 0, today?.TimeBegin ?? None, today?.TimeEnd ?? None, today == null ? 0.0 : Hours(today),
                    t.Description, today?.WorkDone ?? "", today?.Lunch ?? "", today?.Materials ?? "", t.ID, t.ProjectID }).ToArray();
            }));
        });

        // ClockIn: opens a time card → its id.
        app.Svc("ClockIn", (s, f, u) =>
        {
            var id = (int)L(f["taskid"]);
            if (s.Task(id) == null) return Replies.XmlText("error: unknown task");
            return Replies.XmlText(s.ClockIn(u, Date(f["actiondatetime"]) ?? DateTime.Now, id, f["customername"], f["taskdescription"], f["odometer"], f["vehicleid"]).ID);
        });

        // ClockOut: closes time card timeid → its id; "materials" text is added to the task's materials.
        app.Svc("ClockOut", (s, f, u) =>
        {
            var c = s.TimeCards.FirstOrDefault(x => x.ID == L(f["timeid"]) && x.User == u.UserName);
            if (c == null) return Replies.XmlText("error: unknown time card");
            c.WorkDone = f["workdone"]; c.Rate = f["rate"]; c.Completed = f["completed"]; c.Materials = f["materials"]; c.Lunch = f["lunch"];
            if (!string.IsNullOrEmpty(f["odometer"])) c.Odometer = f["odometer"];
            if (!string.IsNullOrEmpty(f["vehicleid"])) c.VehicleID = f["vehicleid"];
            if (!string.IsNullOrWhiteSpace(c.Materials)) s.Materials.Add(new Material { TaskID = c.TaskID, Description = c.Materials, PQty = 1 });
            s.ClockOut(u, c, Date(f["starttime"]), Date(f["endtime"]) ?? DateTime.Now);
            return Replies.XmlText(c.ID);
        });

        // ClockInScheduled / ClockOutScheduled: shift punches → punch id.
        foreach (var (name, isIn) in new[] { ("ClockInScheduled", true), ("ClockOutScheduled", false) })
            app.Svc(name, (s, f, u) =>
            {
                var p = new ShiftPunch { ID = (int)NextId(s.ShiftPunches.Select(x => (long)x.ID)), User = u.UserName, In = isIn, Time = Date(f["actiondatetime"]) ?? DateTime.Now,
                    Source = string.IsNullOrEmpty(f["punchinsource"]) ? "iPhone" : f["punchinsource"], LaborCode = f["laborcode"], LateEarly = isIn ? f["late"] : f["early"],
                    NeedsApproval = f["needsapproval"], ShiftStart = f["shiftstart"], ShiftEnd = f["shiftend"] };
                s.ShiftPunches.Add(p);
                u.WorkStatus = isIn || s.OpenCard(u) != null ? 1 : 0; u.StatusDateTime = DateTime.Now;
                return Replies.XmlText(p.ID);
            });
    }
}
