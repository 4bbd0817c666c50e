/*
 * Stores one report's name, type and mode code, along with its entry dates, difficulties and
 * scores.
 */
using System.Collections.Generic;

namespace Main
{
    public class Report
    {
        public string name;
        public string type;
        public int bimeoMode;
        public List<string> entryDate;
        public List<int> difficulty;
        public List<int> score;

        /// <summary>
        /// The three lists are stored by reference, so later changes made by the caller show up in
        /// the report.
        /// </summary>
        public Report(string name, string type, int bimeoMode, List<string> entryDate, List<int> difficulty, List<int> score)
        {
            this.name = name;
            this.type = type;
            this.bimeoMode = bimeoMode;
            this.entryDate = entryDate;
            this.difficulty = difficulty;
            this.score = score;
        }
    }
}
