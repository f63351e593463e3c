using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scene is static: each test begins an empty one and ticks once so that the scripts start.
public class HeroTests
{
    readonly Hero hero;
    /// <summary>
    /// Counts calls of the end callbacks passed to StartRun and StartAnimateCamera.
    /// </summary>
    int ends;

    public HeroTests()
    {
        Engine.Reset();
        GameObject go = new GameObject("hero");
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        hero = go.AddComponent<Hero>();
        hero.m_fRunSpeed = 10;
        Engine.Tick();
    }

    /// <summary>
    /// Checks done before each tick and stops after 500 frames, so a callback that never fires
    /// fails an assert instead of hanging. It returns the number of frames ticked, which is 0 if
    /// done is already true. Play(() =&gt; false) always plays all 500 frames.
    /// </summary>
    internal static int Play(Func<bool> done)
    {
        int frames = 0;
        for (; frames < 500 && !done(); frames++)
        {
            Engine.Tick();
        }
        return frames;
    }

    /// <summary>
    /// Of the four Animator bools, only the one named by on may be true. Unset names read false, so
    /// passing a name outside the list expects all four off.
    /// </summary>
    void AssertFlags(string on, bool audio)
    {
        foreach (string flag in new[] { "stick_build", "attack", "move", "idle" })
        {
            Assert.Equal(flag == on, hero.GetComponent<Animator>().GetBool(flag));
        }
        Assert.Equal(audio, hero.audio.enabled);
    }

    [Fact]
    public void RunStepsAndStopsOnTheStopPoint()
    {
        hero.StartRun(() => ends++, 95);
        AssertFlags("move", true);
        Engine.Tick();
        // The hero starts at x 0 and moves m_fRunSpeed, here 10, per frame. The run to 95 must end
        // exactly there, not at 100, with one callback.
        Assert.Equal(10, hero.transform.position.x);
        Play(() => false);
        Assert.Equal((95, 1), (hero.transform.position.x, ends));
        hero.StartRun(null, 105);
        Play(() => false);
        Assert.Equal(105, hero.transform.position.x);
    }

    [Fact]
    public void JumpHoldsXAndLandsOnTheStartY()
    {
        // A click is seen only in the next frame. While idle it must leave the state IDLE.
        Engine.Click(0);
        Engine.Tick();
        Assert.Equal(EHeroState.IDLE, hero.State);
        hero.StartRun(() => ends++, 100);
        // A click during the run starts a jump. The predicate asserts that x stays 10 on every
        // frame until the state is MOVE again.
        Engine.Click(0);
        Engine.Tick();
        float top = 0;
        Play(() =>
        {
            Assert.Equal(10, hero.transform.position.x);
            top = Math.Max(top, hero.transform.position.y);
            return hero.State == EHeroState.MOVE;
        });
        // It turns to fall in the frame that passes 45, so the highest y seen between frames is 44.8.
        Assert.True(top > 44);
        Assert.Equal(0, hero.transform.position.y);
        Play(() => ends > 0);
        Assert.Equal(100, hero.transform.position.x);
    }

    [Fact]
    public void JetpackShowsBlocksJumpsAndIdleHidesIt()
    {
        Assert.False(hero.IsUseJatpack());
        // This call runs while m_jatpack is unset, so the test needs it to do nothing that throws.
        hero.UseJatpack();
        hero.SetState(EHeroState.IDLE);
        hero.m_jatpack = new GameObject("jetpack").transform;
        hero.m_jatpack.gameObject.SetActive(false);
        hero.UseJatpack();
        Assert.True(hero.IsUseJatpack());
        hero.StartRun(null, 1000);
        Engine.Click(0);
        Engine.Tick();
        // With the jetpack shown, the click must not turn the run into a jump.
        Assert.Equal(EHeroState.MOVE, hero.State);
        hero.SetState(EHeroState.IDLE);
        Assert.False(hero.IsUseJatpack());
    }

    [Fact]
    public void EachStateSetsItsOneFlag()
    {
        foreach (var (state, flag) in new[] { (EHeroState.IDLE_BUILD, "stick_build"), (EHeroState.ATTACK, "attack"), (EHeroState.IDLE, "idle") })
        {
            // Each state is entered from MOVE, so the check also proves that the previous flag was
            // cleared. Only the moving states are expected to enable the hero's audio.
            hero.SetState(EHeroState.MOVE);
            hero.SetState(state);
            AssertFlags(flag, false);
        }
        hero.SetState(EHeroState.MOVE);
        hero.SetState(EHeroState.JUMP);
        AssertFlags("move", true);
    }

    [Fact]
    public void CameraPansToTheCameraPointWhileTheGroundScrolls()
    {
        Camera camera = new GameObject("camera").AddComponent<Camera>();
        GroundScroller ground = new GameObject("ground").AddComponent<GroundScroller>();
        ground.m_fSpeed = 2;
        hero.m_cameraPoint = new GameObject("camera point").transform;
        hero.m_cameraPoint.position = new Vector3(95, 0, 0);
        hero.StartAnimateCamera(() => ends++);
        Play(() => false);
        // The ground at speed 2 ending at 18 means it scrolled on 9 frames while the camera
        // reached the point's x.
        Assert.Equal((95, 18, 1), (camera.transform.position.x, ground.transform.position.x, ends));
    }

    [Fact]
    public void DeathPlaysTheDeathClip()
    {
        hero.m_deathAudio = new AudioClip("death");
        hero.Death();
        Assert.True(hero.m_bDeath);
        Assert.Equal(new[] { hero.m_deathAudio }, hero.audio.played);
    }
}

public class StickTests
{
    readonly Stick stick;
    int drops, blocks, perfects;

    public StickTests()
    {
        Engine.Reset();
        // The box spans y 0..2 above the pivot, so its height is 2 × scale y. Drop(100) sets scale
        // 50, which gives 100.
        Collider2D box = Box(50, 4);
        box.offset = new Vector3(0, 1, 0);
        box.gameObject.AddComponent<AudioSource>();
        stick = box.gameObject.AddComponent<Stick>();
        stick.m_drop = new AudioClip("drop");
        stick.m_deathEnd = new[] { new AudioClip("end 1"), new AudioClip("end 2") };
        Engine.Tick();
    }

    /// <summary>
    /// Unlike the stick, these boxes are centred on y 0, spanning y -1..1.
    /// </summary>
    static Collider2D Box(float x, float width)
    {
        Collider2D box = new GameObject("box").AddComponent<Collider2D>();
        box.transform.position = new Vector3(x, 0, 0);
        box.size = new Vector3(width, 2, 0);
        return box;
    }

    void Drop(float length)
    {
        stick.transform.localScale = new Vector3(1, length / 2, 1);
        stick.StartDrop(() => drops++, () => blocks++, () => perfects++);
    }

    [Fact]
    public void DropTurnsToExactly270()
    {
        stick.m_endDrop = new AudioClip("end drop");
        Drop(100);
        Assert.Equal(new[] { stick.m_drop }, stick.audio.played);
        // Z stays 0 for 15 frames, then reads 354.5, then needs 16 more frames to reach 270. At
        // 270 the stick points along +x, so its end is pivot 50 plus length 100, giving 150.
        Assert.Equal(15, HeroTests.Play(() => stick.transform.rotation.eulerAngles.z != 0));
        Assert.Equal(354.5f, stick.transform.rotation.eulerAngles.z);
        Assert.Equal(16, HeroTests.Play(() => drops > 0));
        Assert.Equal(270, stick.transform.rotation.eulerAngles.z);
        Assert.Equal(new[] { stick.m_drop, stick.m_endDrop }, stick.audio.played);
        Assert.Equal(150, stick.GetEndPoint());
    }

    [Fact]
    public void DropCallsBackForTheNextBlockAndThePerfectPointOnly()
    {
        // Laid flat, the length-160 stick covers x 50..210. That reaches the next block (150..250)
        // and the mark (195..205). It has touched the active block (-50..50) from the start, and
        // that touch must not count.
        Box(0, 100).gameObject.AddComponent<Block>().m_bActive = true;
        Box(200, 100).gameObject.AddComponent<Block>();
        PerfectPoint mark = Box(200, 10).gameObject.AddComponent<PerfectPoint>();
        Drop(160);
        HeroTests.Play(() => false);
        Assert.Equal((1, 1, 1), (drops, blocks, perfects));
        Assert.False(mark.gameObject.activeInHierarchy);
    }

    [Fact]
    public void DeathTurnsFallsAndShakesTheCamera()
    {
        Transform camera = new GameObject("camera").AddComponent<Camera>().transform;
        camera.position = new Vector3(5, 5, -10);
        // Starting at 270, the stick must turn to 180 before its y drops below 0.
        stick.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 270));
        stick.m_death = stick.m_drop;
        int ends = 0, shaken = 0;
        stick.StartAnimationDeath(() => ends++);
        Assert.Equal(new[] { stick.m_death }, stick.audio.played);
        HeroTests.Play(() => stick.transform.position.y < 0);
        Assert.Equal(180, stick.transform.rotation.eulerAngles.z);
        HeroTests.Play(() =>
        {
            // Counts the frames in which the camera is off its x of 5.
            shaken += camera.position.x != 5 ? 1 : 0;
            return ends > 0;
        });
        Assert.Equal((-1000, 20), (stick.transform.position.y, shaken));
        Assert.Equal((5, 5, 1), (camera.position.x, camera.position.y, ends));
        Assert.Contains(stick.audio.played[1], stick.m_deathEnd);
    }
}
