// Stand-in for the app's web services: the app's error and trace logs, kept in ServerState.Logs.
namespace MobileTime.Server;

public static class LogEndpoints
{
    public static void Map(WebApplication app)
    {
        // WriteError: level, logger, message, stacktrace; WriteTrace: level, logger, message. No token needed.
        foreach (var kind in new[] { "WriteError", "WriteTrace" })
            app.Svc(kind, (s, f, u) =>
            {
                s.Logs.Add(new LogEntry { Kind = kind, Level = f["level"], Logger = f["logger"], Message = f["message"], StackTrace = f["stacktrace"], Time = DateTime.Now });
                return Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><boolean xmlns=\"http://tempuri.org/\">true</boolean>", "text/xml; charset=utf-8");
            }, anonymous: true);

        // POST /api/Log/{kind}: any body (form field "message", else the raw text) kept as a log entry of that kind.
        app.MapPost("/api/Log/{kind}", async (string kind, HttpContext ctx, ServerState s) =>
        {
            string msg = ctx.Request.HasFormContentType ? (await ctx.Request.ReadFormAsync())["message"] : await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            lock (s) s.Logs.Add(new LogEntry { Kind = kind, Logger = s.Bearer(ctx)?.UserName ?? "", Message = msg, Time = DateTime.Now });
            return Results.Ok();
        });
    }
}
