/*
 * Supplies a design-time drop-down for a string property. The only choices are an empty entry and
 * the assembly-qualified names of every type in the Paris.Game.HUD namespace of the assembly that
 * holds Paris.Paris. The list is static and built on the first construction, then shared by all
 * later instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Paris.Engine.System.Helper;

namespace Paris 
{
    public class HUDTypeConverter : StringConverter
    {
        static List<string>	m_hudValues;
        public HUDTypeConverter() 
        {
            FillList();
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive, so the property grid accepts only listed values, never free text.
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(m_hudValues);
        }

        void FillList()
        {
            if ( m_hudValues == null )
            {
                m_hudValues = new List<string>();

                // An empty entry comes first, so the property can be left without a HUD type.
                m_hudValues.Add("");

                Type type = Helpers.GetType("Paris.Paris, Paris");
                Assembly assembly = Assembly.GetAssembly(type);

                Type[] types = assembly.GetTypes();

                foreach ( Type iType in types )
                {
                    if ( iType.Namespace == "Paris.Game.HUD" )
                    {
                        // Adding ", Paris" makes each entry a type name that includes its
                        // assembly, in the form "Namespace.Type, Paris".
                        m_hudValues.Add(iType.FullName + ", Paris");
                    }
                }
            }
        }

    }
}
