/// <summary>
/// Lists the power-up kinds; None is the first value, so it is zero.
/// </summary>
public enum EPowerUpType { None, Boost, Homing, Shockwave, Shield }
