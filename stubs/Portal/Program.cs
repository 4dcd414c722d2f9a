// Stand-in for the SelveRen portal: the web host that serves its sign-in server and its REST API.
using Portal;

PortalApp.Build(args).Run();

/// <summary>Builds the portal on the URL given by --urls (e.g. http://127.0.0.1:5080, or port 0 in tests: read app.Urls after start).
/// Optional --data &lt;path&gt; names another data.json.</summary>
public static class PortalApp
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ApplicationName = typeof(PortalApp).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

        var data = PortalData.Load(builder.Configuration["data"]);
        builder.Services.AddSingleton(data);

        var app = builder.Build();
        Auth.Map(app, data);
        Api.Map(app, data);
        app.MapGet("/", () => Results.Text("SelveRen portal stand-in: sign-in under /authorizationserver/, API under /ResourceApi/api/\n"));
        return app;
    }
}
