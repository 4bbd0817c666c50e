// Stand-in for QuestPDF's fluent extension methods and PDF generation (QuestPDF.Fluent); see README.
using System;
using System.IO;
using PdfSharp.Pdf;
using QuestPDF.Drawing;
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public static class ElementExtensions
    {
        private static T Set<T>(IContainer container, T child) where T : Element
        {
            container.Child = child;
            return child;
        }

        public static void Element(this IContainer container, Action<IContainer> handler)
        {
            handler(container);
        }

        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            var descriptor = new ColumnDescriptor();
            handler(descriptor);
            container.Child = descriptor.Column;
        }

        public static void Row(this IContainer container, Action<RowDescriptor> handler)
        {
            var descriptor = new RowDescriptor();
            handler(descriptor);
            container.Child = descriptor.Row;
        }

        public static IContainer Padding(this IContainer container, float value) => Pad(container, value, value, value, value);
        public static IContainer PaddingVertical(this IContainer container, float value) => Pad(container, 0, value, 0, value);
        public static IContainer PaddingTop(this IContainer container, float value) => Pad(container, 0, value, 0, 0);
        public static IContainer PaddingBottom(this IContainer container, float value) => Pad(container, 0, 0, 0, value);
        public static IContainer PaddingLeft(this IContainer container, float value) => Pad(container, value, 0, 0, 0);

        private static IContainer Pad(IContainer container, double left, double top, double right, double bottom)
        {
            return Set(container, new Padding { Left = left, Top = top, Right = right, Bottom = bottom });
        }

        public static IContainer Border(this IContainer container, float width)
        {
            Border border = container as Border ?? Set(container, new Border());
            border.Width = width;
            return border;
        }

        public static IContainer BorderColor(this IContainer container, Color color)
        {
            Border border = container as Border ?? Set(container, new Border());
            border.Color = color;
            return border;
        }

        public static IContainer Height(this IContainer container, float value) => Set(container, new Constrained { MinHeight = value, MaxHeight = value });
        public static IContainer MinHeight(this IContainer container, float value) => Set(container, new Constrained { MinHeight = value });
        public static IContainer MaxHeight(this IContainer container, float value) => Set(container, new Constrained { MaxHeight = value });
        public static IContainer ExtendVertical(this IContainer container) => Set(container, new ExtendVertical());

        public static IContainer AlignLeft(this IContainer container) => Align(container, 0, null);
        public static IContainer AlignCenter(this IContainer container) => Align(container, 0.5, null);
        public static IContainer AlignRight(this IContainer container) => Align(container, 1, null);
        public static IContainer AlignMiddle(this IContainer container) => Align(container, null, 0.5);

        private static IContainer Align(IContainer container, double? horizontal, double? vertical)
        {
            Alignment alignment = container as Alignment ?? Set(container, new Alignment());
            alignment.Horizontal = horizontal ?? alignment.Horizontal;
            alignment.Vertical = vertical ?? alignment.Vertical;
            return alignment;
        }

        /// <summary>A PNG or JPEG image, scaled to the width unless FitArea is called.</summary>
        public static ImageDescriptor Image(this IContainer container, byte[] imageData)
        {
            return new ImageDescriptor(Set(container, new Image(imageData)));
        }

        public static TextBlockDescriptor Text(this IContainer container, string text)
        {
            var span = new TextSpan { Text = text };
            Text block = Set(container, new Text());
            block.Spans.Add(span);
            return new TextBlockDescriptor(block, span);
        }

        public static void Text(this IContainer container, Action<TextDescriptor> content)
        {
            content(new TextDescriptor(Set(container, new Text())));
        }
    }

    public static class TextStyleExtensions
    {
        public static TextStyle FontFamily(this TextStyle style, string value) => style with { Family = value };
        public static TextStyle FontSize(this TextStyle style, float value) => style with { Size = value };
    }

    public static class TextSpanDescriptorExtensions
    {
        private static T Style<T>(T descriptor, Func<TextStyle, TextStyle> change) where T : TextSpanDescriptor
        {
            descriptor.Span.Style = change(descriptor.Span.Style);
            return descriptor;
        }

        public static T FontSize<T>(this T descriptor, float value) where T : TextSpanDescriptor => Style(descriptor, s => s with { Size = value });
        public static T FontColor<T>(this T descriptor, Color color) where T : TextSpanDescriptor => Style(descriptor, s => s with { TextColor = color });
        public static T Bold<T>(this T descriptor) where T : TextSpanDescriptor => Style(descriptor, s => s with { Weight = 700 });
        public static T SemiBold<T>(this T descriptor) where T : TextSpanDescriptor => Style(descriptor, s => s with { Weight = 600 });
        public static T Italic<T>(this T descriptor) where T : TextSpanDescriptor => Style(descriptor, s => s with { IsItalic = true });
    }

    public static class GenerateExtensions
    {
        /// <summary>Composes the document and renders each page with PDFsharp.</summary>
        public static byte[] GeneratePdf(this IDocument document)
        {
            FontManager.UseResolver();
            var container = new DocumentContainer();
            document.Compose(container);

            using (var pdf = new PdfDocument())
            using (var stream = new MemoryStream())
            {
                var context = new RenderContext();
                // Each Page call here becomes exactly one PDF page, so CurrentPageNumber counts
                // Page calls starting at 1. In QuestPDF, one Page call can produce several pages,
                // and each of them gets its own number and its own copy of the footer.
                foreach (PageDescriptor page in container.Pages)
                {
                    context.PageNumber++;
                    page.Draw(pdf, context);
                }
                pdf.Save(stream, false);
                return stream.ToArray();
            }
        }
    }
}
