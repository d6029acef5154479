// 代替 MileZo 框架（MileZo.WebApp.Hosting）的简易实现，框架包不可获取。不含 Serilog：日志走主机自身的提供程序。
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MileZo.Infrastructure;
using MileZo.Json;
using MileZo.TypeFinders;

namespace MileZo.WebApp.Hosting;

/// <summary>
/// 应用程序的构建入口。
/// </summary>
public static class SolroVanApplication
{
    private static AppBuildContext _context;

    /// <summary>
    /// 初始化应用程序构建上下文。
    /// </summary>
    public static void InitAppBuildContexts(AppBuildOptions options, ILogger bootstrapLogger)
    {
        Singleton<ITypeFinder>.Instance ??= new AppDomainTypeFinder();
        _context = new AppBuildContext(options, bootstrapLogger);
        bootstrapLogger?.LogInformation("App build context initialized with {Options}", options.GetType().Name);
    }

    /// <summary>
    /// 向主机构建器注册服务。
    /// </summary>
    public static void ConfigureHostBuilder<TOptions>(IHostBuilder hostBuilder) where TOptions : DefaultMvcApplicationOptions
    {
        var context = _context;
        var options = (TOptions)context.Options;
        hostBuilder.ConfigureServices((hostContext, services) =>
        {
            var mvcBuilder = options.MvcBuilderCreateFunc(services, mvcOptions => { })
                .AddNewtonsoftJson(json =>
                {
                    if (JsonNetSerializerSettings.Instance != null)
                        json.SerializerSettings.ContractResolver = JsonNetSerializerSettings.Instance.ContractResolver;
                })
                .AddRazorRuntimeCompilation();
            options.ConfigureMvcBuilder?.Invoke(mvcBuilder, context);
            options.ConfigureServices?.Invoke(services, context, hostContext);
        });
    }

    /// <summary>
    /// 配置请求管道：路由与控制器终结点。
    /// </summary>
    public static Task ConfigureWebApplication<TOptions>(IApplicationBuilder app) where TOptions : AppBuildOptions
    {
        app.UseRouting();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
            endpoints.MapDefaultControllerRoute();
        });
        return Task.CompletedTask;
    }
}
