// Stand-in for QuestPDF's layout elements (QuestPDF.Elements): a small top-down layout drawn with PDFsharp; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements
{
    /// <summary>
    /// A layout node. Measure gives the size it wants within the available width and height;
    /// Draw paints it into the area its parent gives it.
    /// </summary>
    public abstract class Element
    {
        internal abstract XSize Measure(RenderContext context, double width, double height);
        internal abstract void Draw(RenderContext context, XRect area);
    }

    /// <summary>What a page's drawing shares: the graphics, page number, default style and fonts.</summary>
    internal sealed class RenderContext
    {
        private readonly Dictionary<(string, double, XFontStyleEx), XFont> _fonts = new Dictionary<(string, double, XFontStyleEx), XFont>();

        internal XGraphics Graphics;
        internal int PageNumber;
        internal TextStyle Style = TextStyle.BuiltIn;

        /// <summary>Weights of 600 and more (SemiBold, Bold) use simulated bold.</summary>
        internal XFont Font(TextStyle style)
        {
            var fontStyle = (style.Weight >= 600 ? XFontStyleEx.Bold : XFontStyleEx.Regular)
                | (style.IsItalic == true ? XFontStyleEx.Italic : XFontStyleEx.Regular);
            var key = (style.Family, style.Size.Value, fontStyle);
            if (!_fonts.TryGetValue(key, out XFont font))
            {
                font = new XFont(style.Family, style.Size.Value, fontStyle);
                _fonts[key] = font;
            }
            return font;
        }
    }

    internal class Container : Element, IContainer
    {
        public Element Child { get; set; }

        internal override XSize Measure(RenderContext context, double width, double height)
        {
            return Child?.Measure(context, width, height) ?? new XSize(0, 0);
        }

        internal override void Draw(RenderContext context, XRect area)
        {
            Child?.Draw(context, area);
        }
    }

    internal sealed class Padding : Container
    {
        internal double Left, Top, Right, Bottom;

        internal override XSize Measure(RenderContext context, double width, double height)
        {
            XSize size = base.Measure(context, Math.Max(0, width - Left - Right), Math.Max(0, height - Top - Bottom));
            return new XSize(size.Width + Left + Right, size.Height + Top + Bottom);
        }

        internal override void Draw(RenderContext context, XRect area)
        {
            base.Draw(context, new XRect(area.X + Left, area.Y + Top,
                Math.Max(0, area.Width - Left - Right), Math.Max(0, area.Height - Top - Bottom)));
        }
    }

    /// <summary>A rectangle around the area; it takes no layout space.</summary>
    internal sealed class Border : Container
    {
        internal double Width;
        internal Color Color = Color.Black;

        internal override void Draw(RenderContext context, XRect area)
        {
            base.Draw(context, area);
            if (Width > 0) context.Graphics.DrawRectangle(new XPen(Color.ToXColor(), Width), area);
        }
    }

    internal sealed class Constrained : Container
    {
        internal double? MinHeight, MaxHeight;

        internal override XSize Measure(RenderContext context, double width, double height)
        {
            XSize size = base.Measure(context, width, Math.Min(height, MaxHeight ?? height));
            return new XSize(size.Width, Math.Min(Math.Max(size.Height, MinHeight ?? 0), MaxHeight ?? double.MaxValue));
        }

        internal override void Draw(RenderContext context, XRect area)
        {
            base.Draw(context, new XRect(area.X, area.Y, area.Width, Math.Min(area.Height, MaxHeight ?? area.Height)));
        }
    }

    /// <summary>Places the child at its own size; a null axis gives the child the full extent.</summary>
    internal sealed class Alignment : Container
    {
        internal double? Horizontal, Vertical;

        internal override void Draw(RenderContext context, XRect area)
        {
            if (Child == null) return;
            XSize size = Child.Measure(context, area.Width, area.Height);
            double width = Horizontal == null ? area.Width : Math.Min(size.Width, area.Width);
            double height = Vertical == null ? area.Height : Math.Min(size.Height, area.Height);
            Child.Draw(context, new XRect(area.X + (area.Width - width) * (Horizontal ?? 0),
                area.Y + (area.Height - height) * (Vertical ?? 0), width, height));
        }
    }

    /// <summary>Takes all the available height.</summary>
    internal sealed class ExtendVertical : Container
    {
        internal override XSize Measure(RenderContext context, double width, double height)
        {
            return new XSize(base.Measure(context, width, height).Width, height);
        }
    }

    /// <summary>Items top to bottom, each at its measured height, with spacing between them.</summary>
    internal sealed class Column : Element
    {
        internal readonly List<Container> Items = new List<Container>();
        internal double Spacing;

        internal override XSize Measure(RenderContext context, double width, double height)
        {
            double y = 0, maxWidth = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0) y += Spacing;
                XSize size = Items[i].Measure(context, width, Math.Max(0, height - y));
                y += size.Height;
                maxWidth = Math.Max(maxWidth, size.Width);
            }
            return new XSize(maxWidth, y);
        }

        internal override void Draw(RenderContext context, XRect area)
        {
            double y = area.Y;
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0) y += Spacing;
                // An item that runs past the bottom still gets its full measured height and is
                // drawn there, left for the page clip to cut off. In QuestPDF, a column instead
                // moves the items that do not fit to the next page.
                double height = Items[i].Measure(context, area.Width, Math.Max(0, area.Bottom - y)).Height;
                Items[i].Draw(context, new XRect(area.X, y, area.Width, height));
                y += height;
            }
        }
    }

    /// <summary>Items left to right: constant widths first, the rest shared by relative weight.</summary>
    internal sealed class Row : Element
    {
        internal readonly List<(Container Item, double Constant, double Relative)> Items = new List<(Container, double, double)>();

        private double[] Widths(double width)
        {
            double free = Math.Max(0, width - Items.Sum(item => item.Constant));
            double relative = Items.Sum(item => item.Relative);
            return Items.Select(item => item.Constant + (relative > 0 ? free * item.Relative / relative : 0)).ToArray();
        }

        internal override XSize Measure(RenderContext context, double width, double height)
        {
            double[] widths = Widths(width);
            double rowHeight = Items.Select((item, i) => item.Item.Measure(context, widths[i], height).Height).DefaultIfEmpty(0).Max();
            return new XSize(widths.Sum(), rowHeight);
        }

        internal override void Draw(RenderContext context, XRect area)
        {
            double[] widths = Widths(area.Width);
            double x = area.X;
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Item.Draw(context, new XRect(x, area.Y, widths[i], area.Height));
                x += widths[i];
            }
        }
    }

    /// <summary>An image scaled with its aspect ratio to the width, or (FitArea) into the whole area.</summary>
    internal sealed class Image : Element
    {
        private readonly XImage _image;
        internal bool FitArea;

        internal Image(byte[] data)
        {
            _image = XImage.FromStream(new MemoryStream(data));
        }

        internal override XSize Measure(RenderContext context, double width, double height)
        {
            double ratio = (double)_image.PixelHeight / _image.PixelWidth;
            return FitArea && width * ratio > height ? new XSize(height / ratio, height) : new XSize(width, width * ratio);
        }

        internal override void Draw(RenderContext context, XRect area)
        {
            XSize size = Measure(context, area.Width, area.Height);
            context.Graphics.DrawImage(_image, area.X, area.Y, size.Width, size.Height);
        }
    }

    internal sealed class TextSpan
    {
        internal string Text;
        internal bool IsPageNumber;
        internal TextStyle Style = TextStyle.Default;
    }

    /// <summary>One paragraph of spans, wrapped at spaces to the width; '\n' starts a new line.</summary>
    internal sealed class Text : Element
    {
        private sealed class Line
        {
            internal readonly List<(double X, string Word, XFont Font, XBrush Brush)> Words = new List<(double, string, XFont, XBrush)>();
            internal double Width, Height;
        }

        internal readonly List<TextSpan> Spans = new List<TextSpan>();
        internal double Align;

        private List<Line> Layout(RenderContext context, double width)
        {
            XGraphics graphics = context.Graphics;
            var line = new Line();
            var lines = new List<Line> { line };
            foreach (TextSpan span in Spans)
            {
                TextStyle style = span.Style.Over(context.Style);
                XFont font = context.Font(style);
                XBrush brush = new XSolidBrush(style.TextColor.Value.ToXColor());
                double space = graphics.MeasureString("x x", font).Width - graphics.MeasureString("xx", font).Width;
                string text = span.IsPageNumber ? context.PageNumber.ToString() : span.Text ?? "";
                string[] paragraphs = text.Split('\n');
                for (int p = 0; p < paragraphs.Length; p++)
                {
                    if (p > 0) lines.Add(line = new Line());
                    line.Height = Math.Max(line.Height, font.GetHeight());
                    foreach (string word in paragraphs[p].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        double wordWidth = graphics.MeasureString(word, font).Width;
                        double gap = line.Words.Count > 0 ? space : 0;
                        if (line.Words.Count > 0 && line.Width + gap + wordWidth > width)
                        {
                            lines.Add(line = new Line { Height = font.GetHeight() });
                            gap = 0;
                        }
                        line.Words.Add((line.Width + gap, word, font, brush));
                        line.Width += gap + wordWidth;
                    }
                }
            }
            return lines;
        }

        internal override XSize Measure(RenderContext context, double width, double height)
        {
            List<Line> lines = Layout(context, width);
            return new XSize(lines.Max(line => line.Width), lines.Sum(line => line.Height));
        }

        internal override void Draw(RenderContext context, XRect area)
        {
            double y = area.Y;
            foreach (Line line in Layout(context, area.Width))
            {
                double x = area.X + (area.Width - line.Width) * Align;
                foreach (var word in line.Words)
                {
                    context.Graphics.DrawString(word.Word, word.Font, word.Brush, x + word.X, y, XStringFormats.TopLeft);
                }
                y += line.Height;
            }
        }
    }
}
