/*
 * Test-only endpoints that echo a request header, force a 500, return the injected Greeting and
 * render the Hello view, plus a view component that returns fixed text.
 */
using Microsoft.AspNetCore.Mvc;

namespace MileZo.Testing.Web.Tests;

/// <summary>
/// 测试中注册的服务。
/// </summary>
public record Greeting(string Text);

/// <summary>
/// 测试项目自己的控制器。
/// </summary>
public class ProbeController : Controller
{
    [HttpGet("probe/header")]
    public string Header() => Request.Headers["X-Probe"];

    [HttpGet("probe/fail")]
    public IActionResult Fail() => StatusCode(500);

    /// <summary>
    /// With several Greeting registrations, DI resolves the last one; ServiceHookTests relies on
    /// this.
    /// </summary>
    [HttpGet("probe/greeting")]
    public string Greeting([FromServices] Greeting greeting) => greeting.Text;

    [HttpGet("probe/hello/{name}")]
    public IActionResult Hello(string name) => View("Hello", name);
}

/// <summary>
/// 测试项目自己的视图组件。
/// </summary>
public class StampViewComponent : ViewComponent
{
    public IViewComponentResult Invoke() => Content("stamped by view component");
}
