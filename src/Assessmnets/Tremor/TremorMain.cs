/*
 * Runs the tremor spiral test. A countdown enables this object's trigger, and touching the Start
 * object begins sampling every 0.02 s. Each sample moves a reference cursor along the reference
 * spiral and appends the user's cursor position to the drawn spiral. After pointsNumber samples it
 * takes distances between points with the same index, runs an FFT over them, and groups the lower
 * half of the spectrum into whole-hertz bins. It then charts those bins on the report card.
 * FinishAssessment sends that series as JSON to the assessment session call, whose callback, also
 * used on discard, unloads the scene.
 */
using System.Collections.Generic;
using ChartUtil;
using Control;
using Control.Multilanguage;
using Main;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using Series = ChartUtil.Series;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assessmnets.Tremor
{
	public class TremorMain : MonoBehaviour
	{
		[SerializeField] private LineRenderer referenceSpiral;
		[SerializeField] private LineRenderer drawnSpiral;
		[SerializeField] private GameObject cursor;
		[SerializeField] private GameObject start;
		[SerializeField] private GameObject end;
		[SerializeField] private GameObject referenceCursor;

		[SerializeField] private GameObject chart;
		[SerializeField] private GameObject reportCard;
		[SerializeField] private Button startButton;
		
		[SerializeField] 
		private TextMeshProUGUI countdownText;
		[SerializeField] 
		private AudioListener _audioListener;
		
		
		
		/// <summary>
		/// Holds one distance per sample. The drawn spiral must not exceed pointsNumber points when
		/// compared.
		/// </summary>
		private Complex32[] distances = new Complex32[pointsNumber];

		List<float> absFFT;
		bool track;
		const int pointsNumber = 2193;

		private int count = -1;
		private ChartUtil.Series FFT;

		private void Awake()
		{
			// Registers this instance in the static pointer so other code can reach it.
			TremorLocationPointer.tremorScript = this;
		}

		private void Start()
		{

		}

		void Update()
		{
			if (LocationPointer.handMovementScript == null)
			{
				return;
			}
			// Scales the normalized position by 7, the same factor as the reference spiral's outer
			// radius.
			var normalizedPosition = LocationPointer.handMovementScript.normalizedPosition;
			var posX = normalizedPosition.x * 7;
			var posY = normalizedPosition.y * 7;
			transform.localPosition = new Vector3(posX, posY, 0);
		}

		System.Collections.IEnumerator ActivateTrigger()
		{
			countdownText.gameObject.SetActive(true);
			// Mathf.Round sends halves to the even number, so the display starts at 4. The
			// collider stays off until the countdown ends, so no trigger can fire before that.
			float duration = 3.5f;
			while (duration > 0f)
			{
				countdownText.text = Mathf.Round(duration).ToString();
				duration -= Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			GetComponent<CircleCollider2D>().enabled = true;
			countdownText.gameObject.SetActive(false);
		}

		void OnTriggerEnter2D(Collider2D collision)
		{
			// The track flag makes a second touch of Start do nothing.
			if (collision.name == "Start" && !track)
			{
				track = true;
				//5.5_Frequency (Hz)= (frequency of sampling) / (number of elements of vector)
				InvokeRepeating("UserDraw", 0f, 0.02f);
			}
		}

		void UserDraw()
		{
			// count starts at −1, so the first call uses index 0.
			count++;
			if (count < pointsNumber)
			{
				referenceCursor.transform.position = referenceSpiral.GetPosition(count);
			}
			else
			{
				// The comparison runs before this call appends its point, so it sees pointsNumber
				// drawn points if the line started empty.
				CancelInvoke();
				CompareSpirals();
			}

			drawnSpiral.positionCount++;
			drawnSpiral.SetPosition(count, cursor.transform.position);
		}

		void CompareSpirals()
		{
			absFFT = new List<float>();
			for (int i = 0; i < drawnSpiral.positionCount; i++)
			{
				// Pairs each drawn point with the reference point at the same index, so the
				// reference spiral needs at least pointsNumber positions.
				distances[i] = Vector3.Distance(drawnSpiral.GetPosition(i), referenceSpiral.GetPosition(i));
			}

			Fourier.Forward(distances);
			foreach (var bin in distances)
			{
				absFFT.Add(Mathf.Sqrt((bin.Real * bin.Real) + (bin.Imaginary * bin.Imaginary)));
			}

			DrawGraph();
		}

		void DrawGraph()
		{
			List<Data> points = new List<Data>();
			
			// Only bins below half the sample count are used. At 50 samples per second, each bin
			// is 50 / 2193 ≈ 0.023 Hz, so about 44 bins round to each whole hertz.
			for (int i = 0; i < absFFT.Count / 2; i++)
			{
				//It is rounding the value since this float value is a double "inside"
				double x = System.Math.Round((float) Fourier.FrequencyScale(pointsNumber, 50)[i]);
				var foundValue = false;
				var valuePosition = 0;
				
				foreach (var e in points)
				{
					if (e.x == x)
					{
						foundValue = true;
						break;
					}

					valuePosition++;
				}

				if (foundValue)
				{
					// Each matching bin is averaged with the running value, so later bins weigh
					// more. Example: 4, 2 and 6 give 3, then 4.5. Bin 0 is scaled by 0.1 first.
					points[valuePosition].value = (points[valuePosition].value + absFFT[i] * (i == 0 ? .1f : 1)) / 2;
				}
				else
				{
					var data = new Data();
					data.x = (float) x;
					data.value = absFFT[i] * (i == 0 ? .1f : 1);
					points.Add(data);
				}
			}
			
			reportCard.SetActive(true);
			// Places a new chart under the report card's first child.
			var graph = Instantiate(chart, reportCard.transform.GetChild(0).transform);
			
			FFT = new Series();
			FFT.name = "FFT";
			FFT.show = true;
			FFT.colorIndex = -1;
			FFT.data = points;

			var yTitle = LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", "Title_Amplitude");
			var xTitle = LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", "Title_Frequency");
			var mainTitle = LocalizationSettings.StringDatabase.GetLocalizedString("BimeoLanguagesTable", "Title_Tremor_Frequency_Analysis");
			
			graph.GetComponent<ChartOptions>().yAxis.title = yTitle;
			graph.GetComponent<ChartOptions>().xAxis.title = xTitle;
			graph.GetComponent<ChartOptions>().title.mainTitle = mainTitle;
			
			graph.GetComponent<ChartData>().series.Clear();
			graph.GetComponent<ChartData>().series.Add(FFT);
			
			graph.GetComponent<ChartData>().categories.Clear();
			foreach (var value in points)
			{
				// Adds one category per point, printed with no decimals.
				graph.GetComponent<ChartData>().categories.Add(value.x.ToString("F0"));
			}
		}

		public void FinishAssessment()
		{
			Debug.Log("Saving Assessment: PatientID='" + LocationPointer.currentPatient.id + "', ClinicianID='" + DBManager.clinicianID + "', Scenario='3'");
			string jsonData = JsonConvert.SerializeObject(FFT);
			Debug.Log("JSON Data for Assessment: " + jsonData);
			string whenPerformed = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			LocationPointer.connectionTimeoutHandler.CreateAssessmentSession(LocationPointer.currentPatient.id, DBManager.clinicianID, "3", whenPerformed, jsonData, startButton.transform.parent, ResultHandlerCreateAssessmentSession, () =>
			{
				Debug.Log("Tremor session creation discarded by user.");
				ResultHandlerCreateAssessmentSession(null);
			});
		}
		
		private void ResultHandlerCreateAssessmentSession(string resultText)
		{
			// The result text is ignored, so success and discard end the same way.
			SetAudioListener(false);
			SceneManager.UnloadSceneAsync(SceneNames.Tremor);
			LocationPointer.menuController.EnableCamera(true);
		}

		public void StartAssessmnet()
		{
			// Disables the button so the countdown can't be started twice.
			startButton.interactable = false;
			StartCoroutine(ActivateTrigger());
		}

		public void SetAudioListener(bool enabled)
		{
			// Having no listener assigned is allowed, and nothing is toggled.
			if (_audioListener != null)
			{
				_audioListener.enabled = enabled;
			}
		}
	}
}
