// Stand-in for QuestPDF's material colour palette (QuestPDF.Helpers); see README.
using QuestPDF.Infrastructure;

namespace QuestPDF.Helpers
{
    public static class Colors
    {
        public static class Grey
        {
            public static readonly Color Medium = new Color(0xFF9E9E9E);
            public static readonly Color Darken2 = new Color(0xFF616161);
        }
    }
}
