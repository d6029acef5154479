using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace MileZo.Testing.Web;

/// <summary>
/// 组装服上下文。
/// </summary>
public class ServiceConfigureContext : IServiceConfigureContext
{
    /// <summary>
    /// 服务集合。
    /// </summary>
    public IServiceCollection Services { get; internal set; }

    /// <summary>
    /// 配置信息。
    /// </summary>
    public IConfiguration Configuration { get; internal set; }

    /// <summary>
    /// 主机环境信息。
    /// </summary>
    public IHostEnvironment HostEnvironment { get; internal set; }
}
