using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Soldevio.Core
{
    /// <summary>
    /// A node of the chat keyword trie: its character, whether a word ends here, its depth from the
    /// root (the length of the word that ends here) and its children.
    /// </summary>
    [Serializable]
    [ProtoContract(Name = @"KeyWordTreeB")]
    public class KeyWordTreeB : IExtensible
    {
        [ProtoMember(1, IsRequired = false, Name = @"key", DataFormat = DataFormat.Default)]
        public char key;

        [ProtoMember(2, IsRequired = false, Name = @"isEnd", DataFormat = DataFormat.Default)]
        public bool isEnd;

        [ProtoMember(3, IsRequired = false, Name = @"depth", DataFormat = DataFormat.TwosComplement)]
        public int depth;

        [ProtoMember(4, Name = @"data", DataFormat = DataFormat.Default)]
        public List<KeyWordTreeB> data = new List<KeyWordTreeB>();

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
