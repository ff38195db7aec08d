using UnityEngine;

/// <summary>
/// A trigger that cars pass through in the order of CheckPointValue. The values run 1, 2, ... N
/// around the track and each NextCheckPoint links to the following one; the finish line carries
/// the highest value, its NextCheckPoint being checkpoint 1.
/// </summary>
public class SyberioCheckPoint : MonoBehaviour
{
    public int CheckPointValue = 0;
    public SyberioCheckPoint NextCheckPoint = null;

    void OnTriggerEnter(Collider other)
    {
        SyberioCar car = SyberioUtils.GetComponentFromAncestor<SyberioCar>(other.transform);
        if (null != car)
        {
            // Forwards when the car heads along this checkpoint's forward axis.
            bool forwards = Vector3.Dot(car.transform.forward, transform.forward) > 0.0f;
            car.PassCheckPoint(forwards, NextCheckPoint.CheckPointValue == 1, this);
        }
    }
}
