/*
 * Tests of battle-scene components on the engine's frame loop. They cover the camera controller's
 * target follow, stage bounds, zoom steps, timed moves and shake, and the cover camera's hold
 * count. They also cover UI that follows a world target through the main and UI cameras, the tap
 * ripple pool, a looping point mover, platformer controls and effect helpers. EngineLoop.Step,
 * RunFrames and RunSeconds advance time, and Input sets axes, keys and taps for the frames that
 * follow. Most camera-controller calls are static, so each test builds its rig before calling
 * them.
 */
using System.Linq;
using System.Reflection;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Camera, follow-UI, input and effect components of the battle scene, run on the engine's frame loop.
/// </summary>
public class SceneComponentsTests : TestBase
{
    /// <summary>
    /// Returns the controller and the rig's child camera, placed at Global.V3_Camera, the local
    /// offset that shakes return to.
    /// </summary>
    static IVCameraController MakeCameraRig(out Camera cam)
    {
        var rig = new GameObject("CameraRig");
        cam = rig.transform.GetChild(0).GetComponent<Camera>();
        cam.transform.localPosition = Global.V3_Camera;
        return rig.AddComponent<IVCameraController>();
    }

    [Fact]
    public void CameraFollowsTargetInsideStageBoundsAndStepsZoom()
    {
        IVCameraController rig = MakeCameraRig(out Camera cam);
        EngineLoop.Step();
        // Width 40 on 1080x1920 gives 35.6, clamped to the middle zoom's largest size 12.
        Assert.Equal(12f, cam.orthographicSize, 3);

        var target = new GameObject("Char").transform;
        target.position = new Vector3(100f, -100f, 0f);
        IVCameraController.SSetTarget(target);
        IVCameraController.SSetTrace(true);
        EngineLoop.Step();
        // The rig stops where the view's half extent meets the stage edge at 25: x is 25 - 12 ×
        // 1080/1920 = 18.25 and y is 25 - 12 = 13, so the far target at (100, -100) leaves the rig
        // at (18.25, -13).
        float maxX = 25f - 12f * 1080f / 1920f;
        Assert.Equal(maxX, rig.transform.position.x, 3);
        Assert.Equal(-(25f - 12f), rig.transform.position.y, 3);

        // Inside the bounds the rig sits on the target, with z kept at 0.
        target.position = new Vector3(3f, 2f, 5f);
        EngineLoop.Step();
        Assert.Equal(new Vector3(3f, 2f, 0f), rig.transform.position);

        // Zoom steps go 1, 2, 0 with sizes 12, 13.5 and 9.5. Each call returns the new step, and
        // the step is saved under zoom with ES3.
        Assert.Equal(2, IVCameraController.SChangeZoom());
        Assert.Equal(13.5f, cam.orthographicSize, 3);
        Assert.Equal(0, IVCameraController.SChangeZoom());
        Assert.Equal(9.5f, cam.orthographicSize, 3);
        Assert.Equal(0, ES3.Load<int>("zoom", -1));

        // A new rig starts at the saved zoom.
        EngineLoop.Reset();
        MakeCameraRig(out Camera cam2);
        EngineLoop.Step();
        Assert.Equal(0, IVCameraController.SGetZoom());
        Assert.Equal(9.5f, cam2.orthographicSize, 3);
    }

    [Fact]
    public void TimedCameraMoveIsClampedAndBlocksZoomWhileMoving()
    {
        IVCameraController rig = MakeCameraRig(out _);
        EngineLoop.Step();
        // The move's target is far out of bounds, so the rig ends clamped at x -18.25 with z 0.
        IVCameraController.SMoveToCamera(1f, new Vector3(-500f, 0f, 9f));
        EngineLoop.RunSeconds(0.5f);
        // While the move runs, the zoom call returns the unchanged step 1. After the move ends it
        // steps on to 2.
        Assert.Equal(1, IVCameraController.SChangeZoom());
        EngineLoop.RunSeconds(0.6f);
        Assert.Equal(-(25f - 12f * 1080f / 1920f), rig.transform.position.x, 3);
        Assert.Equal(0f, rig.transform.position.z);
        Assert.Equal(2, IVCameraController.SChangeZoom());
    }

    [Fact]
    public void CameraShakeRunsOnlyWhenOnAndReturnsTheCamera()
    {
        MakeCameraRig(out Camera cam);
        EngineLoop.Step();
        // Shake is off at the start, so the call leaves the camera at its offset.
        IVCameraController.SShakeCamera(0.5f, 1f);
        EngineLoop.Step();
        Assert.Equal(Global.V3_Camera, cam.transform.localPosition);

        IVCameraController.SSetShake(true);
        IVCameraController.SShakeCamera(0.5f, 1f);
        EngineLoop.RunFrames(5);
        Assert.NotEqual(Global.V3_Camera, cam.transform.localPosition);
        // After the 0.5 second shake the camera is back exactly at Global.V3_Camera.
        EngineLoop.RunSeconds(0.6f);
        Assert.Equal(Global.V3_Camera, cam.transform.localPosition);
    }

    [Fact]
    public void CameraShakeComponentJittersThenRestores()
    {
        var shake = Make<CameraShake>();
        shake.transform.localPosition = new Vector3(4f, 5f, -10f);
        // On the first frame, the jittered x stays within 0.14 of its start of 4 and z never
        // moves. Once the time is up, the start position is restored exactly.
        shake.StartCoroutine(shake.Shake(0.1f, 0.2f));
        EngineLoop.Step();
        Vector3 p = shake.transform.localPosition;
        Assert.InRange(p.x, 3.86f, 4.14f);
        Assert.Equal(-10f, p.z);
        EngineLoop.RunSeconds(0.3f);
        Assert.Equal(new Vector3(4f, 5f, -10f), shake.transform.localPosition);
    }

    [Fact]
    public void CoverStaysUpUntilTheLastRelease()
    {
        // Holds and releases are counted, and the cover stays active while the count is above
        // zero.
        CoverCamera.Init();
        CoverCamera.Hold();
        CoverCamera.Hold();
        Assert.True(CoverCamera.IsOn());
        CoverCamera.Release();
        Assert.True(CoverCamera.Instance.gameObject.activeSelf);
        CoverCamera.Release();
        Assert.False(CoverCamera.IsOn());
        Assert.False(CoverCamera.Instance.gameObject.activeSelf);
        // Extra releases clamp at zero, so the next Hold shows the cover again.
        CoverCamera.Release();
        CoverCamera.Hold();
        Assert.True(CoverCamera.Instance.gameObject.activeSelf);
        CoverCamera.Reset();
        Assert.False(CoverCamera.IsOn());
    }

    static (Camera main, Camera ui, RectTransform canvas) MakeCameras()
    {
        // The main camera shows 20 world units in height. The UI camera's size of 960 spans the
        // 1920-pixel screen, so canvas positions come out in pixels.
        Camera main = Make<Camera>("Main");
        main.orthographicSize = 10f;
        main.transform.position = new Vector3(0f, 0f, -10f);
        Camera ui = Make<Camera>("UI");
        ui.orthographicSize = 960f;
        ui.transform.position = new Vector3(0f, 0f, -100f);
        var canvas = (RectTransform)new GameObject("Canvas").transform;
        return (main, ui, canvas);
    }

    [Fact]
    public void HpBarFollowsItsTargetThroughTheCameras()
    {
        var (main, ui, canvas) = MakeCameras();
        var target = new GameObject("Mon").transform;
        target.position = new Vector3(2f, 1f, 0f);
        HpBar bar = Make<HpBar>("HpBar", canvas);
        bar.gameObject.SetActive(false);
        // The 2.5 offset puts the anchor above the target, at world (2, 3.5).
        bar.SetCameraTarget(main, ui, canvas, target, 2.5f);

        bar.ShowHpBar(0.03f);
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(0.06f, bar.GetComponent<Slider>().value, 3);
        // World (2, 3.5) is 0.356 and 0.35 of the half view from the centre: 192 and 336 pixels.
        Assert.Equal(192f, bar.transform.localPosition.x, 1);
        Assert.Equal(336f, bar.transform.localPosition.y, 1);

        // The bar follows the target on the next frame, mirrored to -192.
        target.position = new Vector3(-2f, 1f, 0f);
        EngineLoop.Step();
        Assert.Equal(-192f, bar.transform.localPosition.x, 1);

        // Showing the bar again restarts its hide timer: it is still up 0.4 seconds later and gone
        // after 0.3 seconds more.
        EngineLoop.RunSeconds(0.4f);
        bar.ShowHpBar(0.5f);
        EngineLoop.RunSeconds(0.4f);
        Assert.True(bar.gameObject.activeSelf);
        EngineLoop.RunSeconds(0.3f);
        Assert.False(bar.gameObject.activeSelf);
    }

    [Fact]
    public void TalkBoxShowsItsTextAndHidesAfterItsTime()
    {
        var (main, ui, canvas) = MakeCameras();
        TalkBox box = Make<TalkBox>("TalkBox", canvas);
        box.gameObject.SetActive(false);
        box.SetCameraTarget(main, ui, canvas, new GameObject("Char").transform, 2f);
        box.ShowTalkBox("hello", 2f);
        Assert.Equal("hello", box.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text);
        // An offset of 2 above a target at the origin is 0.2 of the half view, or 192 pixels up.
        Assert.Equal(192f, box.transform.localPosition.y, 1);
        EngineLoop.RunSeconds(1.9f);
        Assert.True(box.gameObject.activeSelf);
        EngineLoop.RunSeconds(0.2f);
        Assert.False(box.gameObject.activeSelf);

        LevelUpEffect lv = Make<LevelUpEffect>("LevelUp", canvas);
        lv.SetCameraTarget(main, ui, canvas, box.transform, 0f);
        // The level-up effect stays active for the time it is given, 1 second, and is gone after
        // 1.1 seconds.
        lv.ShowLevelUp(1f);
        Assert.True(lv.gameObject.activeSelf);
        EngineLoop.RunSeconds(1.1f);
        Assert.False(lv.gameObject.activeSelf);
    }

    [Fact]
    public void TapShowsARippleFromThePoolWhereTheTapWas()
    {
        TouchViewer viewer = Make<TouchViewer>();
        Camera cam = viewer.GetComponentInChildren<Camera>();
        cam.orthographicSize = 10f;
        // The ripple pool is private, so reflection reads it to check which entry a tap used.
        var pool = (GameObject[])typeof(TouchViewer).GetField("touchEffectPool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
        foreach (GameObject fx in pool) fx.SetActive(false);

        // With size 10 on 1080x1920, one unit is 96 pixels. The tap is (810 - 540) / 96 = 2.8125
        // and (1440 - 960) / 96 = 5 from the centre.
        Input.Tap(new Vector2(810f, 1440f));
        EngineLoop.Step();
        Assert.True(pool[0].activeSelf);
        Assert.False(pool[1].activeSelf);
        Assert.Equal(new Vector3(2.8125f, 5f, 0f), pool[0].transform.position);

        // A second TouchViewer removes only itself.
        TouchViewer second = Make<TouchViewer>();
        // The engine's == on a destroyed component compares equal to null.
        Assert.True(second == null);
        Assert.True(TouchViewer.Instance == viewer);
    }

    [Fact]
    public void PointMoverWalksItsCornersAndLoops()
    {
        var go = new GameObject("Mover");
        go.SetActive(false);
        PointMoveCtr mover = go.AddComponent<PointMoveCtr>();
        // Child order gives corners (0, 0), (4, 0), (0, 4) and (4, 4).
        for (int i = 0; i < 4; i++)
            mover.pointsParent.GetChild(i).localPosition = new Vector3(i % 2 == 0 ? 0f : 4f, i < 2 ? 0f : 4f, 0f);
        mover.loopTime = 2f;
        go.SetActive(true);
        Assert.Equal(Vector3.zero, go.transform.localPosition);
        EngineLoop.RunSeconds(0.25f);
        Assert.Equal(2f, go.transform.localPosition.x, 1);
        // One full loop of 2 seconds later, the mover is at the same point again, so the path
        // repeats.
        EngineLoop.RunSeconds(2f);
        Assert.Equal(2f, go.transform.localPosition.x, 1);
        Assert.Equal(0f, go.transform.localPosition.y, 1);
    }

    [Fact]
    public void PlatformerMovesJumpsAndSlashesFromInput()
    {
        Camera main = Make<Camera>("Main");
        main.tag = "MainCamera";
        var go = new GameObject("Player");
        go.SetActive(false);
        VPlayer player = go.AddComponent<VPlayer>();
        player.speed = 5f;
        player.power = 3f;
        // Standing still: no fall, so the jump key is free.
        go.AddComponent<Rigidbody2D>().gravityScale = 0f;
        // jumpUp is private, so reflection sets the jump speed to 8.
        typeof(VPlayer).GetField("jumpUp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, 8f);
        go.SetActive(true);
        EngineLoop.Step();
        var rb = go.GetComponent<Rigidbody2D>();
        var anim = go.GetComponent<Animator>();

        Input.SetAxis("Horizontal", -1f);
        EngineLoop.Step();
        // An axis of -1 at speed 5 gives an x velocity of -5, flips the sprite and sets Run.
        Assert.Equal(-5f, rb.velocity.x, 3);
        Assert.True(go.GetComponent<SpriteRenderer>().flipX);
        Assert.True(anim.GetBool("Run"));

        Input.Press(KeyCode.W);
        EngineLoop.Step();
        Assert.True(anim.GetBool("Jump"));
        Assert.True(rb.velocity.y > 7f);

        Input.SetAxis("Horizontal", 0f);
        // The tap fires the Attack trigger. AttSlash then pushes the body right by more than 2,
        // clears the flip and spawns a Vslash clone.
        Input.Tap(new Vector2(1080f, 960f));
        EngineLoop.Step();
        Assert.Equal("Attack", anim.LastTrigger);
        Vector2 before = rb.velocity;
        player.AttSlash();
        Assert.True(rb.velocity.x > before.x + 2f);
        Assert.False(go.GetComponent<SpriteRenderer>().flipX);
        Assert.NotNull(GameObject.Find("Vslash(Clone)"));
    }

    [Fact]
    public void EffectHelpersDoTheirWorkOverFrames()
    {
        var fx = Make<CFX_AutoStopLoopedEffect>();
        fx.GetComponent<ParticleSystem>().Play();
        // The looped effect is still playing at 2.4 seconds and has stopped by 2.6.
        EngineLoop.RunSeconds(2.4f);
        Assert.True(fx.GetComponent<ParticleSystem>().isPlaying);
        EngineLoop.RunSeconds(0.2f);
        Assert.False(fx.GetComponent<ParticleSystem>().isPlaying);

        var rot = Make<Rotator>();
        rot.rotationSpeed = 90f;
        EngineLoop.RunSeconds(1f);
        // One second at 90 leaves y reading 270 in eulerAngles, which stays within 0 to 360.
        Assert.Equal(270f, rot.transform.eulerAngles.y, 0);

        var mover = Make<HS_FrontMover>();
        mover.pivot = new GameObject("Pivot").transform;
        EngineLoop.RunSeconds(0.5f);
        // The front mover is out near 7 to 7.6 on z after half a second with its effect playing,
        // and back within 1.5 of the pivot just over a second in.
        Assert.InRange(mover.transform.position.z, 7f, 7.6f);
        Assert.True(mover.effect.isPlaying);
        EngineLoop.RunSeconds(0.55f);
        Assert.InRange(mover.transform.position.z, 0f, 1.5f);

        var missile = Make<MissileController>();
        // The missile's sub emitter starts between 0.15 and 0.25 seconds.
        EngineLoop.RunSeconds(0.15f);
        Assert.False(missile.subEmitter.isPlaying);
        EngineLoop.RunSeconds(0.1f);
        Assert.True(missile.subEmitter.isPlaying);
    }

    [Fact]
    public void ExplosionSwitchesCycleTheirChildrenAndShake()
    {
        var sw = Make<ExplosionSwitch>();
        for (int i = 0; i < 3; i++) sw.transform.GetChild(i);
        EngineLoop.Step();
        Assert.Equal(new[] { true, false, false }, Enumerable.Range(0, 3).Select(i => sw.transform.GetChild(i).gameObject.activeSelf));
        // Q steps back from 0 and wraps to the last of the 3 children, and E steps forward and
        // wraps to 0. The switch also moves its camera shake away from zero.
        Input.Press(KeyCode.Q);
        EngineLoop.Step();
        Assert.Equal(2, sw.selectedExplosion);
        Assert.True(sw.transform.GetChild(2).gameObject.activeSelf);
        Input.Press(KeyCode.E);
        EngineLoop.Step();
        Assert.Equal(0, sw.selectedExplosion);
        Assert.NotEqual(Vector3.zero, sw.cameraShake.transform.localPosition);

        var android = Make<ExplosionSwitchAndroid>();
        android.transform.GetChild(1);
        EngineLoop.Step();
        // A tap moves the Android switch to its next child and hides the first one.
        Input.Tap(Vector2.zero);
        EngineLoop.Step();
        Assert.Equal(1, android.selectedExplosion);
        Assert.False(android.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void SharedWaitsAndGlobalHelpers()
    {
        // Waits are cached per duration and per predicate, so the same instance comes back each
        // time.
        Assert.Same(YieldInstructionCache.WaitForSeconds(0.5f), YieldInstructionCache.WaitForSeconds(0.5f));
        System.Func<bool> cond = () => true;
        Assert.Same(YieldInstructionCache.WaitUntil(cond), YieldInstructionCache.WaitUntil(cond));

        var host = Make<Rotator>();
        float done = -1f;
        host.StartCoroutine(Wait());
        IEnumerator Wait()
        {
            yield return YieldInstructionCache.WaitForSeconds(0.5f);
            done = Time.time;
        }
        EngineLoop.RunSeconds(1f);
        // The cached 0.5 second wait resumes the coroutine at about 0.5 seconds of engine time.
        Assert.Equal(0.5f, done, 1);

        Assert.Equal(243, Global.IntPow(3, 5));
        Assert.Equal(1, Global.IntPow(7, 0));
        // GetWaitSecond gives shorter waits for higher inputs: 1, 3, 5 and 6 map to 0.2, 0.15, 0.1
        // and 0.06.
        Assert.Equal(new[] { 0.2f, 0.15f, 0.1f, 0.06f }, new[] { 1, 3, 5, 6 }.Select(Global.GetWaitSecond));
        Assert.Equal("0.1.00ZG", Global.AppVersion());
        Assert.Equal("0.1.0", Global.AppVersionBuild());
    }
}
