/*
 * Extends the racing car with two power-up slots and the effects they trigger. Picked-up power-ups
 * land in the slot named by nextPowerUpSlot, and InputPowerUpValue or UsePowerUp spends one.
 * Spending a slot spawns a homing missile or shockwave, or activates the shield or boost objects
 * that Start attaches to the car. The prefabs are loaded into static fields once and shared by all
 * cars. Update counts the bulky-hit timer down and turns a camera colour-correction effect on
 * while the followed car is shielded, and GenerateSparks restyles collision sparks while shielded.
 */
using UnityEngine;
using System;

/// <summary>
/// Base class for any kind of car that exists in the Google Racer Universe
/// </summary>

public class GRacerCar : SyberioCar, ISyberioHomingMissileTarget, ISyberioCollectableUser<EPowerUpType>
{
    #region Power-up specific code

    /// <summary>
    /// Prefab names for all the powerups
    /// </summary>
    const string shockwavePrefabName = "Prefabs/Powerups/ShockWaveAndroid";
    const string missilePrefabName = "Prefabs/Powerups/MissileMobile";
    const string shieldPrefabName = "Prefabs/Powerups/Shield";
    const string boostPrefabName = "Prefabs/Powerups/Boost";

    #endregion Power-up specific code

    #region exposed fields

    /// <summary>
    /// Number of missiles currently homing on this car; OnTargeted adds one and OnTargetedEnd
    /// removes one, so it stays accurate only if each missile calls both exactly once.
    /// </summary>
    public int TargetingMissileCount = 0;

    /// <summary>
    /// once the car has been hit with the bulky power-up, start a timer.
    /// while the timer is running, the player will always hit bulky-wise, except mean bulky cars.
    /// this prevents players pushing against normal cars (other than "mean bulky cars").
    /// gameplay wise, this allows the player to bulky removing other contastants of the game, and get the "bulky hit" trophy.
    /// </summary>
    public float powerupForceLastHitTimer;
    /// <summary>
    /// Texture swapped onto collision sparks while the shield is active; see GenerateSparks.
    /// </summary>
    [SerializeField]
    private Texture hexTexture = null;

    /// <summary>
    /// Two slots, index 0 and 1, each holding None when empty; UseCollectable fills them and
    /// UsePowerUp empties them.
    /// </summary>
    public EPowerUpType[] powerUps = new EPowerUpType[2];
    /// <summary>
    /// Spawn points for missiles, the shield and the boost; the shield and boost fall back to the
    /// car's own transform when left unset, while MissileOffset is read directly whenever a missile
    /// is fired.
    /// </summary>
    public Transform MissileOffset, ShieldOffset, BoostOffset;
    /// <summary>
    /// Components taken from the shield and boost objects created in Start; they stay null if the
    /// prefab did not load.
    /// </summary>
    private SyberioShield shield;
    private SyberioBoost boost;


    #endregion exposed fields

    #region Internal Member Variables

    /// <summary>
    /// Static, so each prefab is loaded once and shared by every car; Start loads a prefab only
    /// while its field is still null.
    /// </summary>
    private static UnityEngine.Object missilePrefab, shockwavePrefab, shieldPrefab, boostPrefab = null;
    /// <summary>
    /// Slot the next collected power-up is written to; always 0 or 1.
    /// </summary>
    private int nextPowerUpSlot = 0;

    #endregion Internal Member Variables


    #region Constant Numerical Values


    #endregion Constant Numerical Values

    public int NumberPowerupsUsed { get; private set; }
    public bool HasCrashed { get; private set; }
    /// <summary>
    /// Set to false whenever a power-up is spent; within this class nothing sets it to true.
    /// </summary>
    public bool Passive { get; private set; }

    /// <summary>
    /// Cleared by UseCollectable the first time a pick-up lands in an occupied slot; nothing in the
    /// class sets it back.
    /// </summary>
    private bool aggressive = true;
    public bool Aggressive
    {
        get
        {
            // True only while the flag holds, both slots are empty and the car is not Passive.
            return aggressive && (PowerUp1 == EPowerUpType.None) && (PowerUp2 == EPowerUpType.None) && !Passive;
        }
    }



    /// <summary>
    /// A missing shield or boost component reads as not active.
    /// </summary>
    public bool IsShielded { get { return shield ? shield.IsActive : false; } }
    public bool IsBoosting { get { return boost ? boost.IsActive : false; } }

    /// <summary>
    /// Five colours for the spark animator's colour animation, filled in Start, with alpha falling
    /// to zero at the last step.
    /// </summary>
    private Color[] blueSparks = new Color[5];

    /// <summary>
    /// Get what power-up is in the first slot
    /// </summary>
    public EPowerUpType PowerUp1
    {
        get { return powerUps[0]; }
    }

    /// <summary>
    /// Get what power-up is in the second slot
    /// </summary>
    public EPowerUpType PowerUp2
    {
        get { return powerUps[1]; }
    }

    /// <summary>
    /// Third colour-correction component on the main camera, if it has more than two; used as the
    /// shielded visual effect.
    /// </summary>
    private ColorCorrectionCurves camCurves;
    private SyberioCarCamera carCamera;

    #region MonoBehaviour Methods
    public override void Start()
    {
        base.Start();

        //Load the prefabs to allow us to fire them at a later time
        if (null == missilePrefab)
        {
            missilePrefab = Resources.Load(missilePrefabName, typeof(GameObject));

            //Must make and destroy instance of object to make sure it exists at all times
            GameObject tempObj = (GameObject)Instantiate(missilePrefab, Vector3.zero, transform.rotation);
            Destroy(tempObj);
        }
        if (null == shockwavePrefab)
        {
            shockwavePrefab = Resources.Load(shockwavePrefabName, typeof(GameObject));

            GameObject tempObj = (GameObject)Instantiate(shockwavePrefab, Vector3.zero, transform.rotation);
            Destroy(tempObj);
        }
        if (null == shieldPrefab)
        {
            shieldPrefab = Resources.Load(shieldPrefabName, typeof(GameObject));

            //Must make and destroy instance of object to make sure it exists at all times
            GameObject tempObj = (GameObject)Instantiate(shieldPrefab, Vector3.zero, transform.rotation);
            Destroy(tempObj);               
        }
        if (null == boostPrefab)
        {
            boostPrefab = Resources.Load(boostPrefabName, typeof(GameObject));
            
            //Must make and destroy instance of object to make sure it exists at all times
            GameObject tempObj = (GameObject)Instantiate(boostPrefab, Vector3.zero, transform.rotation);
            Destroy(tempObj);               
        }
        // Runs after the prefab loads, since both attach methods do nothing while their prefab is
        // null.
        AttachShield();
        AttachBoost();

        blueSparks[0] = new Color(0.7f, 0.94f, 1.0f, 0.94f);
        blueSparks[1] = new Color(0.45f, 0.67f, 0.92f, 0.86f);
        blueSparks[2] = new Color(0.13f, 0.47f, 0.74f, 0.78f);
        blueSparks[3] = new Color(0.086f, 0.37f, 0.545f, 0.455f);
        blueSparks[4] = new Color(0.012f, 0.184f, 0.455f, 0.0f);


        // Requires the main camera to carry a SyberioCarCamera; the lookup on the next line
        // dereferences it.
        carCamera = Camera.mainCamera.GetComponent<SyberioCarCamera>();

        ColorCorrectionCurves[] cameraCurves = carCamera.gameObject.GetComponents<ColorCorrectionCurves>();
        // Index 2 is taken, so fewer than three components leave camCurves null and Update skips
        // the effect.
        if (cameraCurves.Length > 2){
            camCurves = cameraCurves[2];
        }

    }

    public override void Update()
    {
        // While the session is paused nothing runs, including the base car update and the timer
        // countdown.
        if (SyberioLazySingletonComponent<SyberioGameSession>.Instance.IsPaused) {
            return;
        }
        base.Update();
        //see comment for "public float powerupForceLastHitTimer;"
        if (powerupForceLastHitTimer > 0) {
            // Counts down in frame time and clamps at zero, so 0 means no bulky-hit window is
            // open.
            powerupForceLastHitTimer -= Time.deltaTime;
            if (powerupForceLastHitTimer < 0) {
                powerupForceLastHitTimer = 0;
            }
        }

        if(camCurves!=null){

            // Every car with camCurves writes the same value here, based on the car the camera
            // follows rather than this car; if that car is not a GRacerCar the effect keeps its
            // current state.
            GRacerCar targetCar = carCamera.TargetCar as GRacerCar;
            if(targetCar!=null){
                // The effect shows only when post effects are enabled in the session.
                camCurves.enabled = targetCar.IsShielded && SyberioLazySingletonComponent<SyberioGameSession>.Instance.EnablePostFX;
            }

        }

    }

    public override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        // Stays true for the rest of this car's life once any collision happens.
        HasCrashed = true;
    }

    protected override GameObject GenerateSparks(ContactPoint contact)
    {
        // Only sparks the base class produced are restyled, and only while shielded.
        GameObject sparks = base.GenerateSparks(contact);

        if (null != sparks && IsShielded)
        {
            sparks.renderer.material.mainTexture = hexTexture;

            ParticleAnimator animator = sparks.GetComponent<ParticleAnimator>();
            if (null != animator)
            {
                animator.colorAnimation = blueSparks;
            }

            ParticleEmitter emitter = sparks.GetComponent<ParticleEmitter>();
            if (null != emitter)
            {
                emitter.maxEmission = Mathf.Min(Mathf.Max(rigidbody.velocity.magnitude / 2, 5), 5);
                emitter.minSize = 0;
                emitter.maxSize = 0.1f;
                // Particles move with the car's current velocity.
                emitter.localVelocity = rigidbody.velocity;
            }

            ParticleRenderer renderer = sparks.GetComponent<ParticleRenderer>();
            if (renderer)
            {
                renderer.lengthScale = Mathf.Min(Mathf.Max(rigidbody.velocity.magnitude / 10, 2), 1);
            }
        }

        // Returns the base sparks object, restyled or not.
        return sparks;
    }

    #endregion MonoBehaviour Methods

    #region IGRacerPowerupUser

	/// <summary>
	/// Only the press (active true) spends a power-up; a release is ignored. powerupId is
	/// one-based: id 1 uses slot 0, id 2 uses slot 1, and any other id indexes outside the two-slot
	/// array and throws.
	/// </summary>
	public void InputPowerUpValue(int powerupId, bool active){
        if (active) {
            UsePowerUp(powerupId - 1); //-1 to convert to zero-based coding
        }
	}

    #endregion IGRacerPowerupUser

    #region ISyberioCollectableUser<EPowerUpType>

    public bool ShouldPlaySoundOnCollection
    {
        // Only the player's car plays the pickup sound.
        get { return IsPlayerCar; }
    }

    /// <summary>
    /// Adds power-up to an available slot.
    /// </summary>
    public bool UseCollectable(EPowerUpType powerUpType)
    {
        // Landing in an occupied slot overwrites what was there and makes the car non-aggressive.
        if (EPowerUpType.None != powerUps[nextPowerUpSlot])
        {
            aggressive = false;
        }

        powerUps[nextPowerUpSlot] = powerUpType;
        // Toggles between 0 and 1: with both slots empty and next at 0, two pick-ups fill slot 0
        // then slot 1 and leave next at 0 again. It always returns true, so pick-ups are never
        // refused.
        nextPowerUpSlot = 1 - nextPowerUpSlot;
        
        return true;
    }

    /// <summary>
    /// Use power-up from specified slot
    /// </summary>
    public bool UsePowerUp(int slot)
    {
        // An empty slot (None) falls to default and returns false with nothing changed.
        switch (powerUps[slot])
        {
        case EPowerUpType.Homing:
            NumberPowerupsUsed++;
            FireHomingMissile();
            Passive = false;
            break;

        case EPowerUpType.Shockwave:
            NumberPowerupsUsed++;
            FireShockwave();
            Passive = false;
            break;

        case EPowerUpType.Shield:
            // The count rises and the slot is cleared even if no shield component exists; Passive
            // is cleared only when it does. Boost below follows the same pattern.
            NumberPowerupsUsed++;
            if (shield)
            {
                shield.Activate();

                Passive = false;
            }
            break;

        case EPowerUpType.Boost:
            NumberPowerupsUsed++;
            if (boost)
            {
                Passive = false;
                boost.Activate();
            }
            break;

        default:
            return false;
        }

        // The slot is emptied after any successful use.
        powerUps[slot] = EPowerUpType.None;

        // If the slot next in line is still full, point it at the slot just freed so the next
        // pick-up fills the gap. Example: slots [Homing, Shield] with next 0; using slot 1 clears
        // it, slot 0 is full, so next becomes 1.
        if (EPowerUpType.None != powerUps[nextPowerUpSlot])
        {
            nextPowerUpSlot = slot;
        }

        return true;
    }

    #endregion ISyberioCollectableUser<EPowerUpType>

    #region Programming Helpers
    private void InitHomingMissile()
    {
        if (missilePrefab)
        {
            GameObject missile = (GameObject)Instantiate(missilePrefab, MissileOffset.transform.position + rigidbody.velocity * Time.fixedDeltaTime, MissileOffset.transform.rotation);
            if (missile)
            {
                SyberioHomingMissile missileScript = missile.GetComponent<SyberioHomingMissile>();
                if (missileScript)
                {
                    missileScript.transform.position = new Vector3(0, -1000, 0);
                    missileScript.Owner = gameObject;
                    missileScript.SetTargetAndPath(null, null);
                    missileScript.rigidbody.velocity += rigidbody.velocity;
                }
            }
        }
    }

    private void FireHomingMissile()
    {
        if (missilePrefab)
        {
            // Spawns one fixed step ahead along the car's velocity so the missile starts level
            // with the moving car.
            GameObject missile = (GameObject)Instantiate(missilePrefab, MissileOffset.transform.position + rigidbody.velocity * Time.fixedDeltaTime, MissileOffset.transform.rotation);
            if (missile)
            {
                SyberioHomingMissile missileScript = missile.GetComponent<SyberioHomingMissile>();
                if (missileScript)
                {
                    missileScript.Owner = gameObject;
                    // The target is whichever car the race reports in front of this one; with
                    // none, the missile gets no target or path.
                    GRacerCar target = SyberioExplicitSingletonComponent<SyberioRace>.Instance.GetCarInFrontOfCar(this) as GRacerCar;
                    if (target)
                    {
                        missileScript.SetTargetAndPath(target, SyberioExplicitSingletonComponent<SyberioRace>.Instance.Path);
                    }
                    else
                    {
                        missileScript.SetTargetAndPath(null, null);
                    }
                    // Adds the car's velocity on top of the missile's own launch velocity.
                    missileScript.rigidbody.velocity += rigidbody.velocity;
                }
            }
        }
    }

    private void AttachShield()
    {
        if (null != shieldPrefab)
        {
            // Falls back to the car itself when no offset transform is set.
            Transform attachPoint = (null == ShieldOffset) ? transform : ShieldOffset;
            GameObject shield = (GameObject)Instantiate(shieldPrefab, attachPoint.position, attachPoint.rotation);
			if(null != shield)
			{
				// Parented so the shield follows the car; the next lines require the prefab to
				// carry a SyberioShield component.
				shield.transform.parent = attachPoint;
				this.shield = shield.GetComponent<SyberioShield>();
                this.shield.Owner = gameObject;
			}
        }
    }

    private void AttachBoost()
    {
        if (null != boostPrefab)
        {
            // Same pattern as AttachShield: parent the boost object to its offset or the car, then
            // keep its SyberioBoost component.
            Transform attachPoint = (null == BoostOffset) ? transform : BoostOffset;
            GameObject boost = (GameObject)Instantiate(boostPrefab, attachPoint.position, attachPoint.rotation);
			if(null != boost)
			{
				boost.transform.parent = attachPoint;
				this.boost = boost.GetComponent<SyberioBoost>();
                this.boost.Owner = gameObject;
			}
        }
    }

    private void InitShockwave()
    {
        if (shockwavePrefab)
        {
            GameObject shockwave = (GameObject)Instantiate(shockwavePrefab, transform.position, transform.rotation);
            if (shockwave)
            {
                SyberioShockwave script = shockwave.GetComponent<SyberioShockwave>();
                if (script)
                {
                    script.Owner = gameObject;
                    script.CheckPlayer = IsPlayerCar;
                }
            }
        }
    }

    /// <summary>
    /// Spawns the shockwave at the car's position; CheckPlayer receives whether this is the
    /// player's car.
    /// </summary>
    private void FireShockwave()
    {
        if (shockwavePrefab)
        {
            GameObject shockwave = (GameObject)Instantiate(shockwavePrefab, transform.position, transform.rotation);
            if (shockwave)
            {
                SyberioShockwave script = shockwave.GetComponent<SyberioShockwave>();
                if (script)
                {
                    script.Owner = gameObject;
                    script.CheckPlayer = IsPlayerCar;
                }
            }
        }
    }

    #endregion Programming Helpers

    #region Helpers

    public void OnTargeted ()
    {
        TargetingMissileCount++;
    }
    public void OnTargetedEnd ()
    {
        TargetingMissileCount--;
    }

    #endregion Helpers

    #region Gameplay helpers

    /// <summary>
    /// Strictly lower: a time equal to the gold time returns false.
    /// </summary>
    public bool BetterThanGoldTime(){
        // True when the race time is lower than the track's gold time.
        return GRacerGamePlaySession.getGoldTime(SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.Track) > CurrentRaceTime;
    }


    #endregion Gameplay helpers

    #region ISyberioHomingMissileTarget
    /// <summary>
    /// Explicit interface member that gives the missile-target interface the car's own transform.
    /// </summary>
    Transform ISyberioHomingMissileTarget.transform { get { return transform; } }
    #endregion ISyberioHomingMissileTarget
}
