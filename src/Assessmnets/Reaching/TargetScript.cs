/*
 * A single reaching target that decides between a hit and a miss and reports it to its
 * ReachingController. Update adds up the time the player spends inside the collider and, once that
 * reaches _maxStayTime, marks the hit and runs a coroutine. The coroutine shows success, reports
 * the hit and destroys the target after one second. If the total time since spawn reaches
 * _maxWaitTime first, the target reports a miss and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class TargetScript : MonoBehaviour
    {
        [SerializeField] private Sprite _successSprite;
        [SerializeField] private Color _sucessColor = Color.white;
        private ReachingController _parentScript;
        private float _timePassed;
        
        private float _maxWaitTime = 10f;
        /// <summary>
        /// Read from the collider in Start and restored whenever the player leaves.
        /// </summary>
        private float _enteringColliderRadious;
        [SerializeField] private float _exitingColliderRadious;
        private float _maxStayTime = 0.5f;
        private float _stayTime;
        private bool _playerInsideCircle;
        /// <summary>
        /// Set before the success coroutine starts, so Update stops counting and never reports a
        /// second hit or a miss afterwards.
        /// </summary>
        private bool _targetReached;

        private void Start()
        {
            _enteringColliderRadious = GetComponent<CircleCollider2D>().radius;
        }

        private void Update()
        {
            if (_targetReached)
            { return; }

            // _stayTime is not cleared on exit, so dwell time adds up across separate visits. With
            // a stay limit of 0.1 s, two visits of 0.05 s count as a hit.
            if (_playerInsideCircle)
            { _stayTime += Time.deltaTime; }

            if (_stayTime >= _maxStayTime)
            {
                _targetReached = true;
                StartCoroutine(TargetReached());
            }
                
            // Reports the wait limit itself rather than the elapsed time, then destroys the
            // target.
            if (_maxWaitTime <= _timePassed)
            {
                _parentScript.TargetMissed(_maxWaitTime);
                Destroy(gameObject);
            }
            
            _timePassed += Time.deltaTime;
        }
        
        public void SetData(float maxWaitTime,float maxStayTime, ReachingController parentScript)
        {
            _parentScript = parentScript;
            _maxWaitTime = maxWaitTime;
            _maxStayTime = maxStayTime;
        }

        /// <summary>
        /// The hit is reported at once with the elapsed time. Destruction waits one second so the
        /// success sprite and color stay visible.
        /// </summary>
        private IEnumerator TargetReached()
        {
            GetComponent<AudioSource>().Play();
            GetComponent<SpriteRenderer>().color = _sucessColor;
            GetComponent<SpriteRenderer>().sprite = _successSprite;
            _parentScript.TargetReached(_timePassed);
            
            yield return new WaitForSeconds(1.0f);
            
            Destroy(gameObject);
        }

        /// <summary>
        /// While the player is inside, the collider uses _exitingColliderRadious, so leaving is
        /// tested against a different boundary than entering.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collision)
        {
            _playerInsideCircle = true;
            GetComponent<CircleCollider2D>().radius = _exitingColliderRadious;
            Debug.Log("Entered");
        }     
        
        void OnTriggerExit2D(Collider2D collision)
        {
            _playerInsideCircle = false;
            GetComponent<CircleCollider2D>().radius = _enteringColliderRadious;
            Debug.Log("Exited");
        }
    }
}
