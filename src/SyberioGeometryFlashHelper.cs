/*
 * Blinks a set of objects by toggling their visibility every FlashPeriodSec for FlashTimeSec
 * seconds, then leaves them visible and removes this component. Example: the defaults of 2.5 and
 * 0.5 seconds give about five toggles.
 */
using UnityEngine;

public class SyberioGeometryFlashHelper : MonoBehaviour
{
    public float FlashPeriodSec = .5f;
    public float FlashTimeSec = 2.5f;
    public GameObject[] FlashObjects;
    public bool StartVisible;
    private float lifeTimer;
    private float flashTimer;
    private bool visible;

    public void Start()
    {
        if (FlashObjects == null)
        {
            // With no list assigned, the component flashes its own GameObject.
            print("Setting default flash object");
            FlashObjects = new GameObject[] { this.gameObject };
        }

        lifeTimer = FlashTimeSec;
        flashTimer = FlashPeriodSec;
        this.SetFlashObjectsVisible(StartVisible);
    }

    public void Update()
    {
        // A negative FlashTimeSec skips this block entirely, so flashing then never stops.
        if (lifeTimer >= 0)
        {
            if (0 > (lifeTimer -= Time.deltaTime))
            {
                if (!visible)
                {
                    SetFlashObjectsVisible(true);
                }

                // Only this component is destroyed, not the GameObject, and the objects are forced
                // visible first so the blinking never ends hidden.
                Destroy(this);
                return;
            }
        }

        if (0 >= (flashTimer -= Time.deltaTime))
        {
            flashTimer = FlashPeriodSec;
            SetFlashObjectsVisible(!visible);
        }
    }

    private void SetFlashObjectsVisible(bool visible)
    {
        if (FlashObjects != null)
        {
            this.visible = visible;

            for (int i = FlashObjects.Length - 1; i >= 0; i--)
            {
                if (FlashObjects[i] != null)
                {
                    FlashObjects[i].SetVisible(visible);
                }
            }
        }
    }
}
