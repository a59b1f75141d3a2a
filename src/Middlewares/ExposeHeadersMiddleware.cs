/*
 * Makes sure a fixed set of response headers is listed in Access-Control-Expose-Headers. It keeps
 * any names already in that header and appends the rest as one comma-joined value.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Middlewares;

public class ExposeHeadersMiddleware
{
    private readonly RequestDelegate _next;

    public ExposeHeadersMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task Invoke(HttpContext context)
    {
        // Handle runs before _next, so it only sees an expose list that earlier middleware already
        // set.
        Handle(context);
        await _next(context);
    }

    private void Handle(HttpContext context)
    {
        var requiredHeaders = new List<string>
        {
            "Deprecation",
            "Deprecation-Sunset",
            "X-Correlation-Id",
            "Api-Supported-Versions",
            "Date"
        };

        var accessControllHeaders = new List<string>();

        // The split does not trim spaces. For example, "Date, X-A" yields "Date" and " X-A". A
        // value such as " Date" therefore would not match "Date", and Date would be added a second
        // time.
        if (context.Response.Headers.ContainsKey("Access-Control-Expose-Headers"))
            accessControllHeaders = ((string)context.Response.Headers["Access-Control-Expose-Headers"]).Split(',').ToList();

        // We do not want to override values already preset by controller decorations.
        foreach (var requiredHeader in requiredHeaders)
            if (!accessControllHeaders.Contains(requiredHeader))
                accessControllHeaders.Add(requiredHeader);


        // The header is rewritten even when it did not exist, so every response carries at least
        // the five required names.
        context.Response.Headers["Access-Control-Expose-Headers"] = string.Join(",", accessControllHeaders);
    }
}
