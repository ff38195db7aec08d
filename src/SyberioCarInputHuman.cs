using UnityEngine;

/// <summary>
/// The player's driving input, fed to the car on the same object once the race has started.
/// A phone with its game controller open (its secondary touch pad on) drives with the pad and the
/// controller's axes and buttons. Any other touch device (one with touches or an accelerometer
/// reading; a desk machine reads none) drives by touch and tilt. Otherwise the keyboard and
/// game-pad axes drive.
/// </summary>
public class SyberioCarInputHuman : MonoBehaviour
{
    public bool allowGamepad = true;
    public bool allowKeyboard = true;
    public bool allowMouse = false;
    public string ThrottleAxisName = "Throttle";
    public string ResetButton = "Reset";

    protected float lastSteering = 0.0f;
    protected float lastThrottle = 0.0f;

    public SyberioCar ControlledCar { get; private set; }

    /// <summary>
    /// True while the phone's game controller (its secondary touch pad) is available.
    /// </summary>
    public bool PhoneControllerEnabled { get; private set; }

    public virtual void Start()
    {
        ControlledCar = GetComponent<SyberioCar>();
    }

    void Update()
    {
        if (null == ControlledCar || SyberioGameSession.Instance.IsPaused
            || (SyberioRace.InstanceExists && !SyberioRace.Instance.RaceStarted))
        {
            return;
        }

        PhoneControllerEnabled = AndroidInput.secondaryTouchEnabled;
        if (PhoneControllerEnabled)
        {
            // The pad overrides the controller's axes while it is touched.
            handleCommonInput();
            handleAndroidTouch2();
        }
        else if (Input.touches.Length > 0 || Input.acceleration != Vector3.zero)
        {
            handleAndroidTouch();
            handleAndroidAccelerometer();
        }
        else
        {
            handleCommonInput();
        }
    }

    /// <summary>
    /// Keyboard and game-pad: steering, throttle and handbrake axes, and the reset button that puts
    /// the car back on the path.
    /// </summary>
    public virtual void handleCommonInput()
    {
        if (allowGamepad || allowKeyboard)
        {
            lastSteering = Input.GetAxis("Steering");
            lastThrottle = Input.GetAxis(ThrottleAxisName);
            ControlledCar.InputSteeringValue(lastSteering);
            ControlledCar.InputThrottleValue(lastThrottle);
            ControlledCar.InputHandbrakeValue(Input.GetAxis("Handbrake") > 0.0f);

            if (Input.GetButtonDown(ResetButton))
            {
                SyberioPathNode closestNode = null;
                ControlledCar.ResetOnPath(ref closestNode);

                SyberioCarCamera carCam = Camera.main.GetComponent<SyberioCarCamera>();
                if (null != carCam)
                {
                    carCam.FollowerCameraSyncToVehicle();
                }
            }
        }
    }

    /// <summary>
    /// Touches on the screen; the game's input overrides this.
    /// </summary>
    public virtual void handleAndroidTouch()
    {
    }

    /// <summary>
    /// Touches on the phone controller's pad; the game's input overrides this.
    /// </summary>
    public virtual void handleAndroidTouch2()
    {
    }

    /// <summary>
    /// Tilt; the game's input overrides this.
    /// </summary>
    public virtual void handleAndroidAccelerometer()
    {
    }
}
