using Microsoft.AspNetCore.Mvc;
using Weltetor.Wildcat.Shared.Attributes;

namespace SampleService.Controllers;

/// <summary>
/// A sample API with one current, one deprecated and one sunset endpoint.
/// </summary>
[ApiController]
[Route("orders")]
public class OrdersController : ControllerBase
{
    [HttpGet("v2")]
    public IActionResult GetV2() => Ok(new { version = 2 });

    [HttpGet("v1")]
    [Deprecated("2099-01-01T00:00:00Z", "Use GET /orders/v2")]
    public IActionResult GetV1() => Ok(new { version = 1 });

    [HttpGet("v0")]
    [Deprecated("2020-01-01T00:00:00Z", "Use GET /orders/v2")]
    public IActionResult GetV0() => Ok(new { version = 0 });
}
