// Stand-in for QuestPDF's font registry (QuestPDF.Drawing), serving fonts to PDFsharp; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace QuestPDF.Drawing
{
    /// <summary>
    /// Registered fonts by name. A family that is not registered falls back to the first registered
    /// font; with none registered, to a .ttf under /usr/share/fonts (DejaVuSans.ttf preferred).
    /// Bold and italic are simulated by PDFsharp. PDFsharp caches what a family resolved to, so fonts
    /// should be registered before the first PDF is generated.
    /// </summary>
    public static class FontManager
    {
        private const string SystemFontFolder = "/usr/share/fonts";
        private const string FilePrefix = "file:";

        private static readonly List<KeyValuePair<string, byte[]>> Fonts = new List<KeyValuePair<string, byte[]>>();

        public static void RegisterFontWithCustomName(string fontName, Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                lock (Fonts)
                {
                    Fonts.Add(new KeyValuePair<string, byte[]>(fontName, memory.ToArray()));
                }
            }
        }

        /// <summary>Sets the PDFsharp font resolver once.</summary>
        internal static void UseResolver()
        {
            if (!(GlobalFontSettings.FontResolver is RegisteredFontResolver))
            {
                GlobalFontSettings.FontResolver = new RegisteredFontResolver();
            }
        }

        internal static string FaceFor(string familyName)
        {
            lock (Fonts)
            {
                foreach (var font in Fonts)
                {
                    if (string.Equals(font.Key, familyName, StringComparison.OrdinalIgnoreCase)) return font.Key;
                }
                if (Fonts.Count > 0) return Fonts[0].Key;
            }
            string systemFont = Directory.Exists(SystemFontFolder)
                ? Directory.EnumerateFiles(SystemFontFolder, "*.ttf", SearchOption.AllDirectories)
                    .OrderBy(path => Path.GetFileName(path) != "DejaVuSans.ttf").ThenBy(path => path, StringComparer.Ordinal)
                    .FirstOrDefault()
                : null;
            if (systemFont == null)
            {
                throw new InvalidOperationException("No font registered and no .ttf found under " + SystemFontFolder);
            }
            return FilePrefix + systemFont;
        }

        internal static byte[] DataOf(string faceName)
        {
            if (faceName.StartsWith(FilePrefix, StringComparison.Ordinal)) return File.ReadAllBytes(faceName.Substring(FilePrefix.Length));
            lock (Fonts)
            {
                return Fonts.First(font => font.Key == faceName).Value;
            }
        }

        private sealed class RegisteredFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                return new FontResolverInfo(FaceFor(familyName), bold, italic);
            }

            public byte[] GetFont(string faceName) => DataOf(faceName);
        }
    }
}
