/*
 * Message-queue form of a print job that converts to and from the ValueObjects Print. The
 * converting constructor flattens each typed output into an Output record. ToPrint rebuilds the
 * job by replaying those records through the value object's builder calls in list order, so output
 * order survives the round trip. Field numbers 1 to 4 fix the protobuf wire layout, and the JSON
 * constructor fixes how Newtonsoft builds the object.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Printing
{
    using System;
    using System.Collections.Generic;
    using Weltetor.Wildcat.Shared.Dtos;
    using Weltetor.Wildcat.Shared.ValueObjects.Printing;
    using Newtonsoft.Json;
    using ProtoBuf;

    [ProtoContract]
    public class Print : IMessageQueueDto
    {
        [JsonConstructor]
        public Print(string type, bool openCashBox, bool makeBuzzerSound, List<Output> output)
        {
            Type = type;
            OpenCashBox = openCashBox;
            MakeBuzzerSound = makeBuzzerSound;
            Output = output;
        }

        /// <summary>
        /// Reads OutputType to choose the concrete subtype. The as-cast results are used without a
        /// null check, so each entry's OutputType must match its runtime class.
        /// </summary>
        public Print(ValueObjects.Printing.Print print)
        {
            Type = print.Type;
            OpenCashBox = print.OpenCashBox;
            MakeBuzzerSound = print.MakeBuzzerSound;
            Output = new List<Output>();
            foreach (var outputBase in print.Output)
            {
                switch (outputBase.OutputType)
                {
                    case OutputTypes.OutputText:
                        var outputText = outputBase as OutputText;

                        Output.Add(new Output(outputText.OutputType, outputText.IsEndOfLine, outputText.Text,
                            outputText.Style, outputText.Height, outputText.Width, outputText.Alignment));
                        break;
                    case OutputTypes.OutputImage:
                        var outputImage = outputBase as OutputImage;

                        Output.Add(new Output(outputBase.OutputType, outputBase.IsEndOfLine,  outputImage.ImageAsString, outputImage.WidthRatio));
                        break;
                    // Any other type, such as a new line or a separator, keeps only its type and
                    // end-of-line flag.
                    default:
                        Output.Add(new Output(outputBase.OutputType, outputBase.IsEndOfLine));
                        break;
                }
            }
        }

        public Print()
        {
        }

        [ProtoMember(1)]
        public string Type { get; set; }
        [ProtoMember(2)]
        public bool OpenCashBox { get; set; }
        [ProtoMember(3)]
        public bool MakeBuzzerSound { get; set; }
        [ProtoMember(4)]
        public List<Output> Output { get; set; }

        public Version GetDtoVersion()
        {
            // Reports contract version 1.0 for this message shape.
            return new Version(1, 0);
        }

        /// <summary>
        /// Each record becomes a call on the new value object. Entries whose type matches none of
        /// the four cases are dropped without error.
        /// </summary>
        public ValueObjects.Printing.Print ToPrint()
        {
            var print = new ValueObjects.Printing.Print(Type);
            print.SetOpenCashBox(OpenCashBox);
            print.SetMakeBuzzerSound(MakeBuzzerSound);

            foreach (var output in Output)
            {
                switch (output.OutputType)
                {
                    case OutputTypes.OutputText:
                        // print.Text returns the added text part, which is then adjusted. Only
                        // this case reapplies IsEndOfLine; the other cases pass no flag to print.
                        var outputText = print.Text(output.Text);
                        outputText.SetIsEndOfLine(output.IsEndOfLine);
                        
                        // Optional formatting is applied only when present, so a null keeps
                        // whatever the text part starts with.
                        if (output.Style.HasValue)
                            outputText.SetStyle(output.Style.Value);

                        if (output.Height.HasValue)
                            outputText.SetHeight(output.Height.Value);

                        if (output.Width.HasValue)
                            outputText.SetWidths(output.Width.Value);

                        if (output.Alignment.HasValue)
                            outputText.SetAlignment(output.Alignment.Value);

                        break;
                    case OutputTypes.OutputNewLine:
                        print.NewLine();
                        break;
                    case OutputTypes.OutputSeparator:
                        print.Separator();
                        break;
                    case OutputTypes.OutputImage:
                        // The width ratio is passed through even when it is null.
                        print.Image(output.ImageAsString).SetWidthRatio(output.WidthRatio);
                        break;
                }
            }

            return print;
        }
    }
}
