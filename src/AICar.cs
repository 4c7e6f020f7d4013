/*
 * Records an AI racer's lap times and logs its race start, finish and laps, using the race events
 * of the IRDSCarControllerAI on the same object. The handlers are attached in OnEnable and
 * detached in OnDisable, so they only run while the component is enabled. Start sizes the lap
 * array from the configured lap count, and each completed lap fills one slot and advances the
 * counter.
 */
using UnityEngine;

public class AICar : MonoBehaviour
{
    #region Components

    private IRDSCarControllerAI _irdsCarControllerAI;

    #endregion

    #region Properties

    public string DriverName { get; private set; }

    #endregion

    #region GameVariables

    public float[] lapTimes;

    private int _currentLapNumber;

    #endregion

    #region UnityMethods

    private void Awake()
    {
        _irdsCarControllerAI = GetComponent<IRDSCarControllerAI>();
    }

    private void Start()
    {
        lapTimes = new float[ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.laps];
    }

    private void OnEnable()
    {
        _irdsCarControllerAI.onRaceEnd += OnRaceEnd;
        _irdsCarControllerAI.onRaceStart += OnRaceStart;
        _irdsCarControllerAI.onLapCompleted += OnLapCompletedEvent;
    }

    private void OnDisable()
    {
        _irdsCarControllerAI.onRaceEnd -= OnRaceEnd;
        _irdsCarControllerAI.onRaceStart -= OnRaceStart;
        _irdsCarControllerAI.onLapCompleted -= OnLapCompletedEvent;
    }

    #endregion

    #region IRDSEventsHandling

    private void OnRaceStart()
    {
        // In career mode the name is not read here, so DriverName keeps whatever value it already
        // holds.
        if (ApplicationManager.Instance.RaceMode != DirtTrackinConstants.RaceMode.CareerMode)
        {
            DriverName = _irdsCarControllerAI.GetDriverName();
        }

        Debug.Log(string.Format("{0} started race at: {1}", DriverName, System.DateTime.UtcNow));
    }

    private void OnRaceEnd()
    {
        Debug.Log(string.Format("{0} finished race at: {1}", DriverName, System.DateTime.UtcNow));
    }

    private void OnLapCompletedEvent()
    {
        float lapTime = _irdsCarControllerAI.GetEllapsedTime();
        // The slot index is the 0-based count of laps completed so far, so lap times fill the
        // array from index 0 in race order.
        lapTimes[_currentLapNumber] = lapTime;
        Debug.Log(string.Format("{0} completed lap {1} in {2}", DriverName, _currentLapNumber, lapTime));
        _currentLapNumber++;

        // Only show messages every fifth lap
        if (_currentLapNumber % 5 == 0)
        {
            // The counter is incremented before this check, so the message uses 1-based numbers:
            // the fifth completion makes the counter 5 and posts "completed lap 5", while the log
            // above printed it as lap 4.
            NotificationManager.Instance.AddMessageToQueue(string.Format(" <color=#00a5fe>{0}</color> completed lap {1} in <color=#00a5fe>{2:0.00s}</color>", DriverName, _currentLapNumber, lapTime));
        }
    }

    #endregion

}
