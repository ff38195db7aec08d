/*
 * Adds powerup use to the AI driver: after the base Update, and only while the car is within
 * powerupUsageRadiusSquared of the main camera, it inspects both powerup slots. Shields and
 * shockwaves are fired directly by 0-based slot, while homing missiles and boosts are requested
 * through InputPowerUpValue with 1-based indices. Homing checks run once per targetingInterval
 * checks, and a shared static offset staggers them across AI cars.
 */
using System.Xml.Serialization;
using UnityEngine;

public class GRacerCarInputAI : SyberioCarInputAI
{
	static int targetingInterval = 80;
	int targetingTimer;
	static int targetingIntervalOffset;

	GRacerCar controlledCar;

	/// <summary>
	/// This is a squared distance, so 30000 means roughly 173 units from the camera; AI cars
	/// farther away never use powerups.
	/// </summary>
	public float powerupUsageRadiusSquared = 30000f;

	public override void Start()
	{
		base.Start();

		controlledCar = ControlledCar as GRacerCar;
		// Each new AI starts 7 frames later than the previous one, wrapping within the interval, so
		// homing checks of several cars don't land on the same frame.
		targetingTimer = targetingInterval + targetingIntervalOffset;
		targetingIntervalOffset = (targetingIntervalOffset + 7) % targetingInterval;
	}

	public override void Update()
	{
		if( null != controlledCar )
		{
			base.Update();
			float distanceToCamSqr = ( transform.position - Camera.mainCamera.transform.position ).sqrMagnitude;
			if( distanceToCamSqr < powerupUsageRadiusSquared )
			{
				CheckPowerups();
			}
		}
	}

	void CheckPowerups()
	{
		//use shield if hitting a missile targeted at me or someone else
		if( controlledCar.TargetingMissileCount > 0 )
		{
			if( controlledCar.powerUps[0] == EPowerUpType.Shield )
			{
				controlledCar.UsePowerUp(0);
			}
			else if( controlledCar.powerUps[1] == EPowerUpType.Shield )
			{
				controlledCar.UsePowerUp(1);
			}
		}

		//use shockwave if a car is too close
		if( controlledCar.powerUps[0] == EPowerUpType.Shockwave || controlledCar.powerUps[1] == EPowerUpType.Shockwave )
		{
			if( SyberioRace.Instance.GetDistanceToNearestCarFromCar( controlledCar ) <= 20f )
			{
				if( controlledCar.powerUps[0] == EPowerUpType.Shockwave )
				{
					controlledCar.UsePowerUp(0);
				}
				else if( controlledCar.powerUps[1] == EPowerUpType.Shockwave )
				{
					controlledCar.UsePowerUp(1);
				}
			}
		}

		checkHomingMissiles();
		checkBoosts();
	}

	void checkHomingMissiles()
	{
		if( controlledCar != null )
		{
			// A timer starting at 87 makes the first homing check on the 87th call and then every
			// 80 calls after that; calls only happen while the car is near the camera.
			targetingTimer--;
			if( targetingTimer <= 0 )
				targetingTimer = targetingInterval;
			else
				return; // return to avoid per-frame GetCarInFrontOfCar() calls

			// Slot 0 maps to index 1 and slot 1 maps to index 2; -1 means no homing missile is
			// held.
			int itemIndex = -1;
			if( controlledCar.powerUps[0] == EPowerUpType.Homing )
				itemIndex = 1;
			else if( controlledCar.powerUps[1] == EPowerUpType.Homing )
				itemIndex = 2;
			if( itemIndex != -1 )
			{
				SyberioCar carToTarget = SyberioRace.Instance.GetCarInFrontOfCar(controlledCar);
				if( carToTarget )
				{
					controlledCar.InputPowerUpValue( itemIndex, true );
				}
			}
		}
	}

	void checkBoosts()
	{
		if( controlledCar == null )
		{
			return;
		}

		int itemIndex = -1;
		if( controlledCar.powerUps[0] == EPowerUpType.Boost )
			itemIndex = 1;
		else if( controlledCar.powerUps[1] == EPowerUpType.Boost )
			itemIndex = 2;
		if( itemIndex == -1 )
		{
			return;
		}

		// A boost is used only while the current path target node is flagged as an AI boost node.
		if( null != PathSteering.TargetNode && PathSteering.TargetNode.isAIBoostNode )
		{
			controlledCar.InputPowerUpValue( itemIndex, true );
		}
	}
}
