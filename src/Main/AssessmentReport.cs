/*
 * Carries chart data for one assessment report: either per-entry reaching scores or tremor series.
 */
using System.Collections.Generic;

namespace Main
{
    public class AssessmentReport
    {
        public int type;
        public string name;
        public List<string> entryDate;
        /// <summary>
        /// Each constructor replaces only one of these two lists, so the other stays the empty list
        /// from its initializer. Passing null replaces the list with null.
        /// </summary>
        public List<List<float>> scoresReaching = new List<List<float>>();
        public List<ChartUtil.Series> scoresTremor = new List<ChartUtil.Series>();

        public AssessmentReport(int type, string name, List<string> entryDate, List<List<float>> scoresReaching)
        {
            this.type = type;
            this.name = name;
            this.entryDate = entryDate;
            this.scoresReaching = scoresReaching;
        }
        
        public AssessmentReport(int type, string name, List<string> entryDate, List<ChartUtil.Series> scoresTremor)
        {
            this.type = type;
            this.name = name;
            this.entryDate = entryDate;
            this.scoresTremor = scoresTremor;
        }
    }
}
