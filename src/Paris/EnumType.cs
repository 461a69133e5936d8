/*
 * Attribute that tags any kind of code element with an enum type, which is read back through
 * GetEnumType.
 */
namespace Paris
{
    using global::System;

    [AttributeUsage(AttributeTargets.All)]
    public class EnumType : Attribute
    {
        public EnumType(Type l_enumType)
        {
            m_enumType = l_enumType;
        }

        public Type GetEnumType
        {
            get { return m_enumType; }
        }

        private Type m_enumType;
    }
}
