/*
 * Pacejka-form tire formulas give longitudinal and lateral force from vertical load and slip, with
 * coefficients held in public arrays.
 */
using UnityEngine;

public class SyberioCarDebugInfo : MonoBehaviour {

   public bool Active = false;

   public bool useWheelDebugInfo = false;

   //Pacejka coefficients
   public float[] pacejkaA = new float[14] {
      1.0f,-60.0f,1688.0f,4140.0f,6.026f,0.0f,-0.3589f,
      1.0f,0.0f,-0.006111f,-0.03244f,0.0f,0f,0f
   };

   public float[] pacejkaB = new float[11] {
      1.0f,-60.0f,1588.0f,0.0f,229.0f,0.0f,0.0f,
      0.0f,-10.0f,0.0f,0.0f
   };

   /// <summary>
   /// Load is scaled by 0.001 and slip by 100, then pacejkaB gives peak c7, stiffness factor c8,
   /// shifted slip c9 and curvature c10; the result is c7 * sin(B0 * atan(c9*c8 + c10*(atan(c9*c8)
   /// - c9*c8))).
   /// </summary>
   public float CalcLongitudinalForce(float Fz, float slip) {
      Fz *= 0.001f;
      slip *= 100f;
      float c6 = pacejkaB[1] * Fz + pacejkaB[2];
      float c7 = c6*Fz;
      float c8 = (pacejkaB[3] * Fz + pacejkaB[4])*Mathf.Exp(-pacejkaB[5]*Fz)/(pacejkaB[0] * c6);
      float c9 = slip+pacejkaB[9] * Fz + pacejkaB[10];
      float c10 = pacejkaB[6] * Fz * Fz + pacejkaB[7] * Fz + pacejkaB[8];

      float Fx = c7 * Mathf.Sin(pacejkaB[0] * Mathf.Atan(c9 * c8 + c10 * (Mathf.Atan(c9*c8) - c9*c8)));

      return Fx;
   }

   /// <summary>
   /// Load is scaled by 0.001 and the slip angle goes from radians to degrees; pacejkaA builds the
   /// same sine-of-arctangent curve, and c8 is added as a vertical shift.
   /// </summary>
   public float CalcLateralForce(float Fz, float slipAngle) {

      Fz *= 0.001f;
      slipAngle *= Mathf.Rad2Deg;
      float c2 = (pacejkaA[1] * Fz + pacejkaA[2]);
      float c3 = c2 * Fz;
      float c4 = (pacejkaA[3] * Mathf.Sin(2.0f * Mathf.Atan(Fz / pacejkaA[4])))/(pacejkaA[0] * c2 * Fz);
      float c5 = slipAngle + pacejkaA[9] * Fz + pacejkaA[10];
      float c6 = pacejkaA[6] * Fz + pacejkaA[7];
      float c8 = pacejkaA[12] * Fz + pacejkaA[13];
      float Fy = c3 * Mathf.Sin(pacejkaA[0] * Mathf.Atan(c5 * c4 + c6 * (Mathf.Atan(c5*c4) - c5*c4))) + c8;

      return Fy;
   }

}
