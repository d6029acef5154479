/*
 * Starts the example app with snake_case Json.NET settings and a build context that has a console
 * bootstrap logger, then runs a generic web host whose services and pipeline SolroVanApplication
 * configures.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MileZo.Json;
using MileZo.WebApp;
using MileZo.WebApp.Hosting;

namespace ExampleApp;

/// <summary>
/// 示例应用程序入口。
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        JsonNetSerializerSettings.Instance = JsonNetSerializerSettings.SnakeCaseUnderscore;
        var options = new DefaultMvcApplicationOptions
        {
            MvcBuilderCreateFunc = (services, action) => services.AddControllers(action)
        };
        SolroVanApplication.InitAppBuildContexts(options,
            LoggerFactory.Create(logging => logging.AddConsole()).CreateLogger<Program>());
        // 先配置 Web 主机，AddControllers 才能看到 IWebHostEnvironment 并加入本程序集的控制器。
        var builder = Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(webBuilder =>
            webBuilder.Configure(app =>
                SolroVanApplication.ConfigureWebApplication<AppBuildOptions>(app).GetAwaiter().GetResult()));
        // Must come after InitAppBuildContexts, since it reads the stored context at once and
        // casts its options to DefaultMvcApplicationOptions.
        SolroVanApplication.ConfigureHostBuilder<DefaultMvcApplicationOptions>(builder);
        // Build runs the ConfigureServices callback registered above; Run starts the server and
        // blocks until shutdown.
        builder.Build().Run();
    }
}
