// Stand-in for the engine maker's standard-asset post effects: plain behaviours that keep their settings and render nothing.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
}

public class SSAOEffect : MonoBehaviour
{
}

public class MotionBlur : MonoBehaviour
{
	public Shader shader;
	public float blurAmount = 0.8f;
}

public class DepthOfField : MonoBehaviour
{
}

public class BloomAndFlares : MonoBehaviour
{
}

public class Vignetting : MonoBehaviour
{
}
