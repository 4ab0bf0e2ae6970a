/*
 * Boots the scene and checks the order of the start: the update view appears, the start is logged,
 * the view is removed, and then the five named proxies and Gesture's StaticInfoShow exist.
 */
using Soldevio.Core;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void PcStartOpensTheUpdateViewThenRegistersEveryModule()
    {
        using (GameEnv env = new GameEnv())
        {
            Program.CreateScene();
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIUpdateView(Clone)") != null));
            Assert.True(Engine.RunUntil(() => env.Logged("----StartGame----")));
            Assert.True(Engine.RunUntil(() => GameObject.Find("UIUpdateView(Clone)") == null));
            foreach (string name in new[] { AppFacde.KeyWord, AppFacde.Lua, AppFacde.SDK, AppFacde.ClientError, AppFacde.Record })
            {
                Assert.NotNull(AppFacde.Instance.RetrieveProxy(name));
            }
            Assert.NotNull(GameObject.Find("Gesture").GetComponent<StaticInfoShow>());
        }
    }
}
