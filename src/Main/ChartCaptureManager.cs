using System;
using System.Collections;
using ChartUtil;
using UnityEngine;

namespace Main
{
    /// <summary>
    /// Turns the chart used for the PDF report into PNG bytes by reading its screen area.
    /// </summary>
    public class ChartCaptureManager : MonoBehaviour
    {
        public static ChartCaptureManager Instance { get; private set; }

        public Chart ezChartForCapture;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Waits for the end of the frame, so the chart is drawn, then reads the chart's rect from
        /// the screen and passes the PNG bytes to onCaptured.
        /// </summary>
        public IEnumerator CaptureChartForPdf(Chart chart, Action<byte[]> onCaptured)
        {
            yield return new WaitForEndOfFrame();
            RectTransform rectTransform = chart.GetComponent<RectTransform>();
            Rect rect = rectTransform.rect;
            Vector3 position = rectTransform.position;
            Texture2D texture = new Texture2D((int)rect.width, (int)rect.height);
            texture.ReadPixels(new Rect(position.x + rect.x, position.y + rect.y, rect.width, rect.height), 0, 0);
            texture.Apply();
            byte[] png = texture.EncodeToPNG();
            Destroy(texture);
            onCaptured(png);
        }
    }
}
