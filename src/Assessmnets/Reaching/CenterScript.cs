using System.Collections;
using UnityEngine;

namespace Assessmnets.Reaching
{
	public class CenterScript : MonoBehaviour
	{
		[SerializeField] 
		private ReachingController _parentScript;
		[SerializeField]
		private AudioSource _hitSource;
		
		private bool _targetReached;
		private void OnEnable()
		{
			_targetReached = false;
		}

		private IEnumerator TargetReached()
		{
			GetComponent<SpriteRenderer>().enabled = false;
			_hitSource.Play();
			// The sprite hides and the hit sound plays for one second. The object deactivates
			// before the parent is told, so the parent can show it again for a new sequence.
			yield return new WaitForSeconds(1);
			
			gameObject.SetActive(false);
			GetComponent<SpriteRenderer>().enabled = true;
			_parentScript.CenterReached();
		}

		/// <summary>
		/// The flag blocks repeat triggers during that second. OnEnable clears it for the next
		/// activation.
		/// </summary>
		private void OnTriggerEnter2D(Collider2D collision)
		{
			if (!_targetReached)
			{
				StartCoroutine(TargetReached());
				_targetReached = true;
			}
		}
	}
}
