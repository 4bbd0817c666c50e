namespace Main.Reporting
{
    /// <summary>
    /// Report types, numbered as the Assessments values they stand for.
    /// </summary>
    public static class ReportTypeEnum
    {
        public const int reaching = (int)Assessments.Reaching;
        public const int tremor = (int)Assessments.Tremor;
    }
}
