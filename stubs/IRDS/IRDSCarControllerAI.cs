// Stand-in for iRDS's IRDSCarControllerAI (a car on a plain lap of fixed length: AI cars at the speed of their level, the player's car by Edy's CarControl).
using UnityEngine;

/// <summary>
/// One car of the race. After IRDSStatistics.StartTheRace it advances along the lap every frame,
/// raises onLapCompleted for each lap and onRaceEnd after IRDSLevelLoadVariables.laps laps.
/// The car also moves along transform.forward and its Rigidbody velocity follows its speed.
/// A remote (online) car is raced by its owner's game and is not moved here.
/// </summary>
public class IRDSCarControllerAI : MonoBehaviour
{
    internal enum Driver
    {
        AI,
        Player,
        Remote
    }

    public delegate void RaceEvent();

    // Metres and seconds. A lap at full gas takes about 27 s.
    private const float LapLength = 800f;
    private const float TopSpeed = 30f;
    private const float ReverseTopSpeed = 8f;
    private const float Acceleration = 10f;
    private const float BrakeDeceleration = 20f;
    private const float RollingDeceleration = 3f;
    // Each grid slot starts this far further behind the line.
    private const float GridGap = 6f;
    // AI speed as a share of TopSpeed: level 0 drives at 85 %, each level adds 0.4 %, up to 110 %.
    private const float AIBaseShare = 0.85f;
    private const float AILevelShare = 0.004f;
    private const float AIMaxShare = 1.1f;

    public RaceEvent onRaceStart;
    public RaceEvent onRaceEnd;
    public RaceEvent onLapCompleted;
    /// <summary>Zero-based grid slot.</summary>
    public int myGridPosition;
    /// <summary>1 for the leader.</summary>
    public int racePosition;
    internal Driver driver;
    internal int aiLevel;

    private string _driverName;
    private bool _isRacing;
    private float _speed;
    private int _lapsDone;
    private float _lapTime;
    private IRDSLevelLoadVariables _settings;
    private Rigidbody _body;
    private CarControl _control;

    /// <summary>Metres covered since the start line; negative on the grid behind it.</summary>
    internal float Distance { get; private set; }

    /// <summary>0 while racing, else 1 for the winner, 2 for the next ...</summary>
    internal int FinishingPlace { get; set; }

    private IRDSLevelLoadVariables Settings
    {
        get
        {
            if (_settings == null)
            {
                _settings = FindObjectOfType<IRDSLevelLoadVariables>();
            }

            return _settings;
        }
    }

    public string GetDriverName()
    {
        if (driver == Driver.Player)
        {
            return Settings.playerName;
        }

        return string.IsNullOrEmpty(_driverName) ? string.Format("Driver {0}", myGridPosition + 1) : _driverName;
    }

    public void SetDriverName(string driverName)
    {
        _driverName = driverName;
    }

    /// <summary>The running time of the current lap; inside onLapCompleted, the time of the lap just completed.</summary>
    public float GetEllapsedTime()
    {
        return _lapTime;
    }

    internal void BeginRace()
    {
        Distance = -myGridPosition * GridGap;
        _speed = 0f;
        _lapsDone = 0;
        _lapTime = 0f;
        FinishingPlace = 0;
        _body = GetComponent<Rigidbody>();
        _control = GetComponent<CarControl>();
        _isRacing = driver != Driver.Remote;
        if (onRaceStart != null)
        {
            onRaceStart();
        }
    }

    private void Update()
    {
        if (!_isRacing)
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        _speed = NextSpeed(deltaTime);
        Distance += _speed * deltaTime;
        transform.position += transform.forward * (_speed * deltaTime);
        if (_body != null)
        {
            _body.velocity = transform.forward * _speed;
        }

        if (FinishingPlace > 0)
        {
            return;
        }

        _lapTime += deltaTime;
        float line = (_lapsDone + 1) * LapLength;
        if (Distance >= line)
        {
            // The lap ended part way through this frame; the rest of the frame counts for the next lap.
            float pastLine = (Distance - line) / _speed;
            _lapTime -= pastLine;
            _lapsDone++;
            if (onLapCompleted != null)
            {
                onLapCompleted();
            }

            _lapTime = pastLine;
            if (_lapsDone >= Settings.laps)
            {
                FindObjectOfType<IRDSStatistics>().Finish(this);
                if (onRaceEnd != null)
                {
                    onRaceEnd();
                }
            }
        }
    }

    /// <summary>
    /// AI cars approach the speed of their level. The player's car is pushed by motorInput in the
    /// direction of gearInput's sign (none in neutral), and slowed toward a stop by rolling and
    /// brakeInput. A finished car rolls to a stop.
    /// </summary>
    private float NextSpeed(float deltaTime)
    {
        if (FinishingPlace > 0)
        {
            return Mathf.MoveTowards(_speed, 0f, RollingDeceleration * deltaTime);
        }

        if (driver == Driver.AI)
        {
            float share = Mathf.Min(AIMaxShare, AIBaseShare + AILevelShare * aiLevel);
            return Mathf.MoveTowards(_speed, TopSpeed * share, Acceleration * deltaTime);
        }

        float direction = _control.gearInput > 0 ? 1f : _control.gearInput < 0 ? -1f : 0f;
        float speed = _speed + direction * _control.motorInput * Acceleration * deltaTime;
        speed = Mathf.MoveTowards(speed, 0f, (RollingDeceleration + _control.brakeInput * BrakeDeceleration) * deltaTime);
        return Mathf.Clamp(speed, -ReverseTopSpeed, TopSpeed);
    }
}
