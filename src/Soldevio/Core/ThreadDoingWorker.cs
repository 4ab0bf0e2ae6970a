/*
 * Runs a supplied callback repeatedly until another thread requests a stop through a shared flag.
 */
using System;


namespace Soldevio.Core
{
    public class ThreadDoingWorker
    {
        /// <summary>
        /// Volatile so the DoWork loop sees the RequestStop write from another thread.
        /// </summary>
        volatile bool m_shouldStop;
        System.Action m_done;

        public ThreadDoingWorker(Action done)
        {
            m_done = done;
        }

        public void DoWork()
        {
            // Checked only between calls, so a running callback finishes before the loop exits.
            while (!m_shouldStop)
            {
                m_done();
            }
        }

        public void RequestStop()
        {
            m_shouldStop = true;
        }
    }
}
