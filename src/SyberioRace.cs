using UnityEngine;

/// <summary>
/// Runs a race: gives every car its input, counts down TimeToStart, starts the cars' clocks and
/// ranks the cars when SetCarPositions is called each frame (the HUD does).
/// </summary>
public class SyberioRace : SyberioExplicitSingletonComponent<SyberioRace>
{
    public int NumLaps = 3;

    /// <summary>
    /// 1 or 2: the track named in achievements and the leaderboard it posts to.
    /// </summary>
    public int TrackNumber = 1;

    /// <summary>
    /// The AI's racing line.
    /// </summary>
    public SyberioPath Path = null;

    /// <summary>
    /// Seconds left in the countdown; the HUD shows 3-2-1 from it.
    /// </summary>
    public float TimeToStart = 3.0f;

    private float timeRaceStart = 0.0f;
    private HUD hud = null;

    public SyberioCar[] Cars { get; private set; }

    public SyberioCar PlayerCar { get; private set; }

    public bool RaceStarted { get; private set; }

    /// <summary>
    /// Seconds since the start, 0 before it.
    /// </summary>
    public float RaceTimeElapsed
    {
        get { return RaceStarted ? Time.timeSinceLevelLoad - timeRaceStart : 0.0f; }
    }

    public virtual void Start()
    {
        hud = FindObjectOfType(typeof(HUD)) as HUD;

        Cars = FindObjectsOfType(typeof(SyberioCar)) as SyberioCar[];
        foreach (SyberioCar car in Cars)
        {
            if (car.IsPlayerCar)
            {
                PlayerCar = car;
            }

            // Every car carries both inputs; the player drives the player car.
            car.SetAiEnabled(!car.IsPlayerCar);
        }
    }

    void Update()
    {
        if (!RaceStarted)
        {
            TimeToStart -= Time.deltaTime;
            if (TimeToStart <= 0.0f)
            {
                TimeToStart = 0.0f;
                RaceStarted = true;
                timeRaceStart = Time.timeSinceLevelLoad;
                foreach (SyberioCar car in Cars)
                {
                    car.StartRaceTime = timeRaceStart;
                }
            }
        }
    }

    /// <summary>
    /// Ranks the cars into CurrentPosition and hands the HUD the player's gaps to the cars ahead
    /// and behind.
    /// </summary>
    public void SetCarPositions()
    {
        SyberioCar[] ranked = (SyberioCar[])Cars.Clone();
        System.Array.Sort(ranked, CompareCars);
        for (int i = 0; i < ranked.Length; ++i)
        {
            ranked[i].CurrentPosition = i + 1;
        }

        if (null != hud && null != PlayerCar)
        {
            int player = System.Array.IndexOf(ranked, PlayerCar);
            hud.setAheadTime(player > 0 ? TimeToReach(PlayerCar, ranked[player - 1]) : 0.0f);
            hud.setBehindTime(player < ranked.Length - 1 ? TimeToReach(ranked[player + 1], PlayerCar) : 0.0f);
        }
    }

    /// <summary>
    /// Finished cars first, by finish time; then the higher lap, the higher next checkpoint and the
    /// shorter distance to it.
    /// </summary>
    private static int CompareCars(SyberioCar a, SyberioCar b)
    {
        if (a.HasFinished != b.HasFinished)
        {
            return a.HasFinished ? -1 : 1;
        }
        if (a.HasFinished)
        {
            return a.TimeRaceComplete.CompareTo(b.TimeRaceComplete);
        }
        if (a.CurrentLap != b.CurrentLap)
        {
            return b.CurrentLap.CompareTo(a.CurrentLap);
        }
        if (a.NextCheckPointValue != b.NextCheckPointValue)
        {
            return b.NextCheckPointValue.CompareTo(a.NextCheckPointValue);
        }
        return a.DistanceToNextCheckPoint().CompareTo(b.DistanceToNextCheckPoint());
    }

    /// <summary>
    /// Seconds the chasing car needs, at its present speed (at least 1 m/s), to cover the distance
    /// to where the other car is now.
    /// </summary>
    private static float TimeToReach(SyberioCar chaser, SyberioCar target)
    {
        float distance = Vector3.Distance(chaser.transform.position, target.transform.position);
        return distance / Mathf.Max(chaser.rigidbody.velocity.magnitude, 1.0f);
    }

    /// <summary>
    /// The car one position ahead of car, or null for the leader.
    /// </summary>
    public SyberioCar GetCarInFrontOfCar(SyberioCar car)
    {
        foreach (SyberioCar other in Cars)
        {
            if (other.CurrentPosition == car.CurrentPosition - 1)
            {
                return other;
            }
        }

        return null;
    }

    public float GetDistanceToNearestCarFromCar(SyberioCar car)
    {
        float nearest = float.MaxValue;
        foreach (SyberioCar other in Cars)
        {
            if (other != car)
            {
                nearest = Mathf.Min(nearest, Vector3.Distance(car.transform.position, other.transform.position));
            }
        }

        return nearest;
    }
}
