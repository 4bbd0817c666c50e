/*
 * Fills one report tile and forwards a click on it to the shared report view. Each SetData
 * overload takes a non-empty report list and a hyphen-separated date string. It shows a display
 * name (localized when possible, otherwise the raw name with spaces inserted), a short date and
 * the name's first letter, then stores the list. SelectReport passes the stored list to
 * Control.LocationPointer.currentReport, choosing the assessment list whenever the therapy list is
 * null.
 */
using System.Text;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Control;

namespace Main
{
    public class ReportButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _reportName;
        [SerializeField] private TextMeshProUGUI _lastEntry;
        [SerializeField] private TextMeshProUGUI _anagram;

        /// <summary>
        /// Set only by the therapy overload of SetData; SelectReport reads null here as meaning the
        /// tile holds assessment reports.
        /// </summary>
        private List<Report> currentReports;
        private List<AssessmentReport> currentReportsAssessment;


        public void SetData(List<Report> report,string latestDate)
        {
            // A name that parses as a TherapyScenarios member gets its localized scenario name;
            // any other name is split into words by AddSpacesToSentence.
            if (System.Enum.TryParse(report[0].name, out TherapyScenarios scenario))
            {
                _reportName.text = ScenarioInformation.GetLocalizedScenarioName(scenario);
            }
            else
            {
                _reportName.text = AddSpacesToSentence(report[0].name);
            }


            // latestDate must split on '-' into at least three parts: year, month, day. A month
            // part of "03" becomes " Mar "; month text outside "01" to "12" is kept unchanged.
            string[] dateParts = latestDate.Split('-');
            dateParts[1] = dateParts[1] switch {
                "01" => " Jan ",
                "02" => " Feb ",
                "03" => " Mar ",
                "04" => " Apr ",
                "05" => " May ",
                "06" => " Jun ",
                "07" => " Jul ",
                "08" => " Aug ",
                "09" => " Sep ",
                "10" => " Oct ",
                "11" => " Nov ",
                "12" => " Dec ",
                _ => dateParts[1]
            };
            // Only the first two characters of the day part are kept, which drops anything after
            // the day, so the text reads "DD Mar YYYY"; the day part needs at least two
            // characters.
            _lastEntry.text = dateParts[2].Substring(0,2) + dateParts[1] + dateParts[0];
            // The badge shows the first character of the raw, unlocalized name, so the name must
            // be non-empty.
            _anagram.text = report[0].name.Substring(0,1);
            currentReports = report;


        }
        public void SetData(List<AssessmentReport> report,string latestDate)
        {
            string entryKey = "Assessment_"+report[0].name;
            // The lookup key is the name prefixed with "Assessment_". A null or empty result, or
            // one containing "Error", counts as a missing entry and falls back to the spaced raw
            // name.
            string localizedAssessmentName = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("GalterioLanguagesTable",entryKey);
            if (!string.IsNullOrEmpty(localizedAssessmentName) && !localizedAssessmentName.Contains("Error"))
            {
                _reportName.text = localizedAssessmentName;
            }
            else
            {
                _reportName.text = AddSpacesToSentence(report[0].name);
            }

            string[] dateParts = latestDate.Split('-');
            dateParts[1] = dateParts[1] switch {
                "01" => " Jan ",
                "02" => " Feb ",
                "03" => " Mar ",
                "04" => " Apr ",
                "05" => " May ",
                "06" => " Jun ",
                "07" => " Jul ",
                "08" => " Aug ",
                "09" => " Sep ",
                "10" => " Oct ",
                "11" => " Nov ",
                "12" => " Dec ",
                _ => dateParts[1]
            };
            _lastEntry.text = dateParts[2].Substring(0,2) + dateParts[1] + dateParts[0];
            _anagram.text = report[0].name.Substring(0,1);
            currentReportsAssessment = report;

        }

        public void SelectReport()
        {
            if (currentReports == null)
            {
                Control.LocationPointer.currentReport.SelectReport(currentReportsAssessment);
            }
            else
            {
                Control.LocationPointer.currentReport.SelectReport(currentReports);
            }      
        }

        /// <summary>
        /// Inserts a space before each uppercase letter or digit not already preceded by a space,
        /// and copies the first character unchanged. For "PadBimanual2" the 'B' and the '2' each
        /// get a space, giving "Pad Bimanual 2". Null, empty or whitespace-only input returns an
        /// empty string.
        /// </summary>
        private string AddSpacesToSentence(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return "";
            }
            // Twice the input length covers the worst case of a space before every character.
            StringBuilder newText = new StringBuilder(text.Length * 2);
                newText.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                if (char.IsUpper(text[i]) || char.IsDigit(text[i]))
                {
                    if (text[i - 1] != ' ')
                    {
                        newText.Append(' ');
                    }
                }
                newText.Append(text[i]);
            }
            return newText.ToString();
        }

    }

}
