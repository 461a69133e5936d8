/*
 * An attribute that marks a member's scope as either per instance or per class. The constructor
 * sets the scope, and Scope can read or change it later. BasicAnimatedGameObject tags its editable
 * properties with PS_Instance.
 */
using System;
using System.Linq;

namespace Paris.Engine
{
    [AttributeUsage(AttributeTargets.All)]
    public class GameObjectAttributes : Attribute
    {
        public enum PropertyScope : int { PS_Instance, PS_Class };

        PropertyScope m_propertyScope;

        public GameObjectAttributes(PropertyScope l_propertyScope)
        {
            m_propertyScope = l_propertyScope;
        }

        public PropertyScope Scope
        {
            get { return m_propertyScope; }
            set { m_propertyScope = value; }
        }
    }
}
