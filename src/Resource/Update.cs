/*
 * Collects the update pipeline's shared pieces. UpdateState is the phase enum. UpdateStateMVo is
 * the progress record the updater writes and UpdateProcessView reads every refresh. UpdateUtils
 * holds static helpers for MD5 hex digests, zlib decompression, file writing, recursive deletion,
 * and protobuf round-tripping of byte arrays.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Resource;
using System.Text;
using UnityEngine;

public enum UpdateState
{
	Connecting = 0,		// 链接服务器
	Uncompress = 1,		// 解压
	CheckUpdate = 2,	// 检查文件更新
	/// <summary>
	/// In this state UpdateProcessView opens the alert asking whether to download the new app
	/// package.
	/// </summary>
	StartDownApp = 3,
	DownAppUpdating = 4,// 下载App.
	DownAppEnd = 5,		// 下载App.
	Updating = 6,		// 更新游戏文件
	NoFreeSpace = 7,	// 手机剩余空间不足
	End = 8,			// 结束
	Start = 9,			// 开始更新文件
	UpdateFailed = 10,	// 更新失败,重新开始
}

namespace Resource
{
	/// <summary>
	/// Shared mutable progress state. Sizes are in bytes, and the view converts them to MB for
	/// display.
	/// </summary>
	public class UpdateStateMVo
	{
		public UpdateState m_updateState;
		/// <summary> 资源总大小 </summary>
		public long m_totalUpdateSize;
		/// <summary> 当前更新资源大小</summary>
		public long m_currentUpdateSize;
		/// <summary> 需要更新的总文件个数 </summary>
		public int m_totalUpdateCount;
		/// <summary> 当前处理的文件个数</summary>
		public int m_currentUpdateCount;
		/// <summary> 解压资源总数</summary>
		public int m_totalUncompressSize;
		/// <summary> 当前解压资源数</summary>
		public int m_currentUncompressSize;
	}
	

}

public static class UpdateUtils
{


	/// <summary>
	/// MD5计算
	/// </summary>
	/// <param name="bytes"></param>
	/// <returns></returns>
	public static string GetMD5(byte[] bytes)
	{
		try
		{
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] result = md5.ComputeHash(bytes);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < result.Length; i++)
			{
				// "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 digest becomes
				// a 32-character string.
				sb.Append(result[i].ToString("x2"));
			}
			return sb.ToString();
		}
		catch (Exception ex)
		{
			throw new Exception("GetMD5 error:" + ex.Message);
		}
	}

	/// <summary>
	/// MD5的字符串形式。
	/// </summary>
	/// <param name="str"></param>
	/// <returns></returns>
	public static string GetMD5(string str)
	{
		var md5 = System.Security.Cryptography.MD5.Create();
		// The string is hashed as UTF-8 bytes. Unlike the byte overload, exceptions here propagate
		// unwrapped.
		byte[] bytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < bytes.Length; i++)
		{
			sb.Append(bytes[i].ToString("x2"));
		}
	    return sb.ToString();
	}

	public static byte[] DeComPress(byte[] data)
	{
	    return ComponentAce.Compression.Libs.zlib.ZlibCompress.DecompressBytes(data);
	}

	#region 文件辅助函数.
	public static void CreateFile(string path, string content)
	{
		var bytes = System.Text.Encoding.UTF8.GetBytes(content);
		CreateFile(path, bytes);
	}

	public static void CreateFile(string path, byte[] bytes)
	{
		// The path must contain "/", because a missing slash makes LastIndexOf return -1 and
		// Substring throw.
		string tFullPath = path.Substring(0, path.LastIndexOf("/"));
		DirectoryInfo tDirInfo = new DirectoryInfo(tFullPath);
		if (!tDirInfo.Exists)
		{
			tDirInfo.Create();
		}

		// An existing file is deleted first, then FileMode.Create writes the new bytes from
		// scratch.
		if (System.IO.File.Exists(path))
		{
			System.IO.File.Delete(path);
		}
		using (FileStream fs = new FileStream(path, System.IO.FileMode.Create))
		{
			fs.Write(bytes, 0, bytes.Length);
			fs.Flush();
		}
	}

    public static bool UnSerialzeToT<T>(byte[] buffer, ref T tObj)
    {
        // Returns false for a null or empty buffer, or when deserialization throws. In both cases
        // tObj keeps its incoming value.
        if (null == buffer || 0 == buffer.Length)
        {
            return false;
        }

        try
        {
            object obj = ProtoBuf.Meta.RuntimeTypeModel.Default.Deserialize(new MemoryStream(buffer), null, typeof(T));
            tObj = (T)obj;
        }
        catch
        {
            Debug.Log("UnSerialzeToT error!");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Serialize:序列化数据为字节数组
    /// </summary>
    /// <param name="extensible">Extensible.</param>
    public static byte[] SerializeToBytes(ProtoBuf.IExtensible extensible)
    {
        MemoryStream stream = new MemoryStream();
        ProtoBuf.Serializer.Serialize<ProtoBuf.IExtensible>(stream, extensible);
        byte[] result = new byte[stream.Length];
        // GetBuffer returns the stream's whole internal array, which can be longer than the
        // written data, so only the first stream.Length bytes are copied.
        var buffer = stream.GetBuffer();
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = buffer[i];
        }
        return result;
    }

	/// <summary>
	/// 删除目录下的所有文件.
	/// </summary>
	/// <param name="path"></param>
	/// <param name="deleRoot"></param>
    public static void DeleteAllFile(string path, bool deleRoot = false)
	{
		string[] files = Directory.GetFiles(path);
		string[] dirs = Directory.GetDirectories(path);
		
		foreach (var file in files)
		{
			// Clears attributes such as read-only before deleting, so File.Delete does not refuse
			// those files.
			File.SetAttributes(file, FileAttributes.Normal);
			File.Delete(file);
		}
		
		foreach (var dir in dirs)
		{
			// Subdirectories are always removed entirely. The top-level path itself is removed
			// only when deleRoot is true.
			DeleteAllFile(dir, true);
		}
		
		if (deleRoot)
		{
			DirectoryInfo direction = new DirectoryInfo(path);
			if (direction.Exists)
			{
				direction.Delete(true);
			}
		}
	}

	#endregion
}
