using System.IO;
using QuestPDF.Drawing;
using UnityEngine;

namespace Main
{
    /// <summary>
    /// Registers the report fonts shipped in StreamingAssets/Fonts with the PDF library, once per run.
    /// </summary>
    public static class FontRegistration
    {
        private static bool registered;

        /// <summary>
        /// Each .ttf is named by its file name before the first '-', so Roboto-Regular.ttf is "Roboto".
        /// </summary>
        public static void RegisterQuestPdfFonts()
        {
            if (registered) return;

            string fontsFolder = Path.Combine(Application.streamingAssetsPath, "Fonts");
            if (!Directory.Exists(fontsFolder))
            {
                Debug.LogWarning("FontRegistration: fonts folder not found: " + fontsFolder);
                return;
            }

            foreach (string fontPath in Directory.GetFiles(fontsFolder, "*.ttf"))
            {
                string fontName = Path.GetFileNameWithoutExtension(fontPath).Split('-')[0];
                using (FileStream stream = File.OpenRead(fontPath))
                {
                    FontManager.RegisterFontWithCustomName(fontName, stream);
                }
            }
            registered = true;
        }
    }
}
