/*
 * Creates a single T lazily on the first access to Instance and returns it afterwards; Exists
 * checks for it without creating one.
 */
using System;

namespace Soldevio.Core
{
    public class Singleton<T> where T : new()
    {
        private static T m_instance;

        public static bool Exists
        {
            get
            {
                return m_instance != null;
            }
        }

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new T();
                }
                return m_instance;
            }
        }
    }
}
