/*
 * Drives KeyWordTools either with the keyword tree the start loads or with a small tree from Trie,
 * and checks UnSerialConfig, which turns bytes into objects on a worker thread and answers on the
 * frame-pumping thread.
 */
using System.IO;
using System.Reflection;
using System.Threading;
using Resource;
using Soldevio.Core;
using UnityEngine;
using Xunit;

public class FilterWordTests
{
    /// <summary>
    /// Each character becomes a child node whose depth is its position plus one, words share nodes
    /// along a common prefix, and isEnd marks a word's last node, so "ab" and "abcd" share a and b,
    /// with b's isEnd set.
    /// </summary>
    private static KeyWordTreeB Trie(params string[] words)
    {
        KeyWordTreeB root = new KeyWordTreeB();
        foreach (string w in words)
        {
            KeyWordTreeB node = root;
            for (int i = 0; i < w.Length; i++)
            {
                KeyWordTreeB child = node.data.Find(c => c.key == w[i]);
                if (child == null) node.data.Add(child = new KeyWordTreeB { key = w[i], depth = i + 1 });
                node = child;
            }
            node.isEnd = true;
        }
        return root;
    }

    [Fact]
    public void StartLoadsTheShippedKeywordsAndReplaceMasksAShippedWord()
    {
        using (GameEnv env = new GameEnv())
        {
            Program.CreateScene();
            Assert.True(Engine.RunUntil(() => KeyWordTools.Instance.keyTreeB != null));
            // The shipped tree masks the two-character word with a single '*'.
            Assert.Equal("你是*吗", KeyWordTools.Instance.Replace("你是坏蛋吗"));
            Assert.False(env.Logged("config/proxy") || env.Logged("UnSerialConfig"));
        }
    }

    [Fact]
    public void ShippedLoadingConfigReachesDownModules()
    {
        using (new GameEnv())
        {
            Program.CreateScene();
            int result = -1;
            // DownModules is asked again each frame until the loaded config knows "battle"; an
            // unknown name answers 0 at once, with no frame between.
            Assert.True(Engine.RunUntil(() => { ResourceManager.Instance.DownModules("battle", r => result = r); return result == 1; }));
            ResourceManager.Instance.DownModules("unknown", r => result = r);
            Assert.Equal(0, result);
        }
    }

    [Fact]
    public void QueryAndReplaceRules()
    {
        using (new GameEnv())
        {
            KeyWordTools tools = KeyWordTools.Instance;
            // With no tree set, Query finds nothing and Replace returns the text unchanged.
            Assert.False(tools.Query("ab"));
            Assert.Equal("ab", tools.Replace("ab"));

            tools.keyTreeB = Trie("ab", "abcd", "xy");
            Assert.False(tools.Query(""));
            Assert.Equal("", tools.Replace(""));
            // A match becomes one '*' whatever its length, and the longer word wins: "abcd" gives
            // "*", while "abc" falls back to "ab" and keeps the c.
            Assert.Equal("*", tools.Replace("abcd"));
            Assert.Equal("*c", tools.Replace("abc"));
            Assert.Equal("*!c", tools.Replace("ab!c"));
            // Spaces, '-' and ',' inside a word are skipped and swallowed by the mask, but '!' is
            // not, as "ab!c" shows.
            Assert.Equal("*", tools.Replace("a b-c,d"));
            Assert.True(tools.Query("x y"));
            Assert.Equal("hi, *!", tools.Replace("hi, ab!"));
            // Query is false for "!ab" though "ab" follows the '!', while Replace finds words
            // anywhere in the text, as "12xy34" shows.
            Assert.False(tools.Query("!ab"));
            Assert.Equal("12*34", tools.Replace("12xy34"));
            Assert.False(tools.Query("x"));
            Assert.Equal("12x", tools.Replace("12x"));
            Assert.Equal("*", tools.Replace("x\uD83D\uDE00y"));
            Assert.Equal("hi", tools.FilterEmoji("h\uD83C\uDF89i"));
        }
    }

    [Fact]
    public void KeyBoardHeightIsTheShareOfTheScreenAboveTheKeyboard()
    {
        using (new GameEnv("Android"))
        {
            // The keyboard height comes as JSON from this variable, and the result is the share of
            // the screen above it: were Screen.height 1920, (1920 - 720) / 1920 = 0.625.
            System.Environment.SetEnvironmentVariable("GAME_DEVICE_getKeyboardHeight", "{\"height\":720}");
            Assert.Equal((Screen.height - 720f) / Screen.height, KeyWordTools.Instance.GetKeyBoardHeight());
        }
    }

    [Fact]
    public void UnSerializeCallsBackOnTheMainThreadWithNullForBadBytesAndStopEndsTheWorker()
    {
        using (new GameEnv())
        {
            MemoryStream ms = new MemoryStream();
            ProtoBuf.Serializer.Serialize(ms, Trie("ab"));
            object bad = "unset", good = null, late = "unset";
            int thread = 0;
            UnSerialConfig.Instance.UnSerializeBytes(new byte[] { 0x0A, 0xFF }, typeof(KeyWordTreeB), o => bad = o);
            UnSerialConfig.Instance.UnSerializeBytes(ms.ToArray(), typeof(KeyWordTreeB), o => { good = o; thread = Thread.CurrentThread.ManagedThreadId; });
            Assert.True(Engine.RunUntil(() => good != null));
            Assert.Null(bad);
            // Callbacks run on the thread that pumps the frames, not on the worker.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
            Assert.True(((KeyWordTreeB)good).data[0].data[0].isEnd);

            Thread worker = (Thread)typeof(UnSerialConfig).GetField("m_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnSerialConfig.Instance);
            // A request queued just before StopUnSerialize never calls back, and the worker read
            // above has ended three frames later.
            UnSerialConfig.Instance.UnSerializeBytes(ms.ToArray(), typeof(KeyWordTreeB), o => late = o);
            UnSerialConfig.Instance.StopUnSerialize();
            Engine.RunFrames(3);
            Assert.False(worker.IsAlive);
            Assert.Equal("unset", late);
        }
    }
}
