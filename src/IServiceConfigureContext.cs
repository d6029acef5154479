using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace MileZo.Testing.Web;

/// <summary>
/// 组装服上下文。
/// </summary>
public interface IServiceConfigureContext
{
    /// <summary>
    /// 配置信息。
    /// </summary>
    IConfiguration Configuration { get; }

    /// <summary>
    /// 主机环境信息。
    /// </summary>
    IHostEnvironment HostEnvironment { get; }

    /// <summary>
    /// 服务集合。
    /// </summary>
    IServiceCollection Services { get; }
}
