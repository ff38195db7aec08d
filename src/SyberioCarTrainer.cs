using UnityEngine;

/// <summary>
/// Trains the race's AI drivers: training starts when the race does, and an epoch ends every
/// EpochInterval seconds. The files (SyberioCarTrainer.best.xml and SyberioCarTrainer.i.xml) go to
/// the working folder.
/// </summary>
public class SyberioCarTrainer : SyberioTrainer<SyberioCarInputAI>
{
	public float EpochInterval = 30.0f;

	private bool training;
	private float nextEpochTime;

	void Update()
	{
		if (!training)
		{
			if (SyberioRace.InstanceExists && SyberioRace.Instance.RaceStarted)
			{
				StartTraining();
				training = true;
				nextEpochTime = Time.time + EpochInterval;
			}
		}
		else if (Time.time >= nextEpochTime)
		{
			EndEpoch();
			nextEpochTime += EpochInterval;
		}
	}
}
