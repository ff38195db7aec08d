/*
 * Scopes a profiler entry: constructing it pushes a node onto SyberioProfiler's stack and Dispose
 * pops it, so a using block times its body. removeOnPop discards the node after popping.
 */
using System;
using System.Reflection;

public struct SyberioProfileMarker : IDisposable
{
    private bool removeOnPop;

    public SyberioProfileMarker(string name, bool removeOnPop)
    {
        this.removeOnPop = removeOnPop;
        SyberioProfiler.Push(name);
    }

    public SyberioProfileMarker(MethodBase methodBase, bool removeOnPop)
    {
        this.removeOnPop = removeOnPop;
        SyberioProfiler.Push(methodBase);
    }

    public void Dispose()
    {
        SyberioProfiler.Pop(removeOnPop);
    }
}
