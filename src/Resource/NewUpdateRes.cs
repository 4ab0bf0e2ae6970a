/*
 * Defines protobuf-net message types for resource update data: a map from string keys to bundle
 * and asset name pairs, a version record that holds per-file entries for resources and for Lua
 * files, and a map from string keys to lists of file entries. UpdateFileInfo is the shared
 * per-file record, and its location field is a bit set that the flag properties read. Each type
 * implements IExtensible, so fields this code does not know about are kept when a message is read
 * and written again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Resource
{
	[Serializable]
	[ProtoContract(Name = @"MergeResConfigB")]
	public class MergeResConfigB : IExtensible
	{
        /// <summary>
        /// Holds fields that protobuf-net read but could not map to a member. GetExtensionObject
        /// creates it only when createIfMissing is true.
        /// </summary>
        private IExtension extensionObject;

		/// <summary>
		/// The number 1 is the field's identity in the binary format. Changing it would stop
		/// existing serialized data from mapping onto this member.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name = @"dicMerge", DataFormat = DataFormat.Default)]
		public System.Collections.Generic.Dictionary<string,MergeBundleConfigBVo> dicMerge = new Dictionary<string,MergeBundleConfigBVo>();

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}

	[Serializable]
	[ProtoContract(Name = @"MergeBundleConfigBVo")]
	public class MergeBundleConfigBVo : IExtensible
	{
		[ProtoMember(1, IsRequired = true, Name = @"strBundle", DataFormat = DataFormat.Default)]
		public string strBundle;

        [ProtoMember(2, IsRequired = true, Name = @"strAssetName", DataFormat = DataFormat.Default)]
        public string strAssetName;

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    [Serializable]
    [ProtoContract(Name = @"UpdateFileInfoDic")]
    public class UpdateFileInfoDic : IExtensible
    {
        [ProtoMember(1, IsRequired = true, Name = @"strResVersion", DataFormat = DataFormat.Default)]
        public string strResVersion;
        [ProtoMember(2, IsRequired = true, Name = @"strAppVersion", DataFormat = DataFormat.Default)]
        public string strAppVersion;
        [ProtoMember(3, IsRequired = true, Name = @"strCodeVersion", DataFormat = DataFormat.Default)]
        public string strCodeVersion;

        /// <summary>
        /// Resource entries and Lua entries are kept in separate maps. Both start empty rather than
        /// null, so lookups on a new instance do not throw.
        /// </summary>
        [ProtoMember(4, IsRequired = true, Name = @"dicResInfo", DataFormat = DataFormat.Default)]
        public Dictionary<string, UpdateFileInfo> dicResInfo = new Dictionary<string, UpdateFileInfo>();

        [ProtoMember(5, IsRequired = true, Name = @"dicLuaInfo", DataFormat = DataFormat.Default)]
        public Dictionary<string, UpdateFileInfo> dicLuaInfo = new Dictionary<string, UpdateFileInfo>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    [Serializable]
    [ProtoContract(Name = @"UpdateFileInfo")] 
    public class UpdateFileInfo : IExtensible
    {
        /// <summary>
        /// The default location of 0 sets no flag bits, so isZip and isLua are false unless the
        /// caller passes tag bits.
        /// </summary>
        public UpdateFileInfo(string name, string md5, long size, int location = 0)
        {
            this.name = name;
            this.md5 = md5;
            this.size = size;
            this.location = location;
        }
        /// <summary>
        /// Lets protobuf-net create instances when it reads data.
        /// </summary>
        public UpdateFileInfo(){}
        [ProtoMember(1, IsRequired = true, Name = @"name", DataFormat = DataFormat.Default)]
        public string name;

        [ProtoMember(2, IsRequired = true, Name = @"md5", DataFormat = DataFormat.Default)]
        public string md5;

        [ProtoMember(3, IsRequired = true, Name = @"size", DataFormat = DataFormat.Default)]
        public long size;

        /// <summary>
        /// TwosComplement writes the int as a plain varint. Negative values would take the full ten
        /// bytes.
        /// </summary>
        [ProtoMember(4, IsRequired = true, Name = @"location", DataFormat = DataFormat.TwosComplement)]
        public int location;

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

        /// <summary>
        /// This is true when the IsZip bit is set in location. For example, location =
        /// UpdateFileTag.IsZip gives true, and location = 0 gives false.
        /// </summary>
        public bool isZip{ get { return 0 != (this.location & UpdateFileTag.IsZip); } }
        /// <summary>
        /// The setter does nothing, so assigning isLua has no effect. The value comes only from the
        /// IsLua bit in location.
        /// </summary>
        public bool isLua { get { return 0 != (this.location & UpdateFileTag.IsLua); } set { } }
        /// <summary>
        /// This is false only when md5 is exactly the string "0". Any other value, including null,
        /// gives true.
        /// </summary>
        public bool isDownSus { get { return this.md5 != "0"; } }

    }

	[Serializable]
	[ProtoContract(Name = @"DynLoadConfigData")]
	public class DynLoadConfigData : IExtensible
	{
        private IExtension extensionObject;

		/// <summary>
		/// Each key maps to an ordered list of file records, which start empty.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name = @"dicResModules", DataFormat = DataFormat.Default)]
		public Dictionary<string,List<UpdateFileInfo>> dicResModules = new Dictionary<string,List<UpdateFileInfo>>();

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
