// Stand-in for QuestPDF's infrastructure types (QuestPDF.Infrastructure); see README.
using System;
using PdfSharp.Drawing;
using QuestPDF.Elements;
using QuestPDF.Fluent;

namespace QuestPDF.Infrastructure
{
    /// <summary>A document: Compose adds its pages; GeneratePdf renders them.</summary>
    public interface IDocument
    {
        DocumentMetadata GetMetadata();
        DocumentSettings GetSettings();
        void Compose(IDocumentContainer container);
    }

    public interface IDocumentContainer
    {
        /// <summary>Adds one page; each call becomes exactly one PDF page.</summary>
        void Page(Action<PageDescriptor> handler);
    }

    /// <summary>A slot in the layout tree that takes one child element.</summary>
    public interface IContainer
    {
        Element Child { get; set; }
    }

    public class DocumentMetadata
    {
        public static DocumentMetadata Default => new DocumentMetadata();
    }

    public class DocumentSettings
    {
        public static DocumentSettings Default => new DocumentSettings();
    }

    public readonly struct Color
    {
        internal static readonly Color Black = new Color(0xFF000000);

        internal readonly uint Argb;

        internal Color(uint argb)
        {
            Argb = argb;
        }

        internal XColor ToXColor() => XColor.FromArgb(unchecked((int)Argb));
    }

    /// <summary>Text style; unset values (null) are taken from the page's default style.</summary>
    public record TextStyle
    {
        public static TextStyle Default { get; } = new TextStyle();

        internal static readonly TextStyle BuiltIn = new TextStyle
        {
            Family = "Lato", Size = 12, Weight = 400, IsItalic = false, TextColor = Color.Black
        };

        internal string Family { get; init; }
        internal double? Size { get; init; }
        internal int? Weight { get; init; }
        internal bool? IsItalic { get; init; }
        internal Color? TextColor { get; init; }

        internal TextStyle Over(TextStyle parent) => new TextStyle
        {
            Family = Family ?? parent.Family,
            Size = Size ?? parent.Size,
            Weight = Weight ?? parent.Weight,
            IsItalic = IsItalic ?? parent.IsItalic,
            TextColor = TextColor ?? parent.TextColor
        };
    }
}
