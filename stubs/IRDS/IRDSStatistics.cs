// Stand-in for iRDS's IRDSStatistics (starts the race and keeps the drivers ordered by race position).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds one list of the race's cars. It is reordered in place (finished cars by finishing
/// order, then the rest by distance covered, then by grid slot), so a list handed out keeps
/// following the race.
/// </summary>
public class IRDSStatistics : MonoBehaviour
{
    private readonly List<IRDSCarControllerAI> _drivers = new List<IRDSCarControllerAI>();
    private int _finishedCount;

    public void StartTheRace()
    {
        foreach (IRDSCarControllerAI car in FindObjectsOfType<IRDSCarControllerAI>())
        {
            AddCar(car);
        }

        UpdatePositions();
        foreach (IRDSCarControllerAI car in _drivers.ToArray())
        {
            car.BeginRace();
        }
    }

    public List<IRDSCarControllerAI> GetAllDriversList()
    {
        return _drivers;
    }

    internal void AddCar(IRDSCarControllerAI car)
    {
        if (!_drivers.Contains(car))
        {
            _drivers.Add(car);
        }
    }

    internal void RemoveCar(IRDSCarControllerAI car)
    {
        _drivers.Remove(car);
    }

    /// <summary>Gives the car its finishing place and reorders at once.</summary>
    internal void Finish(IRDSCarControllerAI car)
    {
        AddCar(car);
        car.FinishingPlace = ++_finishedCount;
        UpdatePositions();
    }

    private void LateUpdate()
    {
        UpdatePositions();
    }

    private void UpdatePositions()
    {
        List<IRDSCarControllerAI> order = _drivers
            .Where(car => car != null)
            .OrderBy(car => car.FinishingPlace > 0 ? car.FinishingPlace : int.MaxValue)
            .ThenByDescending(car => car.Distance)
            .ThenBy(car => car.myGridPosition)
            .ToList();
        _drivers.Clear();
        _drivers.AddRange(order);
        for (int i = 0; i < _drivers.Count; i++)
        {
            _drivers[i].racePosition = i + 1;
        }
    }
}
