/*
 * Each fact checks one rule on its own. The byte test writes one value of every kind and reads
 * them back in the same order through ByteReader, so a change to a field's width or order on one
 * side breaks the other. The settings, path and file tests run inside a GameEnv, which supplies
 * the platform name and the cache folder, and the file waits are driven by pumping frames until
 * keepWaiting turns false.
 */
using System.IO;
using Resource;
using Soldevio.Core;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the boot rests on: the byte stream, the build's settings, the paths, the MD5 and the file waits.
/// </summary>
public class CoreRulesTests
{
    [Fact]
    public void ByteWriterValuesReadBackBigEndianThroughByteReader()
    {
        ByteWriter writer = new ByteWriter();
        writer.WriteShort(0x0102);
        writer.WriteInt(-2);
        writer.WriteUInt(0xF0000001);
        writer.WriteLong(long.MinValue + 5);
        writer.WriteULong(ulong.MaxValue - 1);
        writer.WriteUShort(65535);
        writer.WriteSByte(-7);
        writer.WriteString("語音ok");
        writer.WriteString(null);
        writer.WriteByteArr(new byte[] { 9, 8 });
        writer.WriteBoolean(true);
        byte[] data = writer.ToArray();
        // Only the first six bytes are spelled out: the short 0x0102 as 01 02 and the int -2 as FF
        // FF FF FE, high byte first.
        Assert.Equal(new byte[] { 1, 2, 0xFF, 0xFF, 0xFF, 0xFE }, new[] { data[0], data[1], data[2], data[3], data[4], data[5] });

        ByteReader reader = new ByteReader(data);
        Assert.Equal(0x0102, reader.ReadShort());
        Assert.Equal(-2, reader.ReadInt());
        Assert.Equal(0xF0000001u, reader.ReadUInt());
        Assert.Equal(long.MinValue + 5, reader.ReadLong());
        Assert.Equal(ulong.MaxValue - 1, reader.ReadULong());
        Assert.Equal(65535, reader.ReadUShort());
        Assert.Equal(-7, reader.ReadSByte());
        Assert.Equal("語音ok", reader.ReadString());
        // A string written as null reads back as the empty string, not null.
        Assert.Equal(string.Empty, reader.ReadString());
        Assert.Equal(new byte[] { 9, 8 }, reader.ReadByteArr());
        Assert.True(reader.ReadBoolean());
        Assert.True(reader.isReadEnd);
        // Reading past the end gives false instead of throwing.
        Assert.False(reader.ReadBoolean());

        // ToArray starts the writer over for the next message.
        writer.WriteByte(3);
        Assert.Equal(new byte[] { 3 }, writer.ToArray());
    }

    [Fact]
    public void BuildSettingsChooseNetworkAndVersionTypes()
    {
        using (new GameEnv())
        {
            UpdateParmsData.SetNetworkType("wan");
            Assert.Equal(NetworkType.WAN, UpdateParmsData.networkType);
            // Only the lower-case "wan" picks WAN; the upper-case spelling falls back to LAN.
            UpdateParmsData.SetNetworkType("WAN");
            Assert.Equal(NetworkType.LAN, UpdateParmsData.networkType);
            UpdateParmsData.SetVersionType("release_cdn");
            Assert.Equal((int)VersionType.ReleaseCDN, UpdateParmsData.GetVersionType());
            // An unknown version name gives Debug.
            UpdateParmsData.SetVersionType("nightly");
            Assert.Equal(VersionType.Debug, UpdateParmsData.versionType);

            UpdateParmsData.strAppVersion = "1";
            UpdateParmsData.strResVersion = "20";
            UpdateParmsData.strCodeVersion = "3";
            // The version joins the app, resource and code versions with dots, in that order.
            Assert.Equal("1.20.3", UpdateParmsData.version);
            Assert.False(UpdateParmsData.isPreServer);
            // isPreServer is read from PlayerPrefs on each access, so setting the key changes it
            // at once.
            PlayerPrefs.SetInt("isPreServer", 1);
            Assert.True(UpdateParmsData.isPreServer);
        }
    }

    [Fact]
    public void PathsFollowThePlatformAndTheCacheFolder()
    {
        using (GameEnv env = new GameEnv("Android"))
        {
            // The cache path already ends in a slash, so the lua paths below carry a double slash
            // before luabytes.
            string cache = env.persistentPath + "/";
            Assert.Equal(cache, ResourcePath.localFilePath);
            Assert.Equal(cache + "/luabytes/Main", ResourcePath.GetLuaFilePath("Main"));
            // Only the last part of a dotted or slashed module name is kept: "common.util" gives
            // util and "ui/view" gives view.
            Assert.Equal(cache + "/luabytes/util", ResourcePath.GetLuaFilePath("common.util"));
            Assert.Equal(cache + "/luabytes/view", ResourcePath.GetLuaFilePath("ui/view"));
            Assert.Equal(Application.streamingAssetsPath + "/Android/ui/a", ResourcePath.GetStreamFilePath("ui/a"));
            Assert.Equal(Application.streamingAssetsPath + "/Android/ui/a", ResourcePath.GetStreamWwwPath("ui/a"));
            Assert.Equal("file://" + cache + "ui/a", ResourcePath.GetDecompressWwwPath("ui/a"));

            ResourcePath.SetCdnPath("cdn.example", null);
            Assert.Equal("http://cdn.example/Android/version.txt?5", ResourcePath.GetServerFilePath("version.txt", "5"));

            Directory.CreateDirectory(cache);
            File.WriteAllText(cache + "empty", "");
            // A file of zero length counts as not present.
            Assert.False(ResourcePath.ExitsLocalFile("empty"));
            File.WriteAllText(cache + "full", "x");
            Assert.True(ResourcePath.ExitsLocalFile("full"));
        }
        using (new GameEnv("IPhonePlayer"))
        {
            Assert.Equal("file://" + Application.streamingAssetsPath + "/IOS/a", ResourcePath.GetStreamWwwPath("a"));
        }
    }

    [Fact]
    public void Md5IsLowerHexOfTheUtf8Bytes()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", UpdateUtils.GetMD5("abc"));
        // The string overload hashes the string's UTF-8 bytes, so both overloads agree.
        Assert.Equal(UpdateUtils.GetMD5("語"), UpdateUtils.GetMD5(System.Text.Encoding.UTF8.GetBytes("語")));
    }

    [Fact]
    public void FileWritesMakeTheirFolderAndDirectoryDeletesKeepTheRoot()
    {
        using (GameEnv env = new GameEnv())
        {
            string root = env.persistentPath;
            // The folders a/b do not exist yet; the write creates them.
            WaitForFileWrite write = new WaitForFileWrite(root + "/a/b/text.txt", "old");
            Assert.True(Engine.RunUntil(() => !write.keepWaiting, 5));
            write = new WaitForFileWrite(root + "/a/b/text.txt", "新");
            Assert.True(Engine.RunUntil(() => !write.keepWaiting, 5));
            Assert.Null(write.error);
            Assert.Equal("新", File.ReadAllText(root + "/a/b/text.txt"));

            // The count 2 limits the write to the first two bytes of the array.
            write = new WaitForFileWrite(root + "/a/bytes", new byte[] { 1, 2, 3 }, 2);
            Assert.True(Engine.RunUntil(() => !write.keepWaiting, 5));
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(root + "/a/bytes"));

            write = new WaitForFileWrite("nofolder", "x");
            Assert.True(Engine.RunUntil(() => !write.keepWaiting, 5));
            Assert.NotNull(write.error);

            // Deleting the root removes everything inside it but keeps the root folder itself.
            WaitForDelDirectory del = new WaitForDelDirectory(root);
            Assert.True(Engine.RunUntil(() => !del.keepWaiting, 5));
            Assert.True(Directory.Exists(root));
            Assert.Empty(Directory.GetFileSystemEntries(root));
        }
    }
}
