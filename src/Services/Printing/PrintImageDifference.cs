using System;

#nullable enable

namespace Weltetor.Wildcat.Shared.Services.Printing;

// Compares two renderings of the same print by their luminance, counting the pixels where
// one rendering has ink and the other does not.
public sealed class PrintImageDifference {
    public const byte InkThreshold = 128;

    private PrintImageDifference(
        int expectedHeight,
        int actualHeight,
        long expectedInkPixels,
        long actualInkPixels,
        long differingPixels,
        double meanAbsoluteDifference) {
        ExpectedHeight = expectedHeight;
        ActualHeight = actualHeight;
        ExpectedInkPixels = expectedInkPixels;
        ActualInkPixels = actualInkPixels;
        DifferingPixels = differingPixels;
        MeanAbsoluteDifference = meanAbsoluteDifference;
    }

    public int ExpectedHeight { get; }
    public int ActualHeight { get; }
    public long ExpectedInkPixels { get; }
    public long ActualInkPixels { get; }
    public long DifferingPixels { get; }

    // Relative to the rendering that has more ink.
    public double DifferingInkPercent => DifferingPixels * 100d / Math.Max(1, Math.Max(ExpectedInkPixels, ActualInkPixels));

    public double MeanAbsoluteDifference { get; }

    /// <summary>
    /// Both arrays must share the given width; a trailing partial row is dropped from the reported
    /// heights by integer division.
    /// </summary>
    public static PrintImageDifference Compare(int width, byte[] expected, byte[] actual) {
        if (width <= 0) {
            throw new ArgumentOutOfRangeException(nameof(width));
        }

        int commonLength = Math.Min(expected.Length, actual.Length);

        long expectedInk = 0;
        long actualInk = 0;
        long differingPixels = 0;
        long absoluteDifferenceSum = 0;

        for (int i = 0; i < commonLength; i++) {
            // Values below 128 count as ink, so 127 is ink and 128 is paper.
            bool expectedIsInk = expected[i] < InkThreshold;
            bool actualIsInk = actual[i] < InkThreshold;

            expectedInk += expectedIsInk ? 1 : 0;
            actualInk += actualIsInk ? 1 : 0;
            differingPixels += expectedIsInk != actualIsInk ? 1 : 0;
            absoluteDifferenceSum += Math.Abs(expected[i] - actual[i]);
        }

        // A height difference is ink missing or extra too, without this a print that grew
        // taller in one renderer could score as identical for the part that was printed.
        for (int i = commonLength; i < expected.Length; i++) {
            bool expectedIsInk = expected[i] < InkThreshold;

            expectedInk += expectedIsInk ? 1 : 0;
            differingPixels += expectedIsInk ? 1 : 0;
        }

        for (int i = commonLength; i < actual.Length; i++) {
            bool actualIsInk = actual[i] < InkThreshold;

            actualInk += actualIsInk ? 1 : 0;
            differingPixels += actualIsInk ? 1 : 0;
        }

        // With width 576 and 57,600 bytes the height reported is 100.
        return new PrintImageDifference(
            expected.Length / width,
            actual.Length / width,
            expectedInk,
            actualInk,
            differingPixels,
            commonLength == 0 ? 0 : absoluteDifferenceSum / (double)commonLength);
    }

    /// <summary>
    /// Weights 0.299, 0.587, 0.114 in thousandths, with 500 added to round; white (255,255,255)
    /// gives 255 and black gives 0.
    /// </summary>
    public static byte Luminance(byte red, byte green, byte blue) => (byte)((((red * 299) + (green * 587) + (blue * 114)) + 500) / 1000);
}
