/*
 * Checks the hooks a test class gets for changing app services. OnConfigureServices sees the host
 * context, while OnConfigureTestServices and the ConfigureServcie override add services. Both
 * hooks register a Greeting, and the test expects the OnConfigureTestServices one, the last
 * registration, which is the one DI resolves.
 */
using System.Threading.Tasks;
using ExampleApp;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Xunit.Abstractions;

namespace MileZo.Testing.Web.Tests;

public class ServiceHookTests : WebApiTestBase<Program>
{
    private string _environmentName;

    public ServiceHookTests(WebApplicationFactory<Program> factory, ITestOutputHelper output) : base(factory, output)
    {
        OnConfigureServices += context =>
        {
            // Read only after the request below, so the hook is expected to have run by then.
            _environmentName = context.HostEnvironment.EnvironmentName;
            context.Services.AddSingleton(new Greeting("from OnConfigureServices"));
        };
        OnConfigureTestServices += services => services.AddSingleton(new Greeting("from OnConfigureTestServices"));
    }

    protected override void ConfigureServcie(IServiceCollection services)
    {
        services.AddSingleton(new Item { ItemName = "from ConfigureServcie" });
    }

    [Fact]
    public async Task TestClassChangesTheAppServices()
    {
        var greeting = await (await GetAsync("probe/greeting")).Content.ReadAsStringAsync();

        Assert.Equal("IntgTest", _environmentName);
        Assert.Equal("from OnConfigureTestServices", greeting);
        Assert.Equal("from ConfigureServcie", ServiceProvider.GetRequiredService<Item>().ItemName);
    }
}
