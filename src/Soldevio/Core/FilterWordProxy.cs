/*
 * Loads the chat keyword trie and the dynamic loading config from one asset bundle, then filters
 * chat text against that trie. FilterWordProxy, on its first registration, loads the
 * "config/proxy" bundle, hands each text asset to a deserializer chosen by the asset's name, and
 * unloads the bundle. The keyword tree lands in the KeyWordTools singleton, where Query and
 * Replace read it. Until that tree is set, every lookup finds nothing. Replace first removes
 * emoji, then walks the text and swaps each keyword, together with the symbols placed inside it,
 * for one asterisk.
 */
using UnityEngine;
using System;
using LitJson;
using Resource;

namespace Soldevio.Core
{
    /// <summary>
    /// 关键字过滤
    /// </summary>
    public class FilterWordProxy : BasicProxy
    {
        /// <summary>
        /// Static, so the bundle is loaded once per process even when a new proxy is registered
        /// again; it is set before the load is requested, so a second registration in the meantime
        /// does not start another load.
        /// </summary>
        public static bool isLoadKeyWord = false;

        public FilterWordProxy()
            : base("KeyWord")
        {
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            if (isLoadKeyWord == false)
            {
                isLoadKeyWord = true;
                ABFileLoader fileLoader = new ABFileLoader("config/proxy", true);

                // Asset names not matched below are ignored; the bundle is unloaded after every
                // asset has been dispatched.
                ResourceManager.Instance.LoadLoader(fileLoader, (lb) =>
                {
                    TextAsset[] txtArray = fileLoader.LoadAllAssets<TextAsset>();
                    for (int i = 0, imax = txtArray.Length; i < imax; i++)
                    {
                        switch (txtArray[i].name)
                        {
                            case "data_chat_key_word":
                                {
                                    DealChatWord(txtArray[i]);
                                }
                                break;
                            case "dynmoduleres":
                                {
                                    DealLodingConfig(txtArray[i]);
                                }
                                break;
                        }
                    }
                    ResourceManager.Instance.Unload("config/proxy", true, false);
                }, true);
            }
        }

        private void DealChatWord(TextAsset txtData)
        {
            // A null result leaves keyTreeB as it was, so filtering keeps using the previous tree,
            // or none at all.
            UnSerialConfig.Instance.UnSerializeBytes(txtData.bytes, typeof(KeyWordTreeB), (obj) =>
            {
                if (obj != null)
                {
                    KeyWordTools.Instance.keyTreeB = obj as KeyWordTreeB;
                }
            });
        }

        private void DealLodingConfig(TextAsset txtData)
        {
            UnSerialConfig.Instance.UnSerializeBytes(txtData.bytes, typeof(DynLoadConfigData), (obj) =>
            {
                if (obj != null)
                {
                    ResourceManager.Instance.SetLoadingConfig(obj as DynLoadConfigData);
                }
            });
        }
    }

    public class KeyWordTools
    {
        /// <summary>
        /// 用来刷新聊天关键字
        /// </summary>
        public KeyWordTreeB keyTreeB = null;

        private KeyWordTools() { }

        private static KeyWordTools _instance = new KeyWordTools();

        public static KeyWordTools Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// 查询特定字符是否是敏感词汇
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public bool Query(string word)
        {
            byte symbol;
            // True only when a keyword starts at the first character of word; a keyword later in
            // the string is not found.
            return 0 < QueryLen(word, out symbol, keyTreeB);
        }

        /// <summary>
        /// 过滤表情并替换敏感词汇
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public string Replace(string word)
        {
            return ReplaceSymbol(FilterEmoji(word));
        }

        public string FilterEmoji(string word)
        {
            // 过滤emoji表情
            const string pattern = @"\uD83C[\uDF00-\uDFFF]|\uD83D[\uDC00-\uDE4F]";
            // The pattern matches the surrogate pairs for U+1F300 to U+1F64F; emoji outside that
            // range stay in the text.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern);
            return regex.Replace(word, string.Empty);
        }

        /// <summary>
        /// 特殊字符
        /// </summary>
        private const string sym = " /\\!@#$%^&*￥…（）！()-=_+—~·`';:,<>?？，。：；、'‘’“”【】[]{}|\"";

        /// <summary>
        /// 在子节点中查找指定文字
        /// </summary>
        /// <param name="key"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        private KeyWordTreeB GetDataByKey(char key, KeyWordTreeB parent)
        {
            // Linear scan over the children, in which the first child with that character wins;
            // parent.data must not be null.
            foreach (KeyWordTreeB tree in parent.data)
            {
                if (key == tree.key)
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// 查询敏感词汇在特定字符串中的长度
        /// 用来替换敏感字符版
        /// </summary>
        /// <param name="word">string属性</param>
        /// <param name="symbol">out返回值,特定文字包含特殊属性数量</param>
        /// <param name="parent">protobufkey对象</param>
        /// <param name="symbolNum">内部使用传递特殊字符的参数</param>
        /// <returns>如果是敏感词汇则返回其长度,反之则返回0</returns>
        private int QueryLen(string word, out byte symbol, KeyWordTreeB parent, byte symbolNum = 0)
        {
            // Matches only from word[0] downward, one character per trie level, and returns the
            // depth of the deepest end node reached, or 0; symbol is set to the count of symbols
            // skipped before that node. Example, keyword "ab" and input "a*b": 'a' is found below
            // the root but is not an end, so "*b" is tried. '*' is in sym and the parent is not
            // the root, so symbolNum becomes 1 and "b" is tried. 'b' is an end node and the empty
            // rest returns 0, so the result is b's depth with symbol 1.
            if (parent == null)
            {
                symbol = symbolNum;
                return 0;
            }
            if (string.IsNullOrEmpty(word))
            {
                symbol = symbolNum;
                return 0;
            }
            char key = word[0];
            foreach (char c in sym)
            {
                // Inside a word a symbol is consumed without moving down the trie; before its
                // first character it is no part of the match.
                if (key == c && parent != keyTreeB)
                {
                    symbolNum++;
                    symbol = symbolNum;
                    return QueryLen(word.Substring(1), out symbol, parent, symbolNum);
                }
            }
            KeyWordTreeB child = GetDataByKey(key, parent);
            if (child != null)
            {
                symbol = symbolNum;
                if (child.isEnd)
                {
                    int len = QueryLen(word.Substring(1), out symbol, child, symbolNum);
                    // A longer match deeper in the trie beats the word ending here. Otherwise this
                    // node's depth is the match length, with only the symbols met before it.
                    if (0 < len) return len;
                    symbol = symbolNum;
                    return child.depth;
                }
                else
                {
                    // A keyword prefix that runs out at the last character is no match.
                    return 1 < word.Length ? QueryLen(word.Substring(1), out symbol, child, symbolNum) : 0;
                }
            }
            // No child holds this character, so this branch yields 0, and an end node higher up,
            // if any, supplies the length instead.
            symbol = symbolNum;
            return 0;
        }

        /// <summary>
        /// 用来替换敏感词汇
        /// </summary>
        /// <param name="word">被检测的字符串</param>
        /// <returns>返回处理后的字符串</returns>
        private string ReplaceSymbol(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return string.Empty;
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            while (0 < word.Length)
            {
                int len;
                byte symbol;
                // Each pass looks for a keyword starting at the head of the remaining text;
                // without one, a single character is copied and the head advances by one.
                len = QueryLen(word, out symbol, keyTreeB);
                if (len == 0)
                {
                    builder.Append(word[0]);
                    word = word.Substring(1);
                }
                else
                {
                    // The whole keyword, whatever its length, becomes one asterisk, and len +
                    // symbol drops it along with the symbols inside it; in the "a*b" example, with
                    // a depth of 2 for 'b', three characters are dropped.
                    builder.Append('*');
                    word = word.Substring(len + symbol);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// 获取键盘以外区域的高度,是屏幕总高度的百分比
        /// </summary>
        public float GetKeyBoardHeight()
        {
            // The SDK answer is JSON whose "height" member must hold an int for the cast below to
            // succeed.
            string json = Soldevio.SDK.JhSDKInterface.Instance.SDKCallWithReturn("getKeyboardHeight", null);
            JsonData jsonObject = JsonMapper.ToObject(json);
            float height = (int)jsonObject["height"] * 1f;
            // Example: a 1920 pixel screen with a 480 pixel keyboard gives (1920 - 480) / 1920 =
            // 0.75.
            return (Screen.height - height) / Screen.height;
        }
    }
}
