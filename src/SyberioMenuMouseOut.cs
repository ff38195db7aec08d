/*
 * Puts a menu item's base, specular and emission colours back to the "out" values when the mouse
 * leaves its collider.
 */
using UnityEngine;

public class SyberioMenuMouseOut : MonoBehaviour {
	public Color OutColourBase = new Color(1f,1f,1f,1f);
	public Color OutColourEmission = new Color(1f,1f,1f,1f);
	public Color OutColourSpecular = new Color(1f,1f,1f,1f);
	
	
	void OnMouseExit()
	{
		renderer.material.color = OutColourBase;
		renderer.material.SetColor ("_SpecColor", OutColourSpecular);
		renderer.material.SetColor ("_Emission", OutColourEmission);
	}
}
