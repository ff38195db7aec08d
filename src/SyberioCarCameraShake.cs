/*
 * Holds a hit state and settings for a camera shake that other code reads through the properties.
 * ShakeCamera picks a random unit direction, moves this object to the main camera's position and
 * the camera to where this object was, and turns the vignette on only when post effects are
 * enabled. It then stores the magnitude and wobble count and sets IsHit.
 */
using UnityEngine;

public class SyberioCarCameraShake : MonoBehaviour {
   bool isHit = false;
   Vignetting vignette;
   float hitMagnitude = 5f;
   int wobbleCycles = 5;

   Vector3 randomizer = Vector3.zero;

   public bool IsHit {
      get{return isHit;}
      set{isHit = value;}
   }

   public float HitMagnitude {
      get{return hitMagnitude;}
      set{hitMagnitude = value;}
   }

   public int WobbleCycles {
      get{return wobbleCycles;}
      set{wobbleCycles = value;}
   }

   void Awake() {
      vignette = Camera.main.GetComponent<Vignetting>();
   }

   void Update () {
   }

   public void ShakeCamera ( float HitMagnitude, float HitTime, int WobblesNumber ) {
      randomizer = Random.insideUnitSphere;
      randomizer.Normalize();
      // Offset from the camera to this object; adding it to the camera swaps the two positions.
      Vector3 offsetFromCamera = transform.position - Camera.main.transform.position;
      transform.position = Camera.main.transform.position;
      Camera.main.transform.position += offsetFromCamera;
      if(vignette) {
         if(SyberioGameSession.Instance.EnablePostFX) {
            vignette.enabled = true;
         } else {
            vignette.enabled = false;
         }
      }

      hitMagnitude = HitMagnitude;
      wobbleCycles = WobblesNumber;
      this.isHit = true;
   }
}
