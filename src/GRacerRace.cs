using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Race setup: loads AI training data, spawns the player and random opponents, then runs the base
/// start.
/// </summary>
public class GRacerRace : SyberioRace 
{
	public enum ECarPrefabs
	{
		AstonMartin,
		GT40,
		Count,
		ComingSoon // the menu's placeholder car: past Count, so never spawned
	}
	
	public enum ETracks
	{
		Track01,
		Track02,
		Count
	}
	
	/// <summary>
	/// Typed view of the shared race singleton; it is null if that instance is not a GRacerRace.
	/// </summary>
	public static GRacerRace Instance { get { return SyberioRace.Instance as GRacerRace; } set { SyberioRace.Instance = value; } }

	public override void Start()
	{
		Instance = this;
		
		// attempt to load the AI training data
		SyberioTrainerParticle<SyberioCarInputAI> bestNNData = null;
		// The resource name is derived from the trainer type name plus ".best".
		string resName = typeof(SyberioCarTrainer).Name + ".best";
		try
		{
			TextAsset textData = Resources.Load( resName, typeof(TextAsset) ) as TextAsset;
			// If the resource is missing, textData is null and the exception is caught below; the
			// race then runs with the AI defaults.
			byte[] byteArray = Encoding.UTF8.GetBytes( textData.text );
			using( MemoryStream stream = new MemoryStream( byteArray ) )
			{
				bestNNData = SyberioTrainerParticle<SyberioCarInputAI>.Serializer.Deserialize( stream ) as SyberioTrainerParticle<SyberioCarInputAI>;
			}
		}
		catch( Exception exc )
		{
			//just log it
			Debug.Log( "Failed to deserialize training data from resource " + resName + " (" + exc.Message + ")" );
			MonoBehaviour.print( exc.StackTrace );
		}
		
		SyberioSpawnPoint[] spawnPoints = GameObject.FindObjectsOfType( typeof (SyberioSpawnPoint)) as SyberioSpawnPoint[];
		foreach( SyberioSpawnPoint sp in spawnPoints )
		{
			SyberioCar spawnedCar = null;
			string carResPath = null;
			
			//spawn a player controlled car if this is supposed to be the player 
			//car, other wise spawn a random remote controlled car
			if (sp.IsPlayerSpawnPoint)
			{
				carResPath = "Prefabs/Cars/" + SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.PlayerCarPrefab.ToString();

				carResPath += "_Mobile";

				spawnedCar = sp.SpawnCar(carResPath);
				
				//set the carSkin they selected
				SyberioSkinHelper skinHelper = spawnedCar.GetComponent<SyberioSkinHelper>();
				// The player car prefab must carry an SyberioSkinHelper; it is used without a null
				// check.
				skinHelper.ApplySkin( SyberioLazySingletonComponent<GRacerGamePlaySession>.Instance.CarSkin );

				SyberioCarController carControllerScript = spawnedCar.GetComponent<SyberioCarController>();
				if( null != carControllerScript )
				{
					// Only the player car gets one more wheel force iteration.
					carControllerScript.MaxWheelCombinedForceIterations++;
				}
			}
			else
			{
				// Random.Range with int bounds excludes the upper bound, so Count itself is never
				// picked.
				carResPath = "Prefabs/Cars/" + ( (ECarPrefabs)UnityEngine.Random.Range( 0, (int)ECarPrefabs.Count ) ).ToString();

				carResPath += "_Mobile";

				spawnedCar = sp.SpawnCar(carResPath);
			}

			if( null != spawnedCar )
			{
				if( null != bestNNData )
				{
					// load the NN data if the car is a trainable and we have autosaved values
					SyberioCarInputAI ai = spawnedCar.GetComponent<SyberioCarInputAI>();
					if( null != ai )
					{
						bestNNData.ApplyToTrainable( ai );
					}
				}
				
				//set a random skin
				if( !sp.IsPlayerSpawnPoint )
				{
					SyberioSkinHelper skinHelper = spawnedCar.GetComponent<SyberioSkinHelper>();
					
					if( null != skinHelper )
					{
						skinHelper.SetRandomSkin();
					}
				}
			}
		}

		// Runs after spawning so the base race start sees every car.
		base.Start();
	}
}
