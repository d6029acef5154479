/*
 * Checks two ways to shape the app in tests. GreetingFactory adds a Greeting service through the
 * application options. LoggingTests records each line written to the test output to confirm that
 * bootstrap, request and controller logs reach it.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ExampleApp;
using Microsoft.Extensions.DependencyInjection;
using MileZo.WebApp;
using Xunit;
using Xunit.Abstractions;

namespace MileZo.Testing.Web.Tests;

public class GreetingFactory : WebApplicationFactory<Program>
{
    protected override void ConfigureApplicationOptions(DefaultMvcApplicationOptions options)
    {
        // += keeps any delegate already set; ConfigureHostBuilder calls the combined delegate
        // inside the host's ConfigureServices, after MVC is registered.
        options.ConfigureServices += (services, buildContext, hostContext) =>
            services.AddSingleton(new Greeting("from the factory"));
    }
}

public class FactorySubclassTests : WebApiTestBase<Program, GreetingFactory>
{
    public FactorySubclassTests(GreetingFactory factory, ITestOutputHelper output) : base(factory, output)
    {
    }

    [Fact]
    public void OptionsChangedByTheFactoryAreUsed()
    {
        Assert.Equal("from the factory", ServiceProvider.GetRequiredService<Greeting>().Text);
    }
}

public class LoggingTests : WebApiTestBase<Program>
{
    private readonly RecordingOutput _output;

    /// <summary>
    /// Chaining to the private constructor lets one RecordingOutput be both passed to the base
    /// class and kept in _output.
    /// </summary>
    public LoggingTests(WebApplicationFactory<Program> factory, ITestOutputHelper output)
        : this(factory, new RecordingOutput(output))
    {
    }

    private LoggingTests(WebApplicationFactory<Program> factory, RecordingOutput output) : base(factory, output)
    {
        _output = output;
    }

    [Fact]
    public async Task AppLogsReachTheTestOutput()
    {
        await PostAsync<Item>("api/items", new Item { ItemName = "plum" });

        var lines = string.Join("\n", _output.Lines);
        Assert.Contains("api/items post content:", lines);
        Assert.Contains("\"item_name\": \"plum\"", lines);
        Assert.Contains("api/items response:", lines);
        // Written by the bootstrap logger in InitAppBuildContexts; the next line comes from
        // ItemsController.Post.
        Assert.Contains("App build context initialized", lines);
        Assert.Contains("Item posted: plum", lines);
    }

    private class RecordingOutput : ITestOutputHelper
    {
        private readonly ITestOutputHelper _inner;

        public RecordingOutput(ITestOutputHelper inner) => _inner = inner;

        /// <summary>
        /// Concurrent, because log lines may arrive from request threads.
        /// </summary>
        public ConcurrentQueue<string> Lines { get; } = new();

        public void WriteLine(string message)
        {
            Lines.Enqueue(message);
            _inner.WriteLine(message);
        }

        /// <summary>
        /// Formats, then delegates, so each line is recorded and forwarded once.
        /// </summary>
        public void WriteLine(string format, params object[] args) => WriteLine(string.Format(format, args));
    }
}
