// Stand-in for the app's web services: builds the one minimal-API program (default http://127.0.0.1:5080),
// collapses repeated slashes, registers the in-memory state and maps every area's endpoints.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Features;

namespace MobileTime.Server;

public static class ServerHost
{
    public static WebApplication Build(string[] args)
    {
        // No file watching of the settings: many in-process servers (tests) would use up the inotify limit.
        Environment.SetEnvironmentVariable("DOTNET_hostBuilder__reloadConfigOnChange", "false");
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = null);
        builder.Services.Configure<FormOptions>(o => { o.ValueLengthLimit = int.MaxValue; o.MultipartBodyLengthLimit = long.MaxValue; });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var state = ServerState.Load(builder.Configuration["seed"]);
        builder.Services.AddSingleton(state);
        var app = builder.Build();
        app.Use((ctx, next) =>
        {
            var p = ctx.Request.Path.Value;
            if (p != null && p.Contains("//")) ctx.Request.Path = Regex.Replace(p, "/{2,}", "/");
            return next();
        });
        app.UseRouting();
        AuthEndpoints.Map(app); TaskEndpoints.Map(app); CustomerEndpoints.Map(app); ExpenseEndpoints.Map(app);
        VehicleEndpoints.Map(app); ContactEndpoints.Map(app); AssetEndpoints.Map(app); LogEndpoints.Map(app);
        return app;
    }

    /// <summary>Starts a server in-process on 127.0.0.1 (port 0 = a free port) and returns it with its base address.</summary>
    public static (WebApplication app, string baseUrl) Start(int port = 0)
    {
        var app = Build(new[] { "--urls", $"http://127.0.0.1:{port}" });
        app.Start();
        var url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return (app, url.TrimEnd('/'));
    }

    /// <summary>Maps a form post of the time service at /MobileTimeSvc/{name}. Unless anonymous,
    /// the authtoken field must resolve to a user, else the reply is an "error" XML text reply.</summary>
    public static void Svc(this WebApplication app, string name, Func<ServerState, IFormCollection, User, IResult> handler, bool anonymous = false)
    {
        app.MapPost("/MobileTimeSvc/" + name, async (HttpContext ctx, ServerState s) =>
        {
            var f = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
            lock (s)
            {
                var u = s.UserOf(f["authtoken"]);
                return u == null && !anonymous ? Replies.XmlText("error: invalid token") : handler(s, f, u);
            }
        });
    }

    /// <summary>User of the request's "Authorization: Bearer" header (or null).</summary>
    public static User Bearer(this ServerState s, HttpContext ctx)
    {
        var h = ctx.Request.Headers.Authorization.ToString();
        return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? s.UserOf(h[7..]) : null;
    }

    public static async Task<IFormCollection> Form(this HttpContext ctx) => ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
}
