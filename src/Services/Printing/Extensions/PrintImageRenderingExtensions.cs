/*
 * Registers PrintImageRenderingOptions so they are filled from the "PrintImageRendering"
 * configuration section. AddPrintImageRendering checks its arguments and hands the section to Bind
 * through a Configure delegate. Bind reads the Renderer and ShadowWarningPercent keys, and any key
 * that is missing or cannot be parsed leaves that option at its default.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

#nullable enable

namespace Weltetor.Wildcat.Shared.Services.Printing.Extensions;

public static class PrintImageRenderingExtensions {
    public const string ConfigurationSection = "PrintImageRendering";

    public static IServiceCollection AddPrintImageRendering([NotNull] this IServiceCollection services, [NotNull] IConfiguration configuration) {
        if (services is null) {
            throw new ArgumentNullException(nameof(services));
        }

        if (configuration is null) {
            throw new ArgumentNullException(nameof(configuration));
        }

        IConfigurationSection section = configuration.GetSection(ConfigurationSection);

        // The delegate runs when the options are built, not here, so the section is read at that
        // point.
        services.Configure<PrintImageRenderingOptions>(options => Bind(section, options));

        return services;
    }

    // Only set values are applied, so a missing section keeps the defaults.
    internal static void Bind(IConfiguration section, PrintImageRenderingOptions options) {
        string? renderer = section["Renderer"];
        if (!string.IsNullOrEmpty(renderer)) {
            // TryParse also accepts numbers such as "7" that name no member, so IsDefined rejects
            // those and they fall through to the warning. Matching ignores case, so "skiasharp"
            // selects SkiaSharp.
            if (Enum.TryParse(renderer, ignoreCase: true, out PrintImageRenderer parsedRenderer) && Enum.IsDefined(parsedRenderer)) {
                options.Renderer = parsedRenderer;
            } else {
                Log.Warning("Unknown {Setting} {Renderer}, print images are rendered with ImageSharp", $"{ConfigurationSection}:Renderer", renderer);
            }
        }

        // Parsing uses the invariant culture, so "2.5" reads as 2.5 on every machine. A missing or
        // unreadable value keeps the default of 5.
        if (double.TryParse(section["ShadowWarningPercent"], NumberStyles.Float, CultureInfo.InvariantCulture, out double shadowWarningPercent)) {
            options.ShadowWarningPercent = shadowWarningPercent;
        }
    }
}
