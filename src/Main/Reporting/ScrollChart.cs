using System.Collections.Generic;
using ChartUtil;
using UnityEngine;

namespace Main.Reporting
{
    /// <summary>
    /// The scrollable report chart, on the object of its Chart. FillChart replaces the content
    /// and draws it again.
    /// </summary>
    public class ScrollChart : MonoBehaviour
    {
        /// <summary>
        /// A null title keeps the current one.
        /// </summary>
        public void FillChart(string title, Series[] series, List<string> categories, ChartType type)
        {
            gameObject.SetActive(true);
            Chart chart = GetComponent<Chart>();
            if (title != null)
                GetComponent<ChartOptions>().title.mainTitle = title;
            ChartData data = GetComponent<ChartData>();
            data.series.Clear();
            data.series.AddRange(series);
            data.categories.Clear();
            data.categories.AddRange(categories);
            chart.chartType = type;
            chart.UpdateChart();
        }
    }
}
