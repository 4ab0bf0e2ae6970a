/*
 * Drives the scene-scroll script through a simulated frame loop and simulated input, and checks
 * several small scene helpers: an effect that picks sprite frames by real time, the shader fix,
 * pooled model release, objects kept across scenes and the on-screen info label. Most tests build
 * a scroll with Scroll, then either feed pointer input through Drag and Release or call the script
 * directly. They assert on its position, on the two layer transforms and on the edge states sent
 * to onMoved. Each test runs inside a GameEnv, and tests that change Time.timeScale or static
 * version data restore them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Resource;
using Soldevio.Core;
using UnityEngine;
using Xunit;

public class SceneTests
{
    /// <summary>
    /// Layer transforms moved by the scroll; each call to Scroll replaces them, so they always
    /// belong to the last scroll built.
    /// </summary>
    private Transform near, far;

    /// <summary>A horizontal scroll under a UI root that halves the pixels, moving two layers at speeds 1 and 0.5.</summary>
    private SceneScrollScript Scroll(int width)
    {
        Engine.Frame();
        GameObject root = new GameObject("UIRoot");
        // The 0.5 adjustment turns screen pixels into scene units; in the first test the asserted
        // 40 equals the 80 px moved after the first of five 20 px frames, times 0.5.
        root.AddComponent<UIRoot>().pixelSizeAdjustment = 0.5f;
        GameObject go = new GameObject("Scene");
        // Passing false keeps the local transform, so the scroll sits at the root's origin.
        go.transform.SetParent(root.transform, false);
        SceneScrollScript s = go.AddComponent<SceneScrollScript>();
        near = new GameObject("near").transform;
        far = new GameObject("far").transform;
        // The two arrays pair by index: near moves at speed 1 and far at 0.5, so far's position is
        // half the scroll's throughout these tests.
        s.dragTrans = new[] { near, far };
        s.dragObjSpeeds = new[] { 1f, 0.5f };
        // With the default pivot, the tests below show that width 1000 clamps x to -125..125,
        // while width 700 fits the screen and allows no movement.
        s.ResetSize(width, 0);
        return s;
    }

    /// <summary>Presses obj, starts a drag and moves the mouse right by px each frame.</summary>
    private static void Drag(GameObject obj, int frames, float px)
    {
        // The drag starts with the pointer at the origin, so every later position is measured from
        // zero.
        UICamera.onPress(obj, true);
        Input.mousePosition = Vector3.zero;
        UICamera.onDragStart(obj);
        for (int i = 1; i <= frames; i++)
        {
            // Positions are absolute, so frame i puts the pointer at px * i. The y coordinate also
            // climbs 5 px a frame, and a horizontal scroll must ignore it.
            Input.mousePosition = new Vector3(px * i, 5 * i, 0);
            Engine.Frame();
        }
    }

    private static void Release(GameObject obj)
    {
        // Ends the drag before releasing the press, the reverse of the order in which Drag began
        // them.
        UICamera.onDragEnd(obj);
        UICamera.onPress(obj, false);
    }

    [Fact]
    public void DragMovesTheLayersByTheirSpeedsWithinTheRangeThenCarriesMomentum()
    {
        using (new GameEnv())
        {
            SceneScrollScript s = Scroll(1000);
            // Five frames of 20 px leave the pointer at 100, the scroll at 40 and far, at speed
            // 0.5, at 20.
            Drag(LayerManager.Instance.UIRoot2D, 5, 20);
            Assert.Equal(new Vector3(40, 0, 0), s.position);
            Assert.Equal(new Vector3(20, 0, 0), far.localPosition);
            Release(LayerManager.Instance.UIRoot2D);
            // After release, momentum carries the scroll beyond 40 over 30 frames but never past
            // the 125 bound, and far keeps exactly half.
            Engine.RunFrames(30);
            Assert.True(s.position.x > 45 && s.position.x < 125);
            Assert.Equal(s.position * 0.5f, far.localPosition);
            // A touch drag follows the finger that was down when it started. Finger 3 moves 400 px
            // a frame while finger 2 stays at zero, and the scroll ends clamped at 125 rather than
            // staying put.
            Input.SetTouches(new Touch { fingerId = 3 });
            UICamera.onDragStart(s.gameObject);
            for (int i = 1; i <= 3; i++)
            {
                Input.SetTouches(new Touch { fingerId = 2 }, new Touch { fingerId = 3, position = new Vector2(400 * i, 0) });
                Engine.Frame();
            }
            // Clears the touches so that later frames see no fingers.
            Input.SetTouches();
            Assert.Equal(new Vector3(125, 0, 0), near.localPosition);
        }
    }

    [Fact]
    public void ContentThatFitsTheScreenDoesNotDrag()
    {
        using (new GameEnv())
        {
            SceneScrollScript s = Scroll(700);
            List<int> moved = new List<int>();
            s.onMoved = moved.Add;
            // Content 700 wide fits the screen, so this drag and its momentum move nothing and
            // report no edge state.
            Drag(LayerManager.Instance.UIRoot2D, 5, 12);
            Release(LayerManager.Instance.UIRoot2D);
            Engine.RunFrames(10);
            Assert.Equal(Vector3.zero, s.position);
            Assert.Empty(moved);
        }
    }

    [Fact]
    public void ScrollPoistionSpringsInRealTimeToTheClampedTarget()
    {
        using (new GameEnv())
        {
            SceneScrollScript s = Scroll(1000);
            List<int> moved = new List<int>();
            s.onMoved = moved.Add;
            // With game time stopped, the spring can only finish on real time; RunUntil gives it 5
            // seconds to disable itself.
            Time.timeScale = 0;
            try
            {
                // The x target of 500 is clamped to the 125 bound, and y and z end at 0 because a
                // horizontal scroll keeps only x.
                s.ScrollPoistion(new Vector3(500, 9, 9));
                Assert.True(Engine.RunUntil(() => !s.GetComponent<SceneScrollSpring>().enabled, 5));
            }
            finally
            {
                // Restored in finally so that a failed assertion doesn't leave time stopped for
                // the following tests.
                Time.timeScale = 1;
            }
            Assert.Equal(new Vector3(125, 0, 0), s.position);
            // Over the spring's run the edge state goes to onMoved twice, both times PosRight.
            Assert.Equal(new[] { SceneScrollScript.PosRight, SceneScrollScript.PosRight }, moved);
        }
    }

    [Fact]
    public void ResetSizeSetsTheRangeForEachPivotAndResetsAPositionOutsideIt()
    {
        using (new GameEnv())
        {
            SceneScrollScript s = Scroll(1000);
            Func<float, float> clamp = v =>
            {
                // Sets the same value on both axes and returns the one the current movement keeps,
                // showing where SetPosition clamps that axis.
                s.SetPosition(new Vector3(v, v, 0));
                return s.moveMent == SceneScrollScript.Movement.Horizontal ? s.position.x : s.position.y;
            };
            foreach (SceneScrollScript.Pivot p in Enum.GetValues(typeof(SceneScrollScript.Pivot)))
            {
                s.pivot = p;
                s.ResetSize(1000, 0);
                // At width 1000 the range is always 250 wide: Center gives -125..125, Right and
                // Bottom give 0..250, and Left and Top give -250..0.
                float low = p == SceneScrollScript.Pivot.Center ? -125 : p == SceneScrollScript.Pivot.Right || p == SceneScrollScript.Pivot.Bottom ? 0 : -250;
                Assert.Equal(new[] { low, low + 250 }, new[] { clamp(-999), clamp(999) });
            }
            s.pivot = SceneScrollScript.Pivot.Left;
            s.ResetSize(1000, 0);
            // -240 lies inside the Left range at width 1000 but outside the narrower one at width
            // 800, so ResetSize puts it back to 0. -40 lies inside both ranges and is kept.
            clamp(-240);
            s.ResetSize(800, 0);
            Assert.Equal(0, s.position.x);
            clamp(-40);
            s.ResetSize(800, 0);
            Assert.Equal(-40, s.position.x);

            clamp(0);
            // Vertical turns the sides around: at height 1534 the range is 200 wide, with Center
            // at -100..100, Right and Bottom at -200..0, Left and Top at 0..200, and x staying 0.
            s.moveMent = SceneScrollScript.Movement.Vertical;
            foreach (SceneScrollScript.Pivot p in Enum.GetValues(typeof(SceneScrollScript.Pivot)))
            {
                s.pivot = p;
                s.ResetSize(0, 1534);
                float high = p == SceneScrollScript.Pivot.Center ? 100 : p == SceneScrollScript.Pivot.Right || p == SceneScrollScript.Pivot.Bottom ? 0 : 200;
                Assert.Equal(new[] { high - 200, high }, new[] { clamp(-999), clamp(999) });
                Assert.Equal(0, s.position.x);
            }
        }
    }

    [Fact]
    public void EdgeStateIsReportedOnlyWhenItChangesOrIsForced()
    {
        using (new GameEnv())
        {
            SceneScrollScript s = Scroll(1000);
            // Without the smoothed start, each Drag call moves the position at once, so the trace
            // can be followed call by call.
            s.smoothDragStart = false;
            List<int> moved = new List<int>();
            int moving = 0;
            s.onMoved = moved.Add;
            s.onMoving = () => moving++;
            // Within -125..125, the first 100 stays inside and the next reaches the right edge at
            // 125. The third stays there, -300 hits the left edge at -125, the first 10 leaves it
            // and the second changes nothing. That makes three reports from six drags.
            foreach (float dx in new float[] { 100, 100, 100, -300, 10, 10 }) s.Drag(new Vector3(dx, 0, 0));
            // SetPosition reports the state again even though it is still in the middle. It fires
            // no onMoving, so the count stays at one per drag.
            s.SetPosition(new Vector3(-95, 0, 0));
            Assert.Equal(new[] { 1, -1, 0, 0 }, moved);
            Assert.Equal(6, moving);
        }
    }

    [Fact]
    public void PressOnAnotherObjectBlocksTheDragAndSetPositionStopsSpringAndMomentum()
    {
        using (new GameEnv())
        {
            SceneScrollScript s = Scroll(1000);
            GameObject child = new GameObject("child");
            child.transform.SetParent(s.transform, false);
            GameObject cam = new GameObject("cam");
            cam.AddComponent<Camera>();
            float x = 0;
            // Only a press on the unrelated object blocks the drag and leaves x unchanged. A child
            // of the scroll, a camera object and the 2D UI root each let the drag add 30.
            foreach (GameObject pressed in new[] { new GameObject("other"), child, cam, LayerManager.Instance.UIRoot2D })
            {
                Drag(pressed, 3, 30);
                Assert.Equal(pressed.name == "other" ? x : x + 30, s.position.x);
                // Carries the real position forward so that each check is relative to the drag
                // before it.
                x = s.position.x;
                Release(pressed);
            }

            Engine.Frame();
            // SetPosition cancels the momentum left from the last drag, so ten more frames leave x
            // at 10.
            s.SetPosition(new Vector3(10, 0, 0));
            Engine.RunFrames(10);
            Assert.Equal(10, s.position.x);
            s.ScrollPoistion(new Vector3(100, 0, 0));
            Engine.RunFrames(3);
            // It also cancels a running spring: three frames into the spring toward 100, the
            // position set to -50 holds for ten frames.
            s.SetPosition(new Vector3(-50, 0, 0));
            Engine.RunFrames(10);
            Assert.Equal(-50, s.position.x);
        }
    }

    [Fact]
    public void SynchroEffectShowsTheFrameOfTheRealTime()
    {
        using (new GameEnv())
        {
            GameObject go = new GameObject("fx");
            UISprite sprite = go.AddComponent<UISprite>();
            string[] names = { "a", "b", "c" };
            go.AddComponent<SynchroEffect>().SetSprite(names);
            HashSet<string> shown = new HashSet<string>();
            // Stopping game time shows the effect follows real time.
            Time.timeScale = 0;
            try
            {
                for (int i = 0; i < 20; i++)
                {
                    Engine.Frame();
                    // The index is the integer part of real time × 10, taken mod 3, so the three
                    // names cycle at ten per second. For example, at 0.25 s, 2.5 truncates to 2,
                    // which gives "c".
                    Assert.Equal(names[(int)(RealTime.time * 10 % 3)], sprite.spriteName);
                    shown.Add(sprite.spriteName);
                }
            }
            finally
            {
                Time.timeScale = 1;
            }
            // Seeing at least two names over 20 frames shows the sprite changes instead of staying
            // on the first.
            Assert.True(shown.Count >= 2);
        }
    }

    [Fact]
    public void ShaderFixGivesEachMaterialTheLoadedShaderOfItsName()
    {
        using (new GameEnv())
        {
            // The bundle holds shaders named Unlit, Spine and Proj. Each material below gets a new
            // shader object of the same name, so only a replacement can give it the loaded one.
            AssetBundle bundle = AssetBundle.LoadFromMemory(GameEnv.Bundle("Unlit.shader", "", "Spine.shader", "", "Proj.shader", ""));
            try
            {
                GameObject root = new GameObject("model");
                Func<string, GameObject> child = name =>
                {
                    GameObject go = new GameObject(name);
                    go.transform.SetParent(root.transform, false);
                    return go;
                };
                Projector rootProjector = root.AddComponent<Projector>();
                rootProjector.material = new Material(new Shader("Proj"));
                Renderer meshRenderer = child("mesh").AddComponent<MeshRenderer>();
                Material meshMaterial = new Material(new Shader("Unlit"));
                meshRenderer.sharedMaterials = new[] { meshMaterial };
                GameObject spine = child("spine");
                spine.AddComponent<Spine.Unity.SkeletonRenderer>();
                Renderer spineRenderer = spine.AddComponent<MeshRenderer>();
                spineRenderer.sharedMaterials = new[] { new Material(new Shader("Spine")) };
                Projector projector = child("proj").AddComponent<Projector>();
                projector.material = new Material(new Shader("Proj"));

                // Adding ShaderFix to the root fixes the root and all its children at once.
                root.AddComponent<ShaderFix>();
                Assert.Same(Shader.Find("Unlit"), meshRenderer.materials[0].shader);
                // The plain renderer is fixed through its instanced materials, so the material it
                // was given keeps its old shader. The skeleton renderer's shared materials are
                // changed in place, and both projectors get the loaded shader.
                Assert.NotSame(Shader.Find("Unlit"), meshMaterial.shader);
                Assert.Same(Shader.Find("Spine"), spineRenderer.sharedMaterials[0].shader);
                Assert.Same(Shader.Find("Proj"), projector.material.shader);
                Assert.Same(Shader.Find("Proj"), rootProjector.material.shader);
            }
            finally
            {
                // Unloading with true also drops the loaded shaders, so later tests start without
                // them.
                bundle.Unload(true);
            }
        }
    }

    [Fact]
    public void GameModelItemIsReleasedToAndDestroyedByItsPool()
    {
        using (GameEnv env = new GameEnv())
        {
            Program.CreateScene();
            // Boots the game until its start line is logged, so the resource manager can load
            // bundles.
            Assert.True(Engine.RunUntil(() => env.Logged("----StartGame----")));
            const string path = "UIPb/Update/UIUpdateView";
            GameObject model = null;
            ResourceManager.Instance.Load(path, (obj, parms) => model = (GameObject)UnityEngine.Object.Instantiate(obj));
            Assert.True(Engine.RunUntil(() => model != null, 5));
            // Checks the loaded bundles by name, to see when Destroy unloads the prefab's bundle.
            Func<bool> bundleLoaded = () => Array.Exists(AssetBundle.GetAllLoadedAssetBundles(), b => b.name == "uiupdateview");
            Assert.True(bundleLoaded());

            GameModelItem item = model.AddComponent<GameModelItem>();
            item.modelUrl = path;
            item.modelPool = new GameModelPool();
            item.Release();
            // A second Release changes nothing: the item stays free in the pool and hidden.
            item.Release();
            Assert.True(item.freeInPool);
            Assert.False(item.IsShow());
            item.Destroy();
            // The object disappears only after a frame, and its bundle goes with it.
            Engine.Frame();
            Assert.True(model == null);
            Assert.False(bundleLoaded());
        }
    }

    [Fact]
    public void LiveAndDontDestroyKeepsItsObjectAcrossScenes()
    {
        using (new GameEnv())
        {
            GameObject go = new GameObject("keep");
            Assert.False(go.keptAcrossScenes);
            // Adding the component is enough to keep the object across scenes.
            go.AddComponent<LiveAndDontDestroy>();
            Assert.True(go.keptAcrossScenes);
        }
    }

    [Fact]
    public void StartShowsTheVersionBuildTimeAndPingOnTheGestureObject()
    {
        using (GameEnv env = new GameEnv())
        {
            Program.CreateScene();
            Assert.True(Engine.RunUntil(() => env.Logged("----StartGame----")));
            // The boot puts StaticInfoShow on the object named Gesture.
            Assert.NotNull(GameObject.Find("Gesture").GetComponent<StaticInfoShow>());
            try
            {
                UpdateParmsData.strAppVersion = "1";
                UpdateParmsData.strResVersion = "2";
                UpdateParmsData.strCodeVersion = "3";
                UpdateParmsData.buildTime = "2024-05-06";
                CSToLuaInterManager.UpdatePingValue(45);
                Engine.Frame();
                // The label joins the three versions with dots and separates version, build and
                // ping by two spaces.
                Assert.Contains("version:1.2.3  build:2024-05-06  ping:45", GUI.labels.Values);
            }
            finally
            {
                // Clears the static version data and the ping so that later tests don't see these
                // values.
                UpdateParmsData.strAppVersion = UpdateParmsData.strResVersion = UpdateParmsData.strCodeVersion = UpdateParmsData.buildTime = string.Empty;
                CSToLuaInterManager.UpdatePingValue(0);
            }
        }
    }
}
