// Stand-in for the app's web services: the reply shapes the app's parsers read.
using System.Globalization;
using System.Security;
using System.Text;
using System.Text.Json;

namespace MobileTime.Server;

public static class Replies
{
    const string XmlType = "text/xml; charset=utf-8";

    /// <summary>Text of a value as the server sends it: ISO dates, invariant numbers.</summary>
    public static string Fmt(object v) => v switch
    {
        null => "",
        DateTime d => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
        bool b => b ? "True" : "False",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString()
    };

    /// <summary>XML-InnerText reply (ASMX style); failures carry the word "error".</summary>
    public static IResult XmlText(object v) => Results.Text($"<?xml version=\"1.0\" encoding=\"utf-8\"?><string xmlns=\"http://tempuri.org/\">{SecurityElement.Escape(Fmt(v))}</string>", XmlType);

    /// <summary>Root &lt;Token&gt; with no namespace (Auth, GetClaims).</summary>
    public static IResult Token(string v) => Results.Text($"<?xml version=\"1.0\" encoding=\"utf-8\"?><Token>{SecurityElement.Escape(v)}</Token>", XmlType);

    /// <summary>Web API style &lt;string&gt; reply (RentVehicle, RegisterVendor); "-1" means failure.</summary>
    public static IResult Str(object v) => Results.Text($"<string xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">{SecurityElement.Escape(Fmt(v))}</string>", XmlType);

    /// <summary>DataSet XML: one table "Table", every column in every row, with an inline schema so 0 rows still make a table.</summary>
    public static IResult DataSetXml(string[] cols, IEnumerable<object[]> rows)
    {
        var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><NewDataSet><xs:schema id=\"NewDataSet\" xmlns=\"\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\">"
            + "<xs:element name=\"NewDataSet\" msdata:IsDataSet=\"true\"><xs:complexType><xs:choice minOccurs=\"0\" maxOccurs=\"unbounded\"><xs:element name=\"Table\"><xs:complexType><xs:sequence>");
        foreach (var c in cols) sb.Append($"<xs:element name=\"{c}\" type=\"xs:string\" minOccurs=\"0\"/>");
        sb.Append("</xs:sequence></xs:complexType></xs:element></xs:choice></xs:complexType></xs:element></xs:schema>");
        foreach (var r in rows)
        {
            sb.Append("<Table>");
            for (int i = 0; i < cols.Length; i++) sb.Append($"<{cols[i]}>{SecurityElement.Escape(Fmt(r[i]))}</{cols[i]}>");
            sb.Append("</Table>");
        }
        return Results.Text(sb.Append("</NewDataSet>").ToString(), XmlType);
    }

    /// <summary>JSON DataSet {"Table":[...]}: property order as given, doubles always with a decimal point, dates ISO, no nulls.</summary>
    public static IResult JsonDataSet(string[] cols, IEnumerable<object[]> rows) => Results.Text("{\"Table\":" + JsonRows(cols, rows) + "}", "application/json; charset=utf-8");

    /// <summary>A JSON array of row objects (a DataTable for Newtonsoft).</summary>
    public static string JsonRows(string[] cols, IEnumerable<object[]> rows)
    {
        using var ms = new MemoryStream();
        using (var w = new Utf8JsonWriter(ms))
        {
            w.WriteStartArray();
            foreach (var r in rows)
            {
                w.WriteStartObject();
                for (int i = 0; i < cols.Length; i++) { w.WritePropertyName(cols[i]); Value(w, r[i] ?? ""); }
                w.WriteEndObject();
            }
            w.WriteEndArray();
        }
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    static void Value(Utf8JsonWriter w, object v)
    {
        switch (v)
        {
            case null: w.WriteNullValue(); break;
            case double or float or decimal:
                var s = Fmt(v); w.WriteRawValue(s.Contains('.') || s.Contains('E') ? s : s + ".0"); break;
            case int or long: w.WriteNumberValue(Convert.ToInt64(v)); break;
            case bool b: w.WriteBooleanValue(b); break;
            case JsonElement e: e.WriteTo(w); break;
            case object[] a: w.WriteStartArray(); foreach (var x in a) Value(w, x); w.WriteEndArray(); break;
            case Dictionary<string, object> o: w.WriteStartObject(); foreach (var kv in o) { w.WritePropertyName(kv.Key); Value(w, kv.Value); } w.WriteEndObject(); break;
            default: w.WriteStringValue(Fmt(v)); break;
        }
    }

    /// <summary>JSON value of an object built from name/value pairs (order kept).</summary>
    public static Dictionary<string, object> Obj(params object[] kv)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
        return d;
    }
    public static string Json(object v) { using var ms = new MemoryStream(); using (var w = new Utf8JsonWriter(ms)) Value(w, v); return Encoding.UTF8.GetString(ms.ToArray()); }

    /// <summary>The REST envelope of /api/Expense and /api/Customer: {"Succeeded","Code","Message","Value"}.</summary>
    public static IResult Envelope(object value, int code = 200, string message = "") =>
        Results.Text(Json(Obj("Succeeded", code == 200, "Code", code, "Message", message, "Value", value)), "application/json; charset=utf-8");
}
