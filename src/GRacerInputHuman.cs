using System;
using UnityEngine;

public class GRacerInputHuman : SyberioCarInputHuman
{
	GRacerCar controlledCar;

	public string PowerupButtonLeft = "PowerupLeft";
	public string PowerupButtonRight = "PowerupRight";

	private float _accelerometerThrottleFactor = 1.0f; // backing variable for t%

	public override void Start()
	{
		base.Start();

		controlledCar = ControlledCar as GRacerCar;

		// get camera reference
		controlledCarCamera = Camera.main.gameObject.GetComponent<SyberioCarCamera>();

		iPhoneSettings.screenCanDarken = false; // don't sleep!

		accelerometerYWindow = new float[accelerometerYWindowSize];

		// Every axis and button name gets the Android suffix, so the input manager must define
		// names ending in "_Android".
		ThrottleAxisName += "_Android";
		ResetButton += "_Android";
		PowerupButtonLeft += "_Android";
		PowerupButtonRight += "_Android";

		// T% deadzone
		_touchPadWidth		= ( AndroidInput.secondaryTouchWidth * 0.385f ); // magic
		_touchPadCentre		= ( _touchPadWidth / 2 );
		_touchPadRightX		= ( AndroidInput.secondaryTouchWidth - _touchPadWidth );
		_deadZoneSize		= 80.0f;
		// Dead zone as a fraction of the pad width, e.g. 80 / 400 = 0.2 on a 1039-wide surface.
		_deadZonePerc		= ( _deadZoneSize / _touchPadWidth );
	}

	private float _touchPadWidth;
	private float _touchPadCentre;
	private float _touchPadRightX;
	private float _deadZoneSize;
	private float _deadZonePerc;
	private SyberioCarCamera controlledCarCamera;
	private float[] accelerometerYWindow;
	private uint accelerometerYWindowIdx;
	private const uint accelerometerYWindowSize = 14;
	private const float cSwerveThreshhold = 0.07f;
	public const float cAccelerometerDeadzone = 0.015f;
	public const float cMaxAccelerometerTurnValue = 0.55f;
	public const float cPedalToTheMetal = 0.9f;
	public const float cAccelerometerThrottleBackFactor = 0.75f;

	public override void handleCommonInput()
	{
		if( allowGamepad || allowKeyboard || allowMouse )
		{
			if( !controlledCar )
			{
				return;
			}
			base.handleCommonInput();

			if( allowGamepad || allowKeyboard )
			{
				//  use any powerup
				if( Input.GetButtonDown( PowerupButtonLeft ) )
				{
					controlledCar.InputPowerUpValue(1, true);
				}
				if( Input.GetButtonDown( PowerupButtonRight ) )
				{
					controlledCar.InputPowerUpValue(2, true);
				}

				// use a specific power up
				if( Debug.isDebugBuild )
				{
					if( Input.GetKey( KeyCode.Alpha7 ) )
					{
						controlledCar.UseCollectable( EPowerUpType.Boost );
					}
					else if( Input.GetKey( KeyCode.Alpha8 ) )
					{
						controlledCar.UseCollectable( EPowerUpType.Homing );
					}
					else if( Input.GetKey( KeyCode.Alpha9 ) )
					{
						controlledCar.UseCollectable( EPowerUpType.Shockwave );
					}
					else if( Input.GetKey( KeyCode.Alpha0 ) )
					{
						controlledCar.UseCollectable( EPowerUpType.Shield );
					}
				}
			}
		}
	}

	public void ResetAccelYWindow ()
	{
		accelerometerYWindowIdx = 0;
		for( uint i = 0; i<accelerometerYWindowSize; i++ )
		{
			accelerometerYWindow[i] = 0f;
		}
		controlledCarCamera.avgAccelYValue = 0f;
	} // ResetAccelYWindow

	/// <summary>
	/// Touches that hit no button and no stuck car set throttle to -1 (brake/reverse); with no
	/// touch the car keeps 0.9 throttle.
	/// </summary>
	public override void handleAndroidTouch()
	{
		// start at max throttle
		float throttle = cPedalToTheMetal;

		// handle touch movement
		foreach( Touch t in Input.touches )
		{
			// convert the tap into GUI space
			Vector2 tapLocation = new Vector2( ( t.position.x - HUD.offset.x ) / HUD.scale
				, ( Screen.height - t.position.y ) / HUD.scale
			);

			// check if it's on top of a powerup button
			if( HUD.LeftPowerUpRectFudge.Contains( tapLocation ) )
			{
				if( t.phase == TouchPhase.Began )
				{
					controlledCar.InputPowerUpValue(1, true);
				}
			}
			else if( HUD.RightPowerUpRectFudge.Contains( tapLocation ) )
			{
				if( t.phase == TouchPhase.Began )
				{
					controlledCar.InputPowerUpValue(2, true);
				}
			}
			else if( controlledCar.isFlipRecovering && controlledCar.flipRecoveringTime > 2f )
			{
				// reset a car that is stuck flipping
				SyberioPathNode dummyNode = null;
				ControlledCar.ResetOnPath( ref dummyNode );

				// move camera:
				SyberioCarCamera carCam = Camera.mainCamera.GetComponent<SyberioCarCamera>();
				if( null != carCam )
				{
					carCam.FollowerCameraSyncToVehicle();
				}
			}
			// check for pause button
			else if( HUD.TimerPauseRectFudge.Contains( tapLocation ) )
			{
				if( t.phase == TouchPhase.Began )
				{
					SyberioGameSession.Instance.PauseGameSession();
				}
			}
			else
			{
				throttle = -1;
			}
		}

		controlledCar.InputThrottleValue( throttle );
	}

	public override void handleAndroidTouch2()
	{
		//
		// custom T% input
		//
		if( AndroidInput.secondaryTouchEnabled )
		{
			for( int i = 0; i < AndroidInput.touchCountSecondary; ++i )
			{
				Touch t = AndroidInput.GetSecondaryTouch( i );

				if( t.position.x < _touchPadWidth )
				{
					// steering
					lastSteering = ( t.position.x * 2 / _touchPadWidth ) - 1;

					if( lastSteering > 0 )
					{
						// Removes half the dead zone from each side and rescales, so with 0.2 a
						// raw 0.1 or less becomes 0 and raw 1 stays 1.
						lastSteering = Mathf.Max( 0, ( lastSteering - ( _deadZonePerc / 2 ) ) * 2 / ( 2 - _deadZonePerc ) );
					}
					else
					{
						lastSteering = Mathf.Min( 0, ( lastSteering + ( _deadZonePerc / 2 ) ) * 2 / ( 2 - _deadZonePerc ) );
					}

					controlledCar.InputSteeringValue( lastSteering );
				}
				else if( t.position.x > _touchPadRightX )
				{
					// throttle
					float y = t.position.y - 120;

					// Maps y to +1 at the bottom and -1 at the top, then doubling gives -2..2.
					lastThrottle = ( -y * 2 / AndroidInput.secondaryTouchHeight ) + 1;
					lastThrottle *= 2.0f;

					controlledCar.InputThrottleValue( lastThrottle );
				}
			}
		}
	}

	public override void handleAndroidAccelerometer()
	{
		// compute sum of per-frame changes:
		float avgAccelYWindow = 0f;
		// add the oldest value, which will be dropped on the next sample
		// (this avoids subtracting it later)
		float sumAccelYWindow = accelerometerYWindow[accelerometerYWindowSize - 1];
		// add the new value
		accelerometerYWindow[accelerometerYWindowIdx] = Input.acceleration.y;
		// Ring buffer; the index wraps at 14.
		accelerometerYWindowIdx = ( accelerometerYWindowIdx + 1 ) % accelerometerYWindowSize;
		// add the per-frame changes and all but the last value, which we just dropped
		for( uint i = 0; i < accelerometerYWindowSize - 1;i++ )
		{
			// Differences of neighbouring slots; across the wrap point these mix old and new
			// samples.
			avgAccelYWindow += accelerometerYWindow[i + 1] - accelerometerYWindow[i];
			sumAccelYWindow += accelerometerYWindow[i];
		}
		// normalize
		avgAccelYWindow /= (float)( accelerometerYWindowSize - 1 );
		sumAccelYWindow /= (float)( accelerometerYWindowSize );
		// The camera gets the mean tilt; avgAccelYWindow is not used further here.
		controlledCarCamera.avgAccelYValue = sumAccelYWindow;

		//
		// steering
		//
		bool turnRight = ( Input.acceleration.y < 0 );
		// Readings under 0.015 count as no tilt; larger ones are rescaled so 1 still maps to 1.
		float fakeAccelY = ( Mathf.Abs( Input.acceleration.y ) < cAccelerometerDeadzone ? 0 : ( Mathf.Abs( Input.acceleration.y ) - cAccelerometerDeadzone ) / ( 1 - cAccelerometerDeadzone ) );
		// Tilt of 0.55 or more gives full turn; below that it is scaled linearly to 0..1.
		fakeAccelY = ( fakeAccelY > cMaxAccelerometerTurnValue ? 1 : ( 1 - ( cMaxAccelerometerTurnValue - fakeAccelY ) / cMaxAccelerometerTurnValue ) );
		// (e^x - 1) / (e - 1) keeps 0 at 0 and 1 at 1 but softens small tilts, e.g. 0.5 gives
		// about 0.38.
		fakeAccelY = ( ( Mathf.Exp( fakeAccelY )-1f ) / 1.71828183f );
		lastSteering = ( turnRight ? fakeAccelY : -fakeAccelY );
		controlledCar.InputSteeringValue( lastSteering );

		// adjust throttle based on steering (don't pedal to the metal while turning)
		_accelerometerThrottleFactor = Mathf.Clamp( 1.1f - lastSteering * cAccelerometerThrottleBackFactor, 0.6f, 1f );
	}
}
