/*
 * Integration tests of ExampleApp through WebApiTestBase, covering enveloped GET and POST on
 * api/items, raw HTTP calls and their failures, the host environment and configuration, and a view
 * served by the test project's ProbeController. Test parallelization is off for the whole
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ExampleApp;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MileZo.Testing.Web.Tests;

public class ExampleAppTests : WebApiTestBase<Program>
{
    public ExampleAppTests(WebApplicationFactory<Program> factory, ITestOutputHelper output) : base(factory, output)
    {
    }

    [Fact]
    public async Task EnvelopeCalls()
    {
        var list = await GetAsync<List<Item>>("api/items");
        Assert.Equal(200, list.Code);
        Assert.Equal(new[] { "apple", "banana" }, list.Data.ConvertAll(item => item.ItemName));

        var posted = await PostAsync<Item>("api/items", new Item { ItemName = "pear" });
        Assert.Equal("pear", posted.Data.ItemName);

        // An empty name is expected to come back as an envelope with code 400, not as an
        // exception.
        var refused = await PostAsync<Item>("api/items", new Item { ItemName = "" });
        Assert.Equal(400, refused.Code);
        Assert.Equal("item_name is required", refused.ErrMsg);
        Assert.Null(refused.Data);

        // The generic call rejects "get" with NotSupportedException, while RawCalls expects the
        // non-generic call to accept it.
        await Assert.ThrowsAsync<NotSupportedException>(() => HttpRequestInternal<List<Item>>("api/items", "get"));
    }

    [Fact]
    public async Task RawCalls()
    {
        // item_name appears because Program selects snake_case settings and ConfigureHostBuilder
        // copies their contract resolver into MVC.
        Assert.Contains("item_name", await (await HttpRequestInternal("api/items", "get")).Content.ReadAsStringAsync());

        // The callback adds the header and returns the client to use; ProbeController.Header
        // echoes the header back as the body.
        var header = await GetAsync("probe/header", client =>
        {
            client.DefaultRequestHeaders.Add("X-Probe", "decorated");
            return client;
        });
        Assert.Equal("decorated", await header.Content.ReadAsStringAsync());

        // Both the 404 here and the 500 from probe/fail are expected to surface as
        // HttpRequestException.
        var notFound = await Assert.ThrowsAsync<HttpRequestException>(() => GetAsync("no/such/page"));
        Assert.Contains("no/such/page", notFound.Message);
        await Assert.ThrowsAsync<HttpRequestException>(() => GetAsync("probe/fail"));
        await Assert.ThrowsAsync<NotSupportedException>(() => HttpRequestInternal("api/items", "PUT"));
    }

    [Fact]
    public void BootsInIntgTest()
    {
        Assert.Equal("IntgTest", ServiceProvider.GetRequiredService<IHostEnvironment>().EnvironmentName);
        Assert.Equal("hello from IntgTest", ServiceProvider.GetRequiredService<IConfiguration>()["Example:Greeting"]);
    }

    [Fact]
    public async Task RendersEmbeddedView()
    {
        var html = await (await GetAsync("probe/hello/world")).Content.ReadAsStringAsync();
        Assert.Contains("Hello world", html);
        Assert.Contains("stamped by view component", html);
    }
}
