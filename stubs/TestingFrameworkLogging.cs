// 代替 MileZo 框架（MileZo.TestingFramework.Logging）的简易实现，框架包不可获取。
using System;
using Microsoft.Extensions.Logging;
using Xunit.Abstractions;

namespace MileZo.TestingFramework.Logging;

/// <summary>
/// xUnit 日志配置。
/// </summary>
public class XunitLoggersLoggerConfiguration
{
}

/// <summary>
/// 写入 xUnit 测试输出的日志器。
/// </summary>
public class XunitTestLogger : ILogger
{
    /// <summary>
    /// 当前运行的测试的输出（最后交给 <see cref="Create"/> 的那个）。
    /// </summary>
    internal static ITestOutputHelper Current { get; private set; }

    private readonly Func<ITestOutputHelper> _output;
    private readonly string _category;

    internal XunitTestLogger(Func<ITestOutputHelper> output, string category)
    {
        _output = output;
        _category = category;
    }

    /// <summary>
    /// 创建写入给定输出的日志器，并将其作为当前测试的输出。
    /// </summary>
    public static ILogger Create(ITestOutputHelper testOutputHelper)
    {
        Current = testOutputHelper;
        return new XunitTestLogger(() => testOutputHelper, "Bootstrap");
    }

    /// <inheritdoc />
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
        Func<TState, Exception, string> formatter)
    {
        try
        {
            _output()?.WriteLine($"[{logLevel}] {_category}: {formatter(state, exception)}{(exception == null ? "" : Environment.NewLine + exception)}");
        }
        catch (InvalidOperationException)
        {
            // 测试已结束，丢弃该行。
        }
    }

    /// <inheritdoc />
    public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

    /// <inheritdoc />
    public IDisposable BeginScope<TState>(TState state) => null;
}
