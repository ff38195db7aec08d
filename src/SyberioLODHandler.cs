using UnityEngine;

/// <summary>
/// Every LODTime period it shows the LOD whose index matches the first ActiveDistances entry beyond
/// the camera distance. All other LODs are hidden.
/// </summary>
public class SyberioLODHandler : MonoBehaviour
{
	// Time offset
	public float LODTimeOffset = .5f;
	public GameObject[] LODs;
	public GameObject CurrentLod { get; private set; }
	public float[] ActiveDistances;
	public float LODTime;
	public int CurrentLODIndex;

	private void Start()
	{
		CurrentLODIndex = -1;
		
		if(LODs != null)
		{
			// Turn off all meshes at first
			for (int i=0; i < LODs.Length; i++)
			{			
				GameObject currentMesh = LODs[i];
				if(null != currentMesh)
				{
					currentMesh.SetVisible(false);
				}			
			}
		}
		else
		{
			print("Missing LOD meshes from prefab");
		}
		
		// A random start phase spreads the distance checks of many instances across different
		// frames.
		LODTime = Random.Range(0f, LODTimeOffset);
		
		// Turn on the current mesh
		if(LODs != null && ActiveDistances != null)
			SwitchLOD();
	}
	
	private void Update()
    {
		if(LODTime >= LODTimeOffset)
		{
		    LODTime = 0f;
		
			if(LODs == null)
			{
				print("Missing LOD meshes from prefab");
				return;
			}
		
			if(ActiveDistances == null)
			{
				print("Missing Active distances from prefab");
				return;
			}
		
			SwitchLOD();
		}
		else
		{
			LODTime += Time.deltaTime;
		}
	}

	/*
     * This function takes the appropriate step to change around LOD (Level of Detail) meshes. 
     * I think the best way to think about LOD is that it's as the camera gets farther away 
     * from something it should simplify the object. The active distances array takes in 
     * how far we want to be before we swap a LOD out.
     */
	private void SwitchLOD()
	{
		//Find out how far away we are away from the main camera
		Camera currentCamera = Camera.current != null ? Camera.current : Camera.main;
		Vector3 cameraWorldPos = currentCamera.transform.position;
		Vector3 thisWorldPos = this.gameObject.transform.position;
		Vector3 vectorDiff = cameraWorldPos - thisWorldPos;
		// Squared distance is compared with squared thresholds, which avoids a square root. For
		// example, ActiveDistances {10, 50} at 30 units picks index 1.
		float sqrDistance = vectorDiff.sqrMagnitude;
		
        int i = 0;
		// If every threshold is passed, i equals ActiveDistances.Length, which selects the LOD
		// after the last threshold. LODs therefore needs one more entry than ActiveDistances.
		for(; i < ActiveDistances.Length; i++)
		{
			if(ActiveDistances[i]*ActiveDistances[i] > sqrDistance)
			{
				// Here we know which LOD to use (located at the current value of i)
				break;
			}
		}
		
		// Make sure we need to change anything
        if (i != CurrentLODIndex)
        {
            CurrentLODIndex = i;
            CurrentLod = LODs[CurrentLODIndex];
        	for (int j=0; j < LODs.Length; j++)
        	{			
            	GameObject currentMesh = LODs[j];
				if(null != currentMesh)
				{
					currentMesh.SetVisible(j == i);
				}			
			}
		}
    }

	private void MakeMeshVisible(int lodIndex)
    {
		if (CurrentLODIndex < 0)
            CurrentLODIndex = 0;

		if (lodIndex != CurrentLODIndex)
        {
			if (null != CurrentLod)
			{
				CurrentLod.SetVisible( false );
			}
			
			CurrentLod = LODs[lodIndex];
			CurrentLod.SetVisible( true );
			CurrentLODIndex = lodIndex;
		}
	}
}
