// Stand-in for the steering library's Tick: how many seconds pass between a steering's recomputations, and whether one is due.
using UnityEngine;

namespace UnitySteer.Helpers
{
	[System.Serializable]
	public class Tick
	{
		[SerializeField]
		private float tickLapse = 0.1f;
		private float nextTickTime;

		public float TickLapse
		{
			get { return tickLapse; }
			set { tickLapse = value; }
		}

		/// <summary>
		/// True on the first call and then once TickLapse seconds of game time have passed since the last true.
		/// </summary>
		public bool ShouldTick()
		{
			if (Time.time < nextTickTime)
			{
				return false;
			}
			nextTickTime = Time.time + tickLapse;
			return true;
		}
	}
}
