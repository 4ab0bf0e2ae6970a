/*
 * Writes each built-in Lua TextAsset as a file under luabytes/ in the decompress directory on a
 * background thread, counting progress in intHasCopyNum and in the shared stateVo. An exception
 * stops the loop at that file and is kept as text in error. Completion is flagged either way.
 */
using System.Threading;
using UnityEngine;

namespace Resource
{

    /// <summary>
    /// 复制内置lua文件
    /// </summary>
    public class WaitForCopyLua : CustomYieldInstruction
    {
        /// <summary>
        /// 异常提示
        /// </summary>
        public string error;
        private int m_intHasCopyNum = 0;

        /// <summary>
        /// 已经copy个数
        /// </summary>
        public int intHasCopyNum
        {
            get
            {
                return m_intHasCopyNum;
            }
        }
        private bool notComplete = true;

        /// <summary>
        /// 是否继续等待
        /// </summary>
        public override bool keepWaiting
        {
            get { return notComplete; }
        }

        public WaitForCopyLua(TextAsset[] luaAssets, UpdateStateMVo stateVo)
        {
            Thread mThread = new Thread(

                delegate (object obj)
                {
                    try
                    {
                        for (int i = 0, count = luaAssets.Length; i < count; i++)
                        {
                            // Both counters advance before the write, so after a failure they
                            // include the file that failed.
                            m_intHasCopyNum++;
                            stateVo.m_currentUncompressSize++;
                            UpdateUtils.CreateFile(ResourcePath.GetDecompressFilePath("luabytes/" + luaAssets[i].name), luaAssets[i].bytes);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        error = ex.ToString();
                    }

                    notComplete = false;
                }
            );
            mThread.Start(this);
        }
    }
}
