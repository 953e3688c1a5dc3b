// Stand-in for the app's web services: the in-memory state every reply is computed from,
// seeded from seed.json, and the rules that keep the calls consistent.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MobileTime.Server;

public class User { public string UserName, Password, UID, Name, Extension, CellPhone, Division, apEmplid, TaskDescription = "", Customer = ""; public int WorkStatus, TaskID; public DateTime StatusDateTime, LastLogin; public DateTime? TaskPunchInDateTime; public double Lng, Lat; }
public class Session { public string Token; public User User; }
public class ClaimRow { public string Description, Token; }
public class Customer { public int CustKey; public string Code, Name, Address1 = "", Address2 = "", Address3 = "", Address4 = "", City = "", State = "", Zip = "", Country = "", LocationName = "", Email = "", Notes = "", AddBy = "", Status = "IN PROGRESS OPEN"; public DateTime AddDate; public double Lat, Lng; public int LaborType; }
public class Project { public long ID; public int CustKey; public string Description, AddBy = "", Status = "IN PROGRESS OPEN"; public DateTime AddDate; public int LaborType; public bool ByPass; }
public class TaskItem { public int ID; public long ProjectID; public string Description, Notes = "", AddBy; public DateTime AddDate; public long TaskStatus; public string[] B = new string[7], F = new string[7]; }
public class TimeCard { public int ID, TaskID; public string User, WorkDone = "", Rate = "", Completed = "", Odometer = "", VehicleID = "", Materials = "", Lunch = ""; public DateTime TimeBegin; public DateTime? TimeEnd; }
public class ShiftPunch { public int ID; public string User, Source, LaborCode, LateEarly, NeedsApproval, ShiftStart, ShiftEnd; public bool In; public DateTime Time; }
public class Material { public int TaskID, ItemNbr, VendNbr, WhNbr, TmType; public string Description, MatlType = "", SrcType = "", Unit = ""; public decimal PQty, PCost, PPrice; }
public class Expense { public long ID, TaskID; public string User, VendorName, VendorInvoiceNbr, Json; public double ReceiptAmt, Gallons; public int Mileage, ExpenseType; public byte[] Image; public DateTime Time; }
public class ExpenseTypeRow { public int Id, Reimbursable, VendorTypeCode; public string Name, CustomerLabel = ""; public bool IsFuel; }
public class Vehicle { public int ID, Odometer; public string Make, Model, Status = "Available", User = "", VehicleName; public DateTime LastUsed; }
public class Rental { public int ID, VehicleID; public long TaskID; public string User, StartingOdometer, EndingOdometer, Location; public DateTime Time; }
public class Vendor { public long ID; public string Name, RelationType = "VENDOR"; public double Lat, Lng; public DateTime DateCreated, DateModified; public int ApCustomerId; public bool ByPass; }
public class Contact { public string PIN, Name, PhoneNumber, Status, Email, TimeZone, Availability; public DateTime StatusChangeTime; }
public class AssetTypeRow { public int Id; public string Name; }
public class Asset { public int ID, AssetTypeId, CustomerId, TaskID; public long JobID; public string Name, Description, Serialnumber = "", Customer = "", Location = "", TaskDescription = ""; public DateTime FromDate; }
public class LogEntry { public string Kind, Level, Logger, Message, StackTrace; public DateTime Time; }

public class ServerState
{
    public List<User> Users = new(); public List<string> AppGuids = new(); public Dictionary<string, List<ClaimRow>> AppClaims = new(StringComparer.OrdinalIgnoreCase);
    public List<Customer> Customers = new(); public List<Project> Projects = new(); public List<TaskItem> Tasks = new(); public List<TimeCard> TimeCards = new();
    public List<ShiftPunch> ShiftPunches = new(); public List<Material> Materials = new(); public List<Expense> Expenses = new(); public List<ExpenseTypeRow> ExpenseTypes = new();
    public List<Vehicle> Vehicles = new(); public List<Rental> Rentals = new();
    public List<Vendor> Vendors = new(); public List<Contact> Contacts = new(); public List<AssetTypeRow> AssetTypes = new(); public List<Asset> Assets = new();
    public List<LogEntry> Logs = new(); public Dictionary<string, Session> Sessions = new();

    public static readonly DateTime None = new(1900, 1, 1);
    static readonly JsonSerializerOptions Opts = new() { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, Converters = { new SeedDate() } };

    /// <summary>Loads seed.json (beside the server's assembly unless a path is given).</summary>
    public static ServerState Load(string path = null)
    {
        path ??= new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(ServerState).Assembly.Location) }.Select(d => Path.Combine(d, "seed.json")).First(File.Exists);
        return JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path), Opts);
    }

    // Sessions: Login, Auth and the sign-in endpoint issue tokens; every authtoken field and Bearer header resolves here.
    public string Login(string userName, string password)
    {
        var u = Users.FirstOrDefault(x => string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase) && x.Password == password);
        return u == null ? null : Issue(u);
    }
    public string Issue(User u)
    {
        var t = Guid.NewGuid().ToString("N"); // hex only: never contains "error"
        Sessions[t] = new Session { Token = t, User = u }; u.LastLogin = DateTime.Now;
        return t;
    }
    public User UserOf(string token) => token != null && Sessions.TryGetValue(token.Trim(), out var s) ? s.User : null;
    public User FindUser(string name) => Users.FirstOrDefault(x => string.Equals(x.UserName, name, StringComparison.OrdinalIgnoreCase));

    public Customer CustomerOf(TaskItem t) => t == null ? null : CustomerOf(Projects.FirstOrDefault(p => p.ID == t.ProjectID));
    public Customer CustomerOf(Project p) => p == null ? null : Customers.FirstOrDefault(c => c.CustKey == p.CustKey);
    public Customer FindCustomer(string name) => Customers.FirstOrDefault(c => string.Equals(c.Name, name?.Trim(), StringComparison.OrdinalIgnoreCase) || string.Equals(c.Code, name?.Trim(), StringComparison.OrdinalIgnoreCase));
    public TaskItem Task(long id) => Tasks.FirstOrDefault(t => t.ID == id);
    public static double Hours(TimeCard c) => Math.Round(((c.TimeEnd ?? DateTime.Now) - c.TimeBegin).TotalHours, 2);
    public TimeCard OpenCard(User u) => TimeCards.Where(c => c.User == u.UserName && c.TimeEnd == null).MaxBy(c => c.TimeBegin);
    public ShiftPunch OpenShift(User u) { var p = ShiftPunches.Where(x => x.User == u.UserName).MaxBy(x => x.Time); return p is { In: true } ? p : null; }
    public static long NextId(IEnumerable<long> ids) => ids.DefaultIfEmpty(0).Max() + 1;

    /// <summary>GetTasks: the user's open tasks added on that date or with a time card beginning on it.</summary>
    public IEnumerable<TaskItem> TasksOn(User u, DateTime day) => Tasks.Where(t => t.TaskStatus == 0
        && (t.AddBy == u.UserName || TimeCards.Any(c => c.TaskID == t.ID && c.User == u.UserName))
        && (t.AddDate.Date == day.Date || TimeCards.Any(c => c.TaskID == t.ID && c.TimeBegin.Date == day.Date)));

    /// <summary>ClockIn: opens a time card and puts the user to work on its task.</summary>
    public TimeCard ClockIn(User u, DateTime at, int taskId, string customer, string description, string odometer, string vehicleId)
    {
        var t = Task(taskId);
        var c = new TimeCard { ID = (int)NextId(TimeCards.Select(x => (long)x.ID)), TaskID = taskId, User = u.UserName, TimeBegin = at, Odometer = odometer ?? "", VehicleID = vehicleId ?? "" };
        TimeCards.Add(c);
        u.WorkStatus = 1; u.TaskID = taskId; u.TaskDescription = string.IsNullOrEmpty(description) ? t?.Description ?? "" : description;
        u.Customer = string.IsNullOrEmpty(customer) ? CustomerOf(t)?.Name ?? "" : customer; u.TaskPunchInDateTime = at; u.StatusDateTime = DateTime.Now;
        return c;
    }

    /// <summary>ClockOut: closes the time card; the user stays available only while a shift is open.</summary>
    public void ClockOut(User u, TimeCard c, DateTime? begin, DateTime end)
    {
        if (begin != null) c.TimeBegin = begin.Value;
        c.TimeEnd = end;
        if (OpenCard(u) == null) { u.WorkStatus = OpenShift(u) != null ? 1 : 0; u.TaskID = 0; u.TaskDescription = ""; u.Customer = ""; u.TaskPunchInDateTime = null; u.StatusDateTime = DateTime.Now; }
    }

    public static double Miles(double lat1, double lng1, double lat2, double lng2)
    {
        static double R(double d) => d * Math.PI / 180;
        double dLat = R(lat2 - lat1), dLng = R(lng2 - lng1);
        var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(R(lat1)) * Math.Cos(R(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
        return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    // Culture-tolerant parsing of what the device sends.
    public static double D(string s) => double.TryParse((s ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
    public static long L(string s) => long.TryParse((s ?? "").Trim(), out var l) ? l : (long)D(s);
    static readonly CultureInfo[] DateCultures = { new("en-US"), CultureInfo.InvariantCulture, new("de-DE"), new("en-GB") };
    public static DateTime? Date(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        if (DateTime.TryParseExact(s.Trim(), new[] { "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var iso)) return iso;
        foreach (var c in DateCultures) if (DateTime.TryParse(s.Trim(), c, DateTimeStyles.None, out var d)) return d;
        return null;
    }

    /// <summary>Seed dates: ISO, or "today HH:mm" / "today-2 HH:mm" relative to the day the server starts.</summary>
    class SeedDate : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o)
        {
            var s = r.GetString();
            if (!s.StartsWith("today")) return DateTime.Parse(s, CultureInfo.InvariantCulture);
            var parts = s.Split(' ', 2);
            var day = DateTime.Today.AddDays(parts[0].Length > 5 ? int.Parse(parts[0][5..]) : 0);
            return parts.Length > 1 ? day + TimeSpan.Parse(parts[1], CultureInfo.InvariantCulture) : day;
        }
        public override void Write(Utf8JsonWriter w, DateTime v, JsonSerializerOptions o) => w.WriteStringValue(v.ToString("s"));
    }
}
