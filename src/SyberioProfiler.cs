/*
 * Builds a call tree of timing nodes, where each node is a list of its child nodes and a static
 * stack holds the path being timed, with Root at the bottom. Push finds or creates the named child
 * of the top node, counts the call and starts its work stopwatch; Pop stops it and may remove it.
 * Print logs a subtree as percentages and then resets it, so each print covers the time since the
 * previous one. Root itself is never timed, so its ElapsedTime stays zero.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class SyberioProfiler : List<SyberioProfiler>
{
    private static SyberioProfiler rootSyberioProfiler;
    private static SyberioProfiler previous;
    private static Stack<SyberioProfiler> stack;

    private string name;
    private long callCount;
    private int level;
    /// <summary>
    /// overhead measures time spent inside Push finding a child and is charged to the parent node.
    /// work measures the time between a node's Push and Pop.
    /// </summary>
    private Stopwatch overhead = new Stopwatch();
    private Stopwatch work = new Stopwatch();

    // private funcs
    private SyberioProfiler(string name, int level)
    {
        this.name = name;
        this.level = level;
        this.Reset();
    }

    static SyberioProfiler()
    {
        stack = new Stack<SyberioProfiler>(100);
        rootSyberioProfiler = new SyberioProfiler("Root", 0);
        stack.Push(rootSyberioProfiler);
    }

    public double ElapsedTime
    {
        get { return work.Elapsed.TotalSeconds; }
    }

    public double OverheadTime
    {
        get { return overhead.Elapsed.TotalSeconds; }
    }

    public long CallCount
    {
        get { return callCount; }
    }

    public string Name
    {
        get { return name; }
    }

    public static SyberioProfiler RootSyberioProfiler
    {
        get { return rootSyberioProfiler; }
    }

    // static funcs
    public static void ClearAll()
    {
        // Any exception in Push or Pop resets to here, leaving only Root on the stack. Nodes
        // already built, and their counts, are kept.
        stack.Clear();
        stack.Push(rootSyberioProfiler);
        previous = null;
    }

    private void Reset()
    {
        callCount = 0;
        work.Reset();
        overhead.Reset();
    }

    public void Print()
    {
        Print(string.Empty, ElapsedTime, ElapsedTime);
    }

    public void Print(double totalTime)
    {
        Print(string.Empty, ElapsedTime, totalTime);
    }

    // private funcs
    private void Print(string indent, double parentTime, double totalTime)
    {
        double elapsed = ElapsedTime;
        double elapsedOverhead = OverheadTime;
        // Example: a node with 0.2 s elapsed under a parent with 0.5 s, printed with a total of
        // 1.0 s, logs t20.00% p40.00%.
        Debug.Log(indent + string.Format("{0}: t{1:F2}% p{2:F2}% ({3}s, {4} calls, {5}s overhead)",
            Name,
            elapsed * 100.0 / totalTime,
            elapsed * 100.0 / parentTime,
            elapsed,
            callCount,
            elapsedOverhead));
        indent += "\t";

        foreach (SyberioProfiler child in this)
        {
            // A child's p% is against this node's elapsed time. Its t% is against the totalTime
            // passed in from the top.
            child.Print(indent, elapsed, totalTime);
        }
        // Resetting after the children print means the next report starts this whole subtree from
        // zero calls and zero time.
        Reset();
    }

    public static void Push(MethodBase methodBase)
    {
        Push(methodBase.DeclaringType.Name + ":" + methodBase);
    }

    public static void Push(string name)
    {
        try
        {
            SyberioProfiler node = null;
            SyberioProfiler current = stack.Peek();
            current.overhead.Start();
            var newLevel = current.level + 1;

            // specialize common deep recursions
            if (null != previous && newLevel == previous.level && name.Equals(previous.Name))
            {
                // The node popped most recently is reused without a scan when its depth and name
                // match, which shortcuts repeated calls at the same depth.
                node = previous;
            }
            else
            {
                // find child
                int i = current.Count - 1;
                // The scan runs from the newest child backwards. If no name matches, i ends at -1
                // and a new child is created.
                for (; i >= 0; --i)
                {
                    node = current[i];
                    if (node.name.Equals(name))
                    {
                        break;
                    }
                }

                // create child
                if (0 > i)
                {
                    node = new SyberioProfiler(name, newLevel);
                    current.Add(node);
                }
            }

            stack.Push(node);
            node.callCount++;
            // The parent's overhead stops before the child's work starts, so search time is not
            // counted as the child's work.
            current.overhead.Stop();
            node.work.Start();
        }
        catch(Exception)
        {
            SyberioProfiler.ClearAll();
        }
    }

    public static SyberioProfiler Pop(bool remove)
    {
        try
        {
            // The popped node becomes previous for Push's shortcut. Popping Root stops no timer.
            previous = stack.Pop();
            if (previous != rootSyberioProfiler)
            {
                previous.work.Stop();
                if (remove)
                {
                    // Removing the node from its parent drops its statistics; it is created afresh
                    // on the next Push of that name.
                    stack.Peek().Remove(previous);
                }
            }
            return previous;
        }
        catch(Exception)
        {
            SyberioProfiler.ClearAll();
        }
        return rootSyberioProfiler;
    }
}
