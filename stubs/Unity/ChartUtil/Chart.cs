// Stand-in for the chart asset's data, options and Chart component (ChartUtil); it draws nothing; see README.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartUtil
{
    public enum ChartType
    {
        Bar,
        BarChart,
        LineChart,
        Scatter
    }

    public enum ColumnStacking
    {
        None
    }

    /// <summary>One point of a series.</summary>
    [Serializable]
    public class Data
    {
        public float x;
        public float value;
        public bool show = true;
    }

    [Serializable]
    public class Series
    {
        public string name;
        public bool show = true;
        public int colorIndex;
        public List<Data> data = new List<Data>();
    }

    public class ChartData : MonoBehaviour
    {
        public List<Series> series = new List<Series>();
        public List<string> categories = new List<string>();
    }

    public class ChartOptions : MonoBehaviour
    {
        [Serializable]
        public class Axis
        {
            public string title;
            public bool enableLabel = true;
            public bool autoAxisValues = true;
            public float min;
            public float max;
        }

        [Serializable]
        public class Title
        {
            public string mainTitle;
        }

        [Serializable]
        public class PlotOptions
        {
            public ColumnStacking columnStacking;
        }

        public Title title = new Title();
        public Axis xAxis = new Axis();
        public Axis yAxis = new Axis();
        public PlotOptions plotOptions = new PlotOptions();
    }

    /// <summary>Drawing makes the generated child "ChartContent" (holding "DataRect") that the real chart builds.</summary>
    public class Chart : MonoBehaviour
    {
        public ChartType chartType;
        [SerializeField] private GameObject m_Content;

        /// <summary>Replaces the generated child; the old one goes at the end of the frame.</summary>
        public void UpdateChart()
        {
            if (m_Content != null)
            {
                Destroy(m_Content);
            }
            m_Content = new GameObject("ChartContent");
            m_Content.transform.SetParent(transform, false);
            new GameObject("DataRect").transform.SetParent(m_Content.transform, false);
        }

        /// <summary>A chart draws itself when it first appears.</summary>
        private void Start()
        {
            if (m_Content == null)
            {
                UpdateChart();
            }
        }
    }
}
