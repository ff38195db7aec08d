/*
 * Swaps one material slot on a set of renderers to cycle through skins. Skins is split into equal
 * consecutive blocks, one per renderer, so a skin number picks one material from each block. The
 * next, previous and random setters wrap or pick within that count, and all of them go through
 * ApplySkin, which records currentSkinIndex.
 */
using System;
using UnityEngine;

public class SyberioSkinHelper : MonoBehaviour
{
	public Renderer[] Renderers;
	public int MaterialIndex;
	public Material[] Skins;
	
	public int currentSkinIndex = -1;

	public void Start()
	{
		for(int i = 0; i < Renderers.Length; i++)
		{
			if(Renderers != null)
			{
				// An out-of-range MaterialIndex on any renderer falls back to slot 0 with a
				// warning, since ApplySkin writes that slot on every renderer.
				if(MaterialIndex < 0 || MaterialIndex >= Renderers[i].materials.Length)
				{
					MaterialIndex = 0;
					Debug.LogWarning("Skin Helper Material Index out of bounds", this);
				}
			}
		}
		
		// A skin index preset to something other than -1 is left as it is; otherwise skin 0 is
		// applied.
		if (currentSkinIndex == -1)
        {
        	ApplySkin(0);
        }    
	}
	
	public void SetNextSkin()
    {
    	if (Skins != null)
    	{
            int newSkinIndex = currentSkinIndex + 1;
            if (newSkinIndex >= Skins.Length / Renderers.Length)
            {
            	newSkinIndex = 0;
            }
            ApplySkin(newSkinIndex);
        }
    }
	
	public void SetPreviousSkin()
    {
    	if (Skins != null)
    	{
            int newSkinIndex = currentSkinIndex - 1;
            if (newSkinIndex < 0)
            {
            	newSkinIndex = (Skins.Length / Renderers.Length) - 1;
            }
            ApplySkin(newSkinIndex);
        }
    }
    
    public void SetRandomSkin()
    {
    	if (Skins != null)
    	{
            int newSkinIndex = UnityEngine.Random.Range(0, Skins.Length / Renderers.Length);
            ApplySkin(newSkinIndex);
        }
    }

	//skinIndex is the base index for the skin in the skins array 0(index) to n
	public void ApplySkin(int skinIndex)
	{
		// Example: 6 skins over 2 renderers gives skinCount 3, and skin 1 puts Skins[1] on
		// renderer 0 and Skins[4] on renderer 1. Any remainder, such as a seventh skin, is never
		// used.
		int skinCount = Skins.Length / Renderers.Length;

		if (Skins != null && Renderers != null && skinIndex < skinCount)
		{
			for (int i = 0; i < Renderers.Length; i++)
			{
				// Renderer.materials hands back an array, and the slot change reaches the renderer
				// only when a new array is assigned back.
				Material[] oldMaterials = Renderers[i].materials;
				Material[] newMaterials = new Material[oldMaterials.Length];
				Array.Copy(oldMaterials, newMaterials, oldMaterials.Length);

				newMaterials[MaterialIndex] = Skins[skinIndex + i * skinCount];
				Renderers[i].materials = newMaterials;

				currentSkinIndex = skinIndex;
			}
		}	
	}
}
