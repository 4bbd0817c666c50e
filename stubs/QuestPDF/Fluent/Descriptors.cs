// Stand-in for QuestPDF's fluent descriptors (QuestPDF.Fluent); see README.
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    internal sealed class DocumentContainer : IDocumentContainer
    {
        internal readonly List<PageDescriptor> Pages = new List<PageDescriptor>();

        public void Page(Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            Pages.Add(page);
        }
    }

    /// <summary>An A4 page: content on top, footer at the bottom; content beyond the page is clipped.</summary>
    public sealed class PageDescriptor
    {
        private double _left, _top, _right, _bottom;
        private TextStyle _style = TextStyle.Default;
        private readonly Container _content = new Container();
        private readonly Container _footer = new Container();

        public void Margin(float value)
        {
            MarginHorizontal(value);
            MarginVertical(value);
        }

        public void MarginHorizontal(float value)
        {
            _left = _right = value;
        }

        public void MarginVertical(float value)
        {
            _top = _bottom = value;
        }

        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler)
        {
            _style = handler(TextStyle.Default);
        }

        public IContainer Content() => _content;

        public IContainer Footer() => _footer;

        internal void Draw(PdfDocument document, RenderContext context)
        {
            PdfPage page = document.AddPage();
            using (XGraphics graphics = XGraphics.FromPdfPage(page))
            {
                context.Graphics = graphics;
                context.Style = _style.Over(TextStyle.BuiltIn);
                double width = graphics.PageSize.Width - _left - _right;
                double height = graphics.PageSize.Height - _top - _bottom;
                double footerHeight = Math.Min(height, _footer.Measure(context, width, height).Height);
                _footer.Draw(context, new XRect(_left, _top + height - footerHeight, width, footerHeight));

                // Content taller than this area is cut off by the clip below, so all of a page's
                // content must fit here. QuestPDF instead continues the content on as many further
                // pages as it needs.
                var contentArea = new XRect(_left, _top, width, height - footerHeight);
                graphics.Save();
                graphics.IntersectClip(contentArea);
                _content.Draw(context, contentArea);
                graphics.Restore();
            }
        }
    }

    public sealed class ColumnDescriptor
    {
        internal readonly Column Column = new Column();

        public void Spacing(float value)
        {
            Column.Spacing = value;
        }

        public IContainer Item()
        {
            var item = new Container();
            Column.Items.Add(item);
            return item;
        }
    }

    public sealed class RowDescriptor
    {
        internal readonly Row Row = new Row();

        public IContainer RelativeItem(float size = 1) => Add(0, size);

        public IContainer ConstantItem(float size) => Add(size, 0);

        private IContainer Add(double constant, double relative)
        {
            var item = new Container();
            Row.Items.Add((item, constant, relative));
            return item;
        }
    }

    public sealed class ImageDescriptor
    {
        private readonly Image _image;

        internal ImageDescriptor(Image image)
        {
            _image = image;
        }

        /// <summary>Scales the image to fit both the width and the height, keeping its aspect ratio.</summary>
        public ImageDescriptor FitArea()
        {
            _image.FitArea = true;
            return this;
        }
    }

    public class TextSpanDescriptor
    {
        internal readonly TextSpan Span;

        internal TextSpanDescriptor(TextSpan span)
        {
            Span = span;
        }
    }

    public class TextPageNumberDescriptor : TextSpanDescriptor
    {
        internal TextPageNumberDescriptor(TextSpan span) : base(span)
        {
        }
    }

    /// <summary>The text of Text(string): span style plus the paragraph's alignment.</summary>
    public class TextBlockDescriptor : TextSpanDescriptor
    {
        private readonly Text _text;

        internal TextBlockDescriptor(Text text, TextSpan span) : base(span)
        {
            _text = text;
        }

        public TextBlockDescriptor AlignLeft()
        {
            _text.Align = 0;
            return this;
        }

        public TextBlockDescriptor AlignRight()
        {
            _text.Align = 1;
            return this;
        }
    }

    public class TextDescriptor
    {
        private readonly Text _text;

        internal TextDescriptor(Text text)
        {
            _text = text;
        }

        /// <summary>A span showing the number of the page being drawn (1-based).</summary>
        public TextPageNumberDescriptor CurrentPageNumber()
        {
            var span = new TextSpan { IsPageNumber = true };
            _text.Spans.Add(span);
            return new TextPageNumberDescriptor(span);
        }
    }
}
