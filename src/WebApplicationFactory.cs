/*
 * Builds the host for integration tests from the MileZo bootstrap and the ASP.NET Core test host.
 * CreateHostBuilder fills DefaultMvcApplicationOptions with MVC parts and embedded views from
 * assemblies the type finder returns, then hands them to SolroVanApplication. ConfigureWebHost
 * sets the environment, configuration sources and pipeline. Test classes hook in through
 * ConfigureServicesHandler, called during application service registration, and
 * ConfigureTestServicesHandler, called after it. Both handlers and BootstrapLogger are read when
 * the host is built.
 */
using MileZo.Infrastructure;
using MileZo.Json;
using MileZo.TestingFramework;
using MileZo.TypeFinders;
using MileZo.WebApp;
using MileZo.WebApp.Hosting;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Razor.RuntimeCompilation;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using System.Reflection;

namespace MileZo.Testing.Web;

/// <summary>
/// 用于启动应用程序的应用程序配置。
/// </summary>
/// <typeparam name="TEntryPoint"> 类型来提供标记，以帮助在解决方案中找到应用程序程序集。</typeparam>
public class WebApplicationFactory<TEntryPoint> : Microsoft.AspNetCore.Mvc.Testing.WebApplicationFactory<TEntryPoint>
    where TEntryPoint : class
{
    /// <summary>
    /// 引导日志器。
    /// </summary>
    public ILogger BootstrapLogger { get; set; }

    /// <summary>
    /// 测试类的配置服务事件，由测试类的构造函数传入。
    /// </summary>
    internal Action<IServiceConfigureContext> ConfigureServicesHandler { get; set; }

    /// <summary>
    /// 测试类的测试服务配置，在应用程序的服务之后执行。
    /// </summary>
    internal Action<IServiceCollection> ConfigureTestServicesHandler { get; set; }

    /// <summary>
    /// WebApplicationFactory构造函数。
    /// </summary>
    public WebApplicationFactory()
    {
    }

    /// <summary>
    /// 此方法应该被调用来覆盖生成的主机生成器。
    /// </summary>
    protected override IHostBuilder CreateHostBuilder()
    {
        var buildOptions = new DefaultMvcApplicationOptions();
        buildOptions.UseSerilogProvider = false;
        buildOptions.MvcBuilderCreateFunc = (serviceCollection, action) => serviceCollection.AddControllersWithViews(action);
        // Attaches the virtual ConfigureService, so overrides in derived factories run during
        // service registration.
        buildOptions.ConfigureServices += ConfigureService;
        buildOptions.ConfigureMvcBuilder += (mvcBuilder, buildContext) =>
            mvcBuilder.ConfigureApplicationPartManager(apm =>
            {
                //添加 Test 项目类库
                FindTypeAndDoAction<Controller>(assembly => apm.ApplicationParts.Add(new AssemblyPart(assembly)));
                FindTypeAndDoAction<ViewComponent>(assembly => apm.ApplicationParts.Add(new AssemblyPart(assembly)));
            });

        // Runs after the defaults above, so an override can replace any of them, such as
        // re-enabling the Serilog provider, before the bootstrap receives the options.
        ConfigureApplicationOptions(buildOptions);
        SolroVanApplication.InitAppBuildContexts(buildOptions, BootstrapLogger);
        var builder = Host.CreateDefaultBuilder();
        SolroVanApplication.ConfigureHostBuilder<DefaultMvcApplicationOptions>(builder);

        return builder;
    }

    /// <summary>
    /// 配置应用程序选项
    /// </summary>
    protected virtual void ConfigureApplicationOptions(DefaultMvcApplicationOptions options)
    {
    }

    /// <summary>
    /// Maps each found type to its assembly and removes duplicates. An assembly with ten
    /// controllers is therefore added once as a part or file provider, not ten times.
    /// </summary>
    private void FindTypeAndDoAction<TType>(Action<Assembly> action)
    {
        foreach (var assembly in Singleton<ITypeFinder>.Instance.FindClassesOfType<TType>(true)
                     .Select(type => type.GetTypeInfo().Assembly)
                     .Distinct().ToList())
        {
            action.Invoke(assembly);
        }
    }

    /// <summary>
    /// 注入服务
    /// </summary>
    /// <param name="buildContext">应用程序构建上下文。</param>
    /// <param name="hostBuilderContext">主机构建器上下文。</param>
    protected virtual void ConfigureService(IServiceCollection services,
        AppBuildContext buildContext, HostBuilderContext hostBuilderContext)
    {
        services.AddXunitLogging();
        // Runtime-compiled Razor reads views embedded in assemblies that contain ControllerBase or
        // ViewComponent types. The application parts above use Controller instead.
        services.Configure<MvcRazorRuntimeCompilationOptions>(options =>
        {
            //添加 Test 项目类库
            FindTypeAndDoAction<ControllerBase>(
                assembly => options.FileProviders.Add(new EmbeddedFileProvider(assembly)));
            FindTypeAndDoAction<ViewComponent>(
                assembly => options.FileProviders.Add(new EmbeddedFileProvider(assembly)));
        });
        // Through WebTestBase, this raises the test class's OnConfigureServices event with the
        // host's configuration and environment.
        ConfigureServicesHandler?.Invoke(new ServiceConfigureContext
        {
            Services = services,
            Configuration = hostBuilderContext.Configuration,
            HostEnvironment = hostBuilderContext.HostingEnvironment
        });
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // WebTestBase's constructor already assigns these settings, so this fallback applies only
        // when no such constructor has run.
        if (JsonNetSerializerSettings.Instance == null)
        {
            JsonNetSerializerSettings.Instance = JsonNetSerializerSettings.SnakeCaseUnderscore;
        }

        // The environment name also picks the second file below, appsettings.IntgTest.json. Both
        // files are optional and reload on change, and environment variables override them.
        builder.UseEnvironment("IntgTest");
        builder.ConfigureAppConfiguration((hostingContext, configurationBuilder) =>
        {
            configurationBuilder
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json", true, true)
                .AddJsonFile($"appsettings.{hostingContext.HostingEnvironment.EnvironmentName}.json", true, true)
                .AddEnvironmentVariables();
        });
        builder.Configure(applicationBuilder =>
        {
            // The Configure delegate is synchronous, so the asynchronous pipeline setup is waited
            // on here.
            SolroVanApplication.ConfigureWebApplication<AppBuildOptions>(applicationBuilder).GetAwaiter().GetResult();
        });
        // Runs after the application's own registrations, so services added here can replace them.
        builder.ConfigureTestServices(services => ConfigureTestServicesHandler?.Invoke(services));
        base.ConfigureWebHost(builder);
    }
}
