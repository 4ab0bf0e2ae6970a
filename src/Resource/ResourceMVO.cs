/*
 * Holds plain data for the resource loader: a pending asset-bundle request and bit-flag constants
 * for update files. Each constructor fills only one of the two callbacks and leaves the other
 * null.
 */
using UnityEngine;

namespace Resource
{
	/// <summary>
	/// 待下载的ab包信息
	/// </summary>
	public class LoaderRequestVo
	{
		public string strAssetName;

		public ResourceCallback onAssetsCall;

		public AssetBundleLoader.OnLoaderLoaded onLoaderCall;
		
		public object parms;

		public LoaderRequestVo(string strName, ResourceCallback onCall, object parms)
		{
			this.strAssetName = strName;
			this.parms = parms;
			this.onAssetsCall = onCall;
		}

		public LoaderRequestVo(string strName, AssetBundleLoader.OnLoaderLoaded onCall, object parms = null)
		{
			this.strAssetName = strName;
			this.parms = parms;
			this.onLoaderCall = onCall;
		}

	}

	/// <summary>
	/// The flags combine by OR. InStreamPath is zero, so it means only that InLocalPath is absent.
	/// For example, InLocalPath | IsZip = 5 marks a compressed file in the local folder.
	/// </summary>
	public class UpdateFileTag
	{ 
		public const int InStreamPath = 0x0000;				// 存放在/Assets/StreamingAssets/文件夹下.
		public const int InLocalPath = 0x0001;				// 存放在/Asset/StreamingAssets/Local/文件夹下.

		public const int DynLoad = 0x0002;					// 动态加载.

		public const int IsZip	 = 0x0004;					// 是否是压缩文件
		public const int IsLua	 = 0x0008;					// 是否是Lua.
	}

}
