/// <summary>
/// AirborneStatus level from which a wing acts: three or more wheels down, where the car's own
/// airborne downforce stops.
/// </summary>
public static class AirtimeLevel
{
    public const int high = 3;
}
