// 代替 MileZo 框架（MileZo.WebApp）的简易实现，框架包不可获取。
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MileZo.WebApp;

/// <summary>
/// 应用程序构建选项。
/// </summary>
public class AppBuildOptions
{
    /// <summary>
    /// 是否使用 Serilog 日志。
    /// </summary>
    public bool UseSerilogProvider { get; set; }

    /// <summary>
    /// 注入服务。
    /// </summary>
    public Action<IServiceCollection, AppBuildContext, HostBuilderContext> ConfigureServices { get; set; }
}

/// <summary>
/// MVC 应用程序的默认构建选项。
/// </summary>
public class DefaultMvcApplicationOptions : AppBuildOptions
{
    /// <summary>
    /// 创建 MVC 构建器。
    /// </summary>
    public Func<IServiceCollection, Action<MvcOptions>, IMvcBuilder> MvcBuilderCreateFunc { get; set; }

    /// <summary>
    /// 配置 MVC 构建器。
    /// </summary>
    public Action<IMvcBuilder, AppBuildContext> ConfigureMvcBuilder { get; set; }
}

/// <summary>
/// 应用程序构建上下文。
/// </summary>
public class AppBuildContext
{
    /// <summary>
    /// 构造函数。
    /// </summary>
    public AppBuildContext(AppBuildOptions options, ILogger bootstrapLogger)
    {
        Options = options;
        BootstrapLogger = bootstrapLogger;
    }

    /// <summary>
    /// 构建选项。
    /// </summary>
    public AppBuildOptions Options { get; }

    /// <summary>
    /// 引导日志器。
    /// </summary>
    public ILogger BootstrapLogger { get; }
}
