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
			// The sprite hides and the hit sound plays for one second before the parent is told
			// and the object deactivates.
			yield return new WaitForSeconds(1);
			
			_parentScript.CenterReached();
			gameObject.SetActive(false);
			GetComponent<SpriteRenderer>().enabled = true;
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
