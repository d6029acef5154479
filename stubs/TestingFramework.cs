// 代替 MileZo 框架（MileZo.TestingFramework）的简易实现，框架包不可获取。
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MileZo.TestingFramework.Logging;

namespace MileZo.TestingFramework;

/// <summary>
/// xUnit 日志的服务注册。
/// </summary>
public static class XunitLoggingServiceCollectionExtensions
{
    /// <summary>
    /// 将应用程序日志写入当前运行的测试的输出。
    /// </summary>
    public static IServiceCollection AddXunitLogging(this IServiceCollection services)
    {
        return services.AddLogging(builder => builder.AddProvider(new XunitLoggerProvider()));
    }

    private class XunitLoggerProvider : ILoggerProvider
    {
        public ILogger CreateLogger(string categoryName) =>
            new XunitTestLogger(() => XunitTestLogger.Current, categoryName);

        public void Dispose()
        {
        }
    }
}
