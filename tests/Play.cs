using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in has one world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's level as the host does.</summary>
internal static class Play
{
    public static void Press(KeyCode key)
    {
        Engine.SetKey(key, true);
        Engine.Step();
        Engine.SetKey(key, false);
        Engine.Step();
    }

    /// <summary>Loads the level afresh and presses Enter.</summary>
    public static Level Start()
    {
        Level level = Level.Load();
        Engine.Step();
        Press(KeyCode.Return);
        return level;
    }

    public static GameObject Named(string name) => Engine.LiveObjects.First(go => go.name == name);
    public static T Find<T>() where T : Object => Object.FindFirstObjectByType<T>();
    public static T[] All<T>() => Engine.LiveObjects.Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();
    public static Transform Child(Component c, string name) => Descendants(c.transform).First(t => t.name == name);
    public static Animator Hand => Named("Hand").GetComponent<Animator>();
    public static Transform Player => Named("Player").transform;

    private static System.Collections.Generic.IEnumerable<Transform> Descendants(Transform t)
    {
        yield return t;
        for (int i = 0; i < t.childCount; i++)
        {
            foreach (Transform d in Descendants(t.GetChild(i)))
            {
                yield return d;
            }
        }
    }

    public static void KidsAway()
    {
        foreach (KidController kid in All<KidController>())
        {
            kid.Agent.Warp(new Vector3(-7.5f, 0f, 4.5f));
        }
    }

    /// <summary>A loose or held part's root, as it lies in the scene.</summary>
    public static CostumePart LooseMask => Engine.LiveObjects.First(go => go.name == "dragon Mask" && go.transform.parent == null).GetComponent<CostumePart>();

    /// <summary>Sends the kids to a far corner, then puts the first one in front of the player.</summary>
    public static KidController KidInFrontOfPlayer(float distance)
    {
        KidsAway();
        KidController kid = All<KidController>()[0];
        kid.Agent.Warp(Player.position + Player.forward * distance);
        kid.ChangeState(new KidWaitState(kid));
        return kid;
    }
}
