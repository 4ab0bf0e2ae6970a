using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// Turns protobuf config bytes into objects on a worker thread. Each callback runs on the main
    /// thread, in a later frame, with the object, or with null when the bytes do not parse.
    /// </summary>
    public class UnSerialConfig : Singleton<UnSerialConfig>
    {
        private class Job
        {
            public byte[] bytes;
            public Type type;
            public Action<object> callback;
            public object result;
            public string error;
        }

        /// <summary>
        /// Hands the finished jobs' callbacks to the main thread, once a frame.
        /// </summary>
        private class Dispatcher : MonoBehaviour
        {
            public UnSerialConfig owner;

            void Update()
            {
                owner.Deliver();
            }
        }

        private readonly Queue<Job> m_todo = new Queue<Job>();
        private readonly Queue<Job> m_done = new Queue<Job>();
        private ThreadDoWorker m_worker;
        private Thread m_thread;
        private Dispatcher m_dispatcher;

        public void UnSerializeBytes(byte[] bytes, Type type, Action<object> callback)
        {
            if (m_dispatcher == null)
            {
                GameObject go = new GameObject("UnSerialConfig");
                UnityEngine.Object.DontDestroyOnLoad(go);
                m_dispatcher = go.AddComponent<Dispatcher>();
                m_dispatcher.owner = this;
            }
            lock (m_todo)
            {
                m_todo.Enqueue(new Job { bytes = bytes, type = type, callback = callback });
                Monitor.Pulse(m_todo);
            }
            if (m_thread == null)
            {
                m_worker = new ThreadDoWorker(DoOne);
                m_thread = new Thread(m_worker.DoWork);
                m_thread.IsBackground = true;
                m_thread.Start();
            }
        }

        /// <summary>
        /// Ends the worker; jobs not yet called back are dropped.
        /// </summary>
        public void StopUnSerialize()
        {
            if (m_thread == null)
            {
                return;
            }
            m_worker.RequestStop();
            lock (m_todo)
            {
                m_todo.Clear();
                Monitor.Pulse(m_todo);
            }
            m_thread.Join();
            m_thread = null;
            lock (m_done)
            {
                m_done.Clear();
            }
        }

        /// <summary>
        /// One turn of the worker: waits a while for a job, then parses it. The wait has a limit, so
        /// a stop requested just before it is still seen.
        /// </summary>
        private void DoOne()
        {
            Job job;
            lock (m_todo)
            {
                if (m_todo.Count == 0)
                {
                    Monitor.Wait(m_todo, 100);
                }
                if (m_todo.Count == 0)
                {
                    return;
                }
                job = m_todo.Dequeue();
            }
            try
            {
                job.result = ProtoBuf.Meta.RuntimeTypeModel.Default.Deserialize(new MemoryStream(job.bytes), null, job.type);
            }
            catch (Exception e)
            {
                job.error = e.Message;
            }
            lock (m_done)
            {
                m_done.Enqueue(job);
            }
        }

        private void Deliver()
        {
            while (true)
            {
                Job job;
                lock (m_done)
                {
                    if (m_done.Count == 0)
                    {
                        return;
                    }
                    job = m_done.Dequeue();
                }
                if (job.error != null)
                {
                    Debug.LogError("UnSerialConfig: " + job.type.Name + " does not parse: " + job.error);
                }
                job.callback(job.result);
            }
        }
    }
}
