/*
 * DoWork calls the given action again and again, blocking its caller, until RequestStop sets the
 * volatile flag.
 */
using System;

namespace Soldevio.Core
{
    public class ThreadDoWorker
    {
        volatile bool m_shouldStop;

        Action m_done;

        public ThreadDoWorker(Action done)
        {
            m_done = done;
        }

        public void DoWork()
        {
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
