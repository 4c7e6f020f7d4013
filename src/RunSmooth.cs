/*
 * Moves its object along targetVector3S, picking a new target every 0.2 seconds and gliding from
 * its current position to that point over the same 0.2 seconds. GetNewTarget, driven by
 * InvokeRepeating, advances a wrapping index and records the start position; Update interpolates
 * between the two.
 */
using UnityEngine;

public class RunSmooth : MonoBehaviour
{
    public Vector3[] targetVector3S;

    Vector3 _startPosition;
    Vector3 _targetVector3;
    int _currentPointer;
    float _elapsedTimeSinceLastUpdate;

	void Start()
	{
        InvokeRepeating("GetNewTarget", 0, 0.2f);
	}

    void GetNewTarget()
    {
        // The index advances before it is used, so the first target is element 1 when there are
        // two or more points.
        _currentPointer++;

        if (_currentPointer >= targetVector3S.Length)
        {
            _currentPointer = 0;
        }
        _targetVector3 = targetVector3S[_currentPointer];
        _startPosition = transform.position;
        _elapsedTimeSinceLastUpdate = 0;
    }

	void Update ()
    {
        _elapsedTimeSinceLastUpdate += Time.deltaTime;
        // Uses the same 0.2 s period as the InvokeRepeating call. Lerp clamps fractions above 1,
        // so the object waits at the target if the next one comes late.
        var percentage = _elapsedTimeSinceLastUpdate / 0.2f;
        transform.position = Vector3.Lerp(_startPosition, _targetVector3, percentage);
	}
}
