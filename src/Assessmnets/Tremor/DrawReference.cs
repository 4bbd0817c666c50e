/*
 * Sets the tremor test up on start. It switches the device mode to unimanual pad and refreshes the
 * hand values. It then wires the range-of-motion setter to exit and close callbacks and draws a
 * three-turn reference spiral of outer radius 7. ExitTremor unloads the tremor scene and
 * re-enables the menu camera. OpenROM hides the setup image, stores unimanual-pad movement
 * settings and shows the range-of-motion object.
 */
using Control;
using Control.Positioning;
using Control.ROM;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Assessmnets.Tremor
{
	public class DrawReference : MonoBehaviour
	{
		[SerializeField] 
		private TremorMain _tremorMain;
		[SerializeField] 
		private LineRenderer referenceSpiral;
		[SerializeField]
		private RangeOfMotionSetter motionSetter;
		[SerializeField] 
		private GameObject _setupImage;
		[SerializeField]
		private GameObject _romSet;
		
		private void Start()
		{
			LocationPointer.dataToMatlab.deviceMode = DeviceMode.PadUnimanual;
			LocationPointer.handMovementScript.UpdateValues();
			motionSetter.SetupObject(ExitTremor, CloseROM);
			DrawReferenceSpiral();
		}
		
		public void ExitTremor()
		{
			_tremorMain.SetAudioListener(false);
			SceneManager.UnloadSceneAsync(SceneNames.Tremor);
			LocationPointer.menuController.EnableCamera(true);
		}

		public void CloseROM()
		{
			motionSetter.gameObject.SetActive(false);
		}
		
		private void DrawReferenceSpiral()
		{
			//Variables:
			//p= number of turns
			//a= radius at the last turn

			float p = 3f;
			float a = 7f;

			//Initialisation
			float h, k, l, o, d;
			float b, c;
			int i;
			i = 1;
			b = 0;
			c = 0;
			d = 0;
			float max = p * 2 * Mathf.PI;
			// Sets the radius gained per radian. Example: 7 / (6π) ≈ 0.371.
			float growthRate = a / max;
			float newtCoef = 0.03f;
			//Set start
			referenceSpiral.SetPosition(0, new Vector2(b, c));
			
			// Picks the first angle so the first radius equals newtCoef, 0.03. Point 0 is the
			// centre.
			float newCoefAngle = newtCoef / growthRate;
			for (float t = newCoefAngle; t <= max; )
			{
				h = growthRate * t;
				l = t + d;
				k = b + Mathf.Cos(l) * h;
				o = c + Mathf.Sin(l) * h;
				referenceSpiral.SetPosition(i, new Vector2(k, o));
				// Dividing by the radius keeps each arc step near 0.03 units, so points stay
				// evenly spaced along the curve. The LineRenderer's positionCount must already
				// cover every index written.
				t += newtCoef / h;
				i++;
			}

		}

		public void OpenROM()
		{
			_setupImage.SetActive(false);
			MovementSettings movementSettings = new MovementSettings(
				DeviceMode.PadUnimanual,
				LocationPointer.dataToMatlab.selectedArm,
				MovementDirection.BothDirections,
				JointType.None
			);
			LocationPointer.dataToMatlab.SetMovement(movementSettings);
			_romSet.GetComponent<RangeOfMotionSetter>().SetupObject(ExitTremor, CloseROM);
			_romSet.SetActive(true);
		}
	}
}
