/*
 * Refers to a GameObject2d by name and resolves it lazily against the active scene, caching the
 * object after the first successful lookup. Name and GetLink share that cache, and the type is
 * serializable with a converter for editing.
 */
using System;
using System.ComponentModel;
using Paris.Engine.Scene;

namespace Paris.Engine.Types
{
    [Serializable]
    [TypeConverter(typeof(GameObjectLinkConverter))]
    public class GameObjectLink
    {
        public GameObjectLink()
        {
        }
        public GameObjectLink(String l_objectName)
        {
            m_sGameObjectName = l_objectName;
        }
        public String Name
        {
            get
            {
                // Once the object is resolved, Name reports the live object's name rather than the
                // stored one. While it is unresolved, the stored name is returned.
                if (m_gameObject == null)
                {
                    if (m_sGameObjectName != "")
                    {
                        m_gameObject = FindObject(m_sGameObjectName);
                    }
                    if (m_gameObject == null)
                        return m_sGameObjectName;
                }

                return m_gameObject.Name;
            }
            set
            {
                // The cached object is dropped, so Name and GetLink resolve the new name.
                m_sGameObjectName = value;
                m_gameObject = null;
            }
        }
        public GameObject2d GetLink()
        {
            if (m_gameObject == null && m_sGameObjectName != "")
            {
                m_gameObject = FindObject(m_sGameObjectName);
            }
            return m_gameObject;
        }
        GameObject2d FindObject(String i_sName)
        {
            // With no active scene this returns null, so the cache stays empty and the next call
            // tries the lookup again.
            if (Scene2d.Active != null)
                return Scene2d.Active.GetGameObject2dByName(i_sName);
            else
                return null;
        }

        GameObject2d m_gameObject = null;
        String m_sGameObjectName = "";
    }
}
