/*
 * Adds JSON-envelope helpers on top of WebTestBase's raw HTTP methods. GetAsync and PostAsync both
 * go through the generic HttpRequestInternal, which builds the body, sends it through the base
 * HttpRequestInternal, logs the response and reads it as an EnvelopMessage of the requested model.
 * The one-parameter class only fixes the factory type. Both request and response use
 * JsonNetSerializerSettings.Instance, which the base constructor sets to the snake-case settings.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MileZo.ComponentModels;
using MileZo.Json;
using MileZo.TestingFramework.Logging;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit.Abstractions;

namespace MileZo.Testing.Web;

/// <summary>
/// WebApi 测试基类
/// </summary>
/// <typeparam name="TEntryPoint">程序入口类</typeparam>
public abstract class WebApiTestBase<TEntryPoint> : WebApiTestBase<TEntryPoint, WebApplicationFactory<TEntryPoint>>
    where TEntryPoint : class
{
    /// <inheritdoc />
    protected WebApiTestBase(WebApplicationFactory<TEntryPoint> factory, ITestOutputHelper testOutputHelper) : base(
        factory, testOutputHelper)
    {
    }
}

/// <summary>
/// WebApi 测试基类
/// </summary>
/// <typeparam name="TEntryPoint">程序入口类</typeparam>
/// <typeparam name="TWebApplicationFactory">应用程序工厂</typeparam>
public abstract class WebApiTestBase<TEntryPoint, TWebApplicationFactory>
    : WebTestBase<TEntryPoint, TWebApplicationFactory> where TEntryPoint : class
    where TWebApplicationFactory : WebApplicationFactory<TEntryPoint>
{
    /// <inheritdoc />
    protected WebApiTestBase(TWebApplicationFactory factory, ITestOutputHelper testOutputHelper) : base(factory,
        testOutputHelper)
    {
        // The factory raises this event only while building the host, so this handler runs then,
        // together with any handlers that derived test classes add.
        OnConfigureServices += (IServiceConfigureContext context) =>
        {
            // Registers XunitLoggersLoggerConfiguration with the options system without changing
            // any of its values.
            context.Services.Configure<XunitLoggersLoggerConfiguration>(configure => { });
        };
    }

    #region HTTP

    /// <summary>
    /// Get 请求
    /// </summary>
    /// <typeparam name="TResponseModel">接收的消息模型</typeparam>
    /// <param name="url">请求Url</param>
    /// <param name="httpClientDecorator">配置HttpClient</param>
    /// <returns>请求结果</returns>
    protected async Task<EnvelopMessage<TResponseModel>> GetAsync<TResponseModel>(string url,
        Func<HttpClient, HttpClient> httpClientDecorator = null)
    {
        return await HttpRequestInternal<TResponseModel>(url, "GET", null, httpClientDecorator);
    }

    /// <summary>
    /// Post 请求
    /// </summary>
    /// <typeparam name="TResponseModel">接收的消息模型类型</typeparam>
    /// <param name="url">请求Url</param>
    /// <param name="postData">发送的数据的实体</param>
    /// <param name="httpClientDecorator">配置HttpClient</param>
    /// <returns> 请求结果</returns>
    protected virtual async Task<EnvelopMessage<TResponseModel>> PostAsync<TResponseModel>(string url,
        object postData, Func<HttpClient, HttpClient> httpClientDecorator = null)
    {
        return await HttpRequestInternal<TResponseModel>(url, "POST", postData, httpClientDecorator);
    }

    /// <summary>
    /// HTTP 请求
    /// </summary>
    /// <typeparam name="TResponseModel">接收的消息模型类型</typeparam>
    /// <param name="url">请求Url</param>
    /// <param name="httpMethod">HTTP方法</param>
    /// <param name="postData">
    ///  <see cref="httpMethod"/> 为 Post 时，发送的数据的实体
    /// </param>
    /// <param name="httpClientDecorator">配置HttpClient</param>
    /// <returns>请求结果</returns>
    /// <exception cref="NotSupportedException">如果请求类型不是支持的类型，则出现该异常</exception>
    protected virtual async Task<EnvelopMessage<TResponseModel>> HttpRequestInternal<TResponseModel>(string url,
        string httpMethod = "POST", object postData = null, Func<HttpClient, HttpClient> httpClientDecorator = null)
    {
        HttpContent content = null;
        // Method names are matched case-sensitively here, so "get" throws NotSupportedException
        // before any request is sent, even though the base method upper-cases its argument.
        switch (httpMethod)
        {
            case "GET":
                break;
            case "POST":
                // The payload is serialized twice: an indented copy goes to the test log, and a
                // compact copy becomes the UTF-8 application/json body.
                TestOutputHelper.WriteLine($"{url} post content:{Environment.NewLine}{JsonConvert.SerializeObject(postData, Formatting.Indented, JsonNetSerializerSettings.Instance)}");
                content = new StringContent(JsonConvert.SerializeObject(postData,
                    JsonNetSerializerSettings.Instance), System.Text.Encoding.UTF8, "application/json");
                break;
            default:
                throw new NotSupportedException("不支持的httpMethod " + httpMethod);
        }

        // The base method throws HttpRequestException for 404 and every other non-2xx status, so
        // only successful responses reach this point.
        using var response = await HttpRequestInternal(url, httpMethod, content, httpClientDecorator);
        var result = await response.Content.ReadAsStringAsync();
        // Parsed and re-indented with default settings only for display.
        var resultDisplay = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(result), Formatting.Indented);
        TestOutputHelper.WriteLine($"{url} response:{Environment.NewLine}{resultDisplay}");

        var jsonSettings = JsonNetSerializerSettings.Instance;
        // Reads the body as an envelope of object only to inspect Code, the application-level
        // status inside the JSON, which is separate from the HTTP status.
        var envelop = JsonConvert.DeserializeObject<EnvelopMessage<object>>(result, jsonSettings);
        if (envelop.Code == 200)
            return JsonConvert.DeserializeObject<EnvelopMessage<TResponseModel>>(result, jsonSettings);

        // For any Code other than 200 the data is never typed. For example, code 400 with a string
        // as data returns Code 400, its messages and default data, instead of failing on the
        // mismatch.
        return new EnvelopMessage<TResponseModel>(envelop.Code, envelop.ErrMsg, envelop.Msg, default(TResponseModel));
    }

    #endregion
}
