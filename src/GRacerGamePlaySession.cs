using UnityEngine;

/// <summary>
/// The menu's choices of track, car and skin, carried into the race.
/// </summary>
public class GRacerGamePlaySession : SyberioLazySingletonComponent<GRacerGamePlaySession>
{
    public GRacerRace.ETracks Track = GRacerRace.ETracks.Track01;
    public GRacerRace.ECarPrefabs PlayerCarPrefab = GRacerRace.ECarPrefabs.AstonMartin;
    public int CarSkin = 0;

    /// <summary>
    /// Gold times in seconds, indexed by track.
    /// </summary>
    private static readonly float[] goldTimes = { 120.0f, 135.0f };

    public static float getGoldTime(GRacerRace.ETracks track)
    {
        return goldTimes[(int)track];
    }
}
