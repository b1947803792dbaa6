using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = CoreController.GameState;

// The engine stand-in's world is static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the start program's scene in a temporary save folder and plays it as the player does.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected GameScene Scene;

    protected SceneTest()
    {
        Scene = GameScene.Build(Folder);
    }

    public void Dispose()
    {
        Directory.Delete(Folder, true);
    }

    protected AppController App => Scene.App;
    protected CoreController Core => Scene.Core;
    protected AmbianceController Ambiance => AmbianceController.Instance;

    /// <summary>Quits the app and starts the same save again.</summary>
    protected void Reload()
    {
        Scene = GameScene.Build(Folder);
    }

    protected string Do(string line) => Scene.Do(line);

    protected void Wait(float seconds) => Do("wait " + seconds.ToString(CultureInfo.InvariantCulture));

    protected T Asset<T>(string name) => (T)Scene.Assets[name];

    protected T Get<T>(string name) => Scene.Find(name).GetComponent<T>();

    /// <summary>An object by path: a scene object's name, then child names ("(Clone)" may be left out).</summary>
    protected GameObject At(string path)
    {
        var names = path.Split('/');
        var go = Scene.Find(names[0]);
        foreach (var name in names.Skip(1))
        {
            go = Child(go, name);
        }
        return go;
    }

    protected static GameObject Child(GameObject go, string name) =>
        go?.transform.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name || g.name == name + "(Clone)");

    protected bool IsShown(string path) => At(path) is GameObject go && go.activeInHierarchy;

    protected string TextOf(string path) => At(path).GetComponent<TextWrapper>().text;

    /// <summary>Lets time pass until the condition holds (fails after maxSeconds).</summary>
    protected void Until(Func<bool> condition, float maxSeconds = 30)
    {
        for (float t = 0; !condition(); t += .1f)
        {
            Assert.True(t < maxSeconds, "timed out");
            Wait(.1f);
        }
    }

    protected void Go()
    {
        Do("call App Go");
        Until(() => Core.CurrentState == State.STARTED);
    }

    protected HitTarget[] Live(Component root) => root.GetComponentsInChildren<HitTarget>().Where(t => !t.Dead).ToArray();

    protected Vector3 Origin => Scene.Find(Core.IsRightCanon() ? "RightThrowOrigin" : "ThrowOrigin").transform.position;

    /// <summary>Aims at the target and taps (holding the aim is enough while an auto-fire section fires).</summary>
    protected void Shoot(Component target, bool tap = true, float wait = .3f)
    {
        var dir = target.transform.position - Origin;
        Core.Aim(dir);
        if (tap)
        {
            Core.Throw(dir);
        }
        Wait(wait);
    }

    /// <summary>Throws at the section's live targets, bombs first, until it ends; in auto-fire, one tap then aims.</summary>
    protected void ClearSection()
    {
        Until(() => Core.CurrentState == State.STARTED);
        var section = Core.CurrentSection;
        for (int i = 0; i < 100 && Core.CurrentState == State.STARTED && Core.CurrentSection == section && Live(section).Length > 0; i++)
        {
            if (section.autoFire)
            {
                foreach (var target in Live(section))
                {
                    Shoot(target, Core.firstBallTime < 0, .15f);
                }
                Wait(.3f);
            }
            else
            {
                Shoot(Live(section).OrderBy(t => t is Bomb ? 0 : 1).First());
            }
        }
        Until(() => Core.CurrentState != State.STARTED || Core.CurrentSection != section);
    }

    /// <summary>Plays the sections until the level ends.</summary>
    protected void PlayLevel()
    {
        Go();
        for (int i = 0; i < 20 && Core.CurrentState != State.LEVEL_TRANSITION; i++)
        {
            ClearSection();
            Until(() => Core.CurrentState == State.STARTED || Core.CurrentState == State.LEVEL_TRANSITION);
        }
        Assert.Equal(State.LEVEL_TRANSITION, Core.CurrentState);
    }

    /// <summary>The HUD's section bar, one slot prefab name per section.</summary>
    protected string[] SectionBar() => At("Game/Sections").transform.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")).ToArray();

    /// <summary>Throws the section's balls into the sky and waits for the game over.</summary>
    protected void Lose()
    {
        for (int i = 0; i < 20 && Core.RemainingBallCount > 0; i++)
        {
            Core.Throw(Vector3.up);
            Wait(.1f);
        }
        Until(() => Core.CurrentState == State.GAME_OVER);
    }
}
