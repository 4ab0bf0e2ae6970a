/*
 * Deserializes a protobuf byte array into T with protobuf-net's default RuntimeTypeModel. Unlike
 * the other wait classes it runs synchronously inside the constructor. notComplete is already
 * false when the object is returned, so a yield on it resumes at once.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Resource
{
    /// <summary>
    /// 序列化
    /// </summary>
    public class WaitForSerialze<T> : CustomYieldInstruction
    {
        /// <summary>
        /// 异常提示
        /// </summary>
        public string error;
        /// <summary>
        /// 是否完成
        /// </summary>
        private bool notComplete = true;

        /// <summary>
        /// 返回对象
        /// </summary>
        private T m_tObj = default(T);

        /// <summary>
        /// 返回对象
        /// </summary>
        public T tObj
        {
            get
            {
                return m_tObj;
            }
        }

        public WaitForSerialze(byte[] buffer)
        {
            try
            {
                // Null or empty input sets error and leaves tObj as default(T).
                if (buffer!=null && buffer.Length > 0)
                {
                    object objT = ProtoBuf.Meta.RuntimeTypeModel.Default.Deserialize(new System.IO.MemoryStream(buffer), null, typeof(T));
                    // A result that cannot be cast to T throws here, and the catch below records
                    // it in error.
                    m_tObj = (T)objT;
                }
                else
                {
                    error = "bytes is null!";
                }
            }
            catch (System.Exception ex)
            {
                error = ex.ToString();
            }

            notComplete = false;
        }

        /// <summary>
        /// 是否继续等待
        /// </summary>
        public override bool keepWaiting
        {
            get { return notComplete; }
        }
    }
}
