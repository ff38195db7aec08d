/*
 * Prints the profiler's top-level nodes about once per second of game time.
 */
using UnityEngine;

public class SyberioProfilerComponent : SyberioExplicitSingletonComponent<SyberioProfilerComponent>
{
    private double totalTime = 0;

    public void Start()
    {
        SyberioExplicitSingletonComponent<SyberioProfilerComponent>.Instance = this;
    }

    public void Update()
    {
        // Time.deltaTime is scaled, so no reports appear while the time scale is zero.
        totalTime += Time.deltaTime;
        if (totalTime >= 1.0f)
        {
            // Root is never timed, so its children are printed instead, each against its own time
            // so its line reads 100%. Nodes with no elapsed time are skipped.
            foreach (var profiler in SyberioProfiler.RootSyberioProfiler)
            {
                if (0 < profiler.ElapsedTime)
                    profiler.Print(profiler.ElapsedTime);
            }
            totalTime = 0;
        }
    }
}
