using MileZo.TestingFramework;
using MileZo.TestingFramework.Logging;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MileZo.Json;
using Xunit;
using Xunit.Abstractions;

namespace MileZo.Testing.Web;

/// <summary>
/// Web 项目测试基类
/// </summary>
/// <typeparam name="TEntryPoint">要在整个程序集中查找的类型</typeparam>
/// <typeparam name="TWebApplicationFactory">应用程序工厂</typeparam>
public class WebTestBase<TEntryPoint, TWebApplicationFactory> : IClassFixture<TWebApplicationFactory>
    where TEntryPoint : class where TWebApplicationFactory : WebApplicationFactory<TEntryPoint>
{
    /// <summary>
    /// 配置服务的事件。
    /// </summary>
    protected event Action<IServiceConfigureContext> OnConfigureServices;

    /// <summary>
    /// 配置服务的事件。
    /// 不会移除所有服务。
    /// </summary>
    protected event Action<IServiceCollection> OnConfigureTestServices;

    /// <summary>
    /// 应用程序工厂。
    /// </summary>
    public WebApplicationFactory<TEntryPoint> Factory { get; }

    /// <summary>
    /// 打印帮助器。
    /// </summary>
    public ITestOutputHelper TestOutputHelper { get; }

    /// <summary>
    /// 服务提供器。
    /// </summary>
    public IServiceProvider ServiceProvider => Factory.Services;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="factory">应用程序工厂</param>
    /// <param name="testOutputHelper">打印帮助器</param>
    public WebTestBase(TWebApplicationFactory factory, ITestOutputHelper testOutputHelper)
    {
        // The factory builds its host lazily, on first use of Services or CreateClient. Setting
        // the logger before that lets bootstrap output reach this test's log.
        factory.BootstrapLogger = XunitTestLogger.Create(testOutputHelper);
        // This overwrites process-wide static settings on every test construction. Every test in
        // the process therefore uses snake_case JSON.
        JsonNetSerializerSettings.Instance = JsonNetSerializerSettings.SnakeCaseUnderscore;
        Factory = factory;
        TestOutputHelper = testOutputHelper;
        // 事件在主机构建时才读取，子类构造函数中添加的处理程序也会执行。
        factory.ConfigureServicesHandler = context => OnConfigureServices?.Invoke(context);
        factory.ConfigureTestServicesHandler = services =>
        {
            OnConfigureTestServices?.Invoke(services);
            ConfigureServcie(services);
        };
    }

    /// <summary>
    /// 配置服务
    /// </summary>
    protected virtual void ConfigureServcie(IServiceCollection services)
    {
    }

    #region HTTP

    /// <summary>
    /// 创建 HttpClient
    /// </summary>
    /// <param name="factory">应用程序工厂</param>
    protected virtual HttpClient CreateHttpClient(WebApplicationFactory<TEntryPoint> factory)
    {
        return factory.CreateClient();
    }

    /// <summary>
    /// Get 请求
    /// </summary>
    /// <param name="url">请求 URL</param>
    /// <param name="httpClientDecorator">配置 HttpClient</param>
    protected virtual async Task<HttpResponseMessage> GetAsync(string url,
        Func<HttpClient, HttpClient> httpClientDecorator = null)
    {
        return await HttpRequestInternal(url, "GET", null, httpClientDecorator);
    }

    /// <summary>
    /// 发送 POST 请求
    /// </summary>
    /// <param name="url">请求Url</param>
    /// <param name="content">发送的数据</param>
    /// <param name="httpClientDecorator">配置 HttpClient</param>
    protected virtual async Task<HttpResponseMessage> PostAsync(string url, HttpContent content,
        Func<HttpClient, HttpClient> httpClientDecorator = null)
    {
        return await HttpRequestInternal(url, "POST", content, httpClientDecorator);
    }

    /// <summary>
    /// HTTP 请求
    /// </summary>
    /// <param name="url">请求 Url</param>
    /// <param name="httpMethod">HTTP方法</param>
    /// <param name="content">发送的数据</param>
    /// <param name="httpClientDecorator">配置 HttpClient</param>
    protected virtual async Task<HttpResponseMessage> HttpRequestInternal(string url,
        string httpMethod = "POST",
        HttpContent content = null, Func<HttpClient, HttpClient> httpClientDecorator = null)
    {
        // A new client is created per request, so headers set by a decorator apply only to that
        // request.
        var client = CreateHttpClient(Factory);
        if (httpClientDecorator != null)
        {
            // The decorator may return a different client, and that returned client is the one
            // used.
            client = httpClientDecorator(client);
        }

        HttpResponseMessage result;
        // Upper-casing makes the method name case-insensitive here, so "get" and "Get" both work.
        switch (httpMethod.ToUpper())
        {
            case "GET":
                result = await client.GetAsync(url);
                break;
            case "POST":
                result = await client.PostAsync(url, content);
                break;
            default:
                throw new NotSupportedException("不支持的httpMethod " + httpMethod);
        }

        // A 404 is reported with the URL in the message, which EnsureSuccessStatusCode would not
        // include.
        if (result.StatusCode == HttpStatusCode.NotFound)
        {
            result.Dispose();
            throw new HttpRequestException($"Url:{url} Not Found");
        }

        // Any other non-2xx status throws HttpRequestException, so callers only ever receive
        // successful responses. The failed response is disposed before the exception leaves.
        try
        {
            result.EnsureSuccessStatusCode();
        }
        catch
        {
            result.Dispose();
            throw;
        }

        return result;
    }

    /// <summary>
    /// 打印帮助信息
    /// </summary>
    /// <param name="message">信息</param>
    protected virtual void WriteLine(string message)
    {
        TestOutputHelper.WriteLine(message);
    }

    #endregion
}
