/*
 * Keeps recorded voice files in a "record/" folder under the local resource path. On Start the
 * folder is created if needed and emptied, so files from an earlier launch are removed. Bytes from
 * the SDK side are written there through StringToRecordFile, and MyRecordToString reads a file
 * back with WWW in a coroutine. Both report their outcome to Lua through RecordCallback, which
 * shares this component's GameObject.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;
using Resource;
/// <summary>
/// 语音文件管理器
/// </summary>
namespace Soldevio.Core 
{
	public class RecordManager : MonoBehaviour
	{
	
		private static RecordManager _instance = null;
		public static RecordManager Instance
		{
			get
			{
				if (null == _instance)
				{
					// Looks up the same "RecordTool" object as RecordCallback, so both components
					// end up on one GameObject.
					GameObject go = GameObject.Find(RecordCallback.CALLBACK_GAMEOBJECT_NAME);
					if (null == go)
					{
						go = new GameObject(RecordCallback.CALLBACK_GAMEOBJECT_NAME);
						DontDestroyOnLoad(go);
						_instance = go.AddComponent<RecordManager>();
					}
					else
					{
						_instance = go.GetComponent<RecordManager>();
						
						if (null == _instance)
						{
							_instance = go.AddComponent<RecordManager>();
						}
					}
				}
				return _instance;
			}
		}
		
		public string RecordFilePath
		{
			get
			{
				return ResourcePath.localFilePath + "record/";
			}
		}
		
		
		/// <summary>
		/// The URL form of the record folder, used for WWW reads; writes go through RecordFilePath,
		/// so a read finds what a write created only when both name the same folder.
		/// </summary>
		public string RecordWwwPath
		{
			get
			{
				return ResourcePath.localWwwPath + "record/";
			}
		}
	
	
	    void Start () 
		{
		
			if(!Directory.Exists(RecordFilePath)){
				Directory.CreateDirectory(RecordFilePath);
			}
			ClearFiles(RecordFilePath);
		}
		
		/// <summary>
		/// 判断是否存在资源
		/// </summary>
		/// <returns>资源文件是否存在</returns>
		/// <param name="fileName">File name.</param>
		public bool ResIsExist(string fileName)
		{
			string path = RecordFilePath + fileName;
			return File.Exists(path);
		}

		/// <summary>
		/// A write that fails is reported through ErrorEvent instead of OnConvertOver.
		/// </summary>
		public void StringToRecordFile(byte[] bytes,string fileName){
			try{
				CreatFile(bytes, fileName);
				RecordCallback.Instance.OnConvertOver(fileName);
			}catch(Exception e){
				// The error text has the form "convert|fileName|exception".
				RecordCallback.Instance.ErrorEvent ("convert|"+fileName+"|"+e.ToString());
			}
		}
		
		
		/// <summary>
		/// 文件语音转String
		/// </summary>
		/// <param name="fileName">File name.</param>
		public void MyRecordToString(string fileName){
			StartCoroutine(UploadRes(fileName));
		}
		
		private IEnumerator UploadRes(string fileName){
			string url = RecordWwwPath + fileName;
			using (WWW www = new WWW(url)) {
				yield return www;
				if (!string.IsNullOrEmpty(www.error)) {
					RecordCallback.Instance.ErrorEvent ("upload|"+url+"|"+fileName);
				}
				else
				{
					// The file name is passed as the content argument, followed by the raw bytes.
					RecordCallback.Instance.OnResToStringOver (fileName,www.bytes);
				}
			}
		}
		
		private void CreatFile(byte[] bytes,string fileName){
			try
			{
				string path = RecordFilePath+fileName;
				FileInfo fi=new FileInfo(path);
				// FileInfo.Create overwrites an existing file of the same name.
				using (Stream stream = fi.Create())
				{
					stream.Write(bytes, 0,bytes.Length);
				}
			}
			catch(Exception e)
			{
				Debug.LogError("CreatFile error:" + e.ToString());
				throw;
			}
		}
	
		private void ClearFiles(string dirPath)
		{
			try
			{
				DirectoryInfo dir = new DirectoryInfo(dirPath);
				FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  
				foreach (FileSystemInfo v in fileinfo)  
				{  
						File.Delete(v.FullName);    
				}    

			}
			catch(Exception e)
			{
				// An exception is only logged and ends the loop, so later entries stay.
				Debug.Log(e.ToString());
			}
		}
	
	
	}
}
