using UnityEngine;

/// <summary>
/// Engine and automatic gearbox of a car. Gear 0 is reverse, 1 neutral and 2 onwards the forward
/// gears, so gearRatios holds one ratio per gear in that order. The engine speed follows the wheel
/// speed through the current ratio; pulling away, or with the wheels held, the clutch slips and
/// the engine revs up to powerRPM with the throttle. The gearbox shifts down by the wheel speed, so
/// a slipping clutch does not hold a high gear.
/// </summary>
public class SyberioDrivetrain : MonoBehaviour
{
    public float[] gearRatios = { -3.2f, 0.0f, 3.2f, 2.1f, 1.5f, 1.15f, 0.95f };
    public float finalDriveRatio = 3.4f;
    public float maxTorque = 180.0f;
    public float idleRPM = 900.0f;
    public float powerRPM = 6000.0f;
    public float maxRPM = 7000.0f;
    public float shiftDownRPM = 3000.0f;
    public float changeDirectionSpeed = 1.0f;

    public int gear = 1;
    public float rpm = 0.0f;

    /// <summary>
    /// Picks the gear and returns the drive force at the wheels along the car's forward
    /// direction: negative in reverse.
    /// </summary>
    /// <param name="throttle">Throttle input; below zero it asks for reverse once the car has
    /// nearly stopped.</param>
    /// <param name="forwardSpeed">Speed along the car's forward direction in m/s.</param>
    /// <param name="wheelRadius">Radius of the driven wheels.</param>
    public float UpdateDrive(float throttle, float forwardSpeed, float wheelRadius)
    {
        if (throttle < 0.0f && forwardSpeed < this.changeDirectionSpeed && this.gear != 0)
        {
            this.gear = 0;
        }
        else if (throttle > 0.0f && forwardSpeed > -this.changeDirectionSpeed && this.gear < 2)
        {
            this.gear = 2;
        }

        float ratio = this.gearRatios[this.gear] * this.finalDriveRatio;
        // Throttle against the direction of the gear is braking, not drive.
        float pedal = Mathf.Clamp01(this.gear == 0 ? -throttle : throttle);
        float wheelRPM = Mathf.Abs(forwardSpeed / wheelRadius * ratio) * 60.0f / (2.0f * Mathf.PI);
        this.rpm = Mathf.Min(Mathf.Max(wheelRPM, Mathf.Lerp(this.idleRPM, this.powerRPM, pedal)), this.maxRPM);

        if (this.gear >= 2 && this.gear < this.gearRatios.Length - 1 && this.rpm > this.powerRPM)
        {
            ++this.gear;
        }
        else if (this.gear > 2 && wheelRPM < this.shiftDownRPM)
        {
            --this.gear;
        }

        // Full torque up to powerRPM, falling to none at maxRPM.
        float torque = this.maxTorque * pedal * Mathf.Clamp01((this.maxRPM - this.rpm) / (this.maxRPM - this.powerRPM));
        return torque * ratio / wheelRadius;
    }
}
