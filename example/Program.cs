// Plays one round of the game on the Unity stand-in: builds the scene in code, as the editor would,
// and calls the scripts as the game does, frame by frame.
using System;
using System.Linq;
using UnityEngine;

float fStick = 0, fGap = 200;
if (args.Length == 0 || !float.TryParse(args[0], out fStick) || args.Length > 1 && !float.TryParse(args[1], out fGap))
{
    Console.WriteLine("usage: dotnet run --project example -- STICK [GAP]");
    return 1;
}

new GameObject("camera").AddComponent<Camera>();
GroundScroller ground = new GameObject("ground").AddComponent<GroundScroller>();
ground.m_fSpeed = -2;
Transform cameraPoint = new GameObject("camera point").transform;
cameraPoint.position = new Vector3(fGap, 0, 0);

GameObject heroObject = new GameObject("hero");
heroObject.AddComponent<Animator>();
heroObject.AddComponent<AudioSource>();
Hero hero = heroObject.AddComponent<Hero>();
hero.m_fRunSpeed = 5;
hero.m_fHalfSize = 10;
hero.m_cameraPoint = cameraPoint;
hero.m_jatpack = new GameObject("jetpack").transform;
hero.m_jatpack.gameObject.SetActive(false);
hero.m_deathAudio = new AudioClip("hero death");

// Two blocks 100 wide with their tops at y 0; the hero stands on the first one.
Box(0, 100, 100).gameObject.AddComponent<Block>().m_bActive = true;
Box(fGap, 100, 100).gameObject.AddComponent<Block>();
Box(fGap, 10, 2).gameObject.AddComponent<PerfectPoint>();

// The stick's pivot is at its bottom, on the first block's edge: at scale 1 it is 2 units long.
Collider2D stickBox = Box(50, 4, 2);
stickBox.offset = new Vector3(0, 1, 0);
stickBox.gameObject.name = "stick";
stickBox.transform.localScale = new Vector3(1, fStick / 2, 1);
Stick stick = stickBox.gameObject.AddComponent<Stick>();
stickBox.gameObject.AddComponent<AudioSource>();
stick.m_drop = new AudioClip("stick drop");
stick.m_endDrop = new AudioClip("stick end drop");
stick.m_death = new AudioClip("stick death");
stick.m_deathEnd = new[] { new AudioClip("death end 1"), new AudioClip("death end 2") };

bool bDone = false, bBlock = false, bPerfect = false;
Engine.Tick();
hero.SetState(EHeroState.IDLE_BUILD);
stick.StartDrop(() => bDone = true, () => bBlock = true, () => bPerfect = true);
PlayUntilDone();
Console.WriteLine("stick end point: " + stick.GetEndPoint() + ", touched the block: " + bBlock + ", the perfect point: " + bPerfect);

if (bBlock)
{
    hero.StartRun(() => bDone = true, fGap + 50 - hero.GetHalfSize());
    for (int iFrame = 0; iFrame < 10; iFrame++)
    {
        Engine.Tick();
    }
    Engine.Click(0);
    PlayUntilDone();
    Console.WriteLine("hero arrived at " + hero.transform.position);
    hero.SetState(EHeroState.IDLE);
    hero.StartAnimateCamera(() => bDone = true);
    PlayUntilDone();
    Console.WriteLine("camera at " + Camera.main.transform.position + ", ground at " + ground.transform.position);
}
else
{
    hero.StartRun(() => bDone = true, stick.GetEndPoint());
    PlayUntilDone();
    stick.StartAnimationDeath(() => bDone = true);
    PlayUntilDone();
    hero.Death();
    Console.WriteLine("hero at " + hero.transform.position + ", stick at " + stick.transform.position + ", hero dead: " + hero.m_bDeath);
}
foreach (AudioSource source in new[] { hero.audio, stick.audio })
{
    Console.WriteLine(source.gameObject.name + " played: " + string.Join(", ", source.played.Select(clip => clip.name)));
}
return 0;

// Plays frames until a callback sets bDone, then clears it for the next step.
void PlayUntilDone()
{
    while (!bDone)
    {
        Engine.Tick();
    }
    bDone = false;
}

// A box collider at x with its top at y 0.
static Collider2D Box(float x, float width, float height)
{
    Collider2D box = new GameObject("box").AddComponent<Collider2D>();
    box.transform.position = new Vector3(x, 0, 0);
    box.size = new Vector3(width, height, 0);
    box.offset = new Vector3(0, -height / 2, 0);
    return box;
}
