/*
 * Shows an int property in the editor as a drop-down of enum member names. The enum type comes
 * from the property's EnumType attribute, and members marked Browsable(false) are left out.
 * Integers become names for display and picked names become integers again. The name and value
 * lists are built from the first property descriptor seen and then kept for this converter
 * instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Paris.Damage;

namespace Paris
{
    public class EnumTypeConverter : StringConverter
    {
        /// <summary>
        /// The two lists run in parallel: index i in each refers to the same enum member.
        /// </summary>
        List<string> m_enumValues = null;
        List<int> m_intValue = null;
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means the user can only pick from the listed names, not type a free value.
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            
            FillValues(context.PropertyDescriptor);
            return new TypeConverter.StandardValuesCollection(m_enumValues);

        }

        public override object ConvertTo(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is int && destinationType == typeof(string))
            {
                int valInt = (int)value;
                FillValues(context.PropertyDescriptor);
                for (int i = 0; i < m_intValue.Count; ++i)
                {
                    if (m_intValue[i] == valInt)
                    {
                        return m_enumValues[i];
                    }

                   
                }
                // An int that matches no listed value is shown as the first listed name.
                return m_enumValues[0];

            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Looks up the exact name and returns the int at the same index; FillValues must
                // already have run through GetStandardValues or ConvertTo.
                return m_intValue[m_enumValues.IndexOf((string)value)];
            }

            return base.ConvertFrom(context, culture, value);
        }

        void FillValues(PropertyDescriptor l_prop)
        {
            
                // Runs only once per instance, since later calls see the lists already built.
                if (m_enumValues == null)
                {
                    m_enumValues = new List<string>();
                    m_intValue = new List<int>();

                    
                    foreach (global::System.Attribute att in l_prop.Attributes)
                    {

                        


                        if (att is global::Paris.EnumType)
                        {

                            Type enumType = ((global::Paris.EnumType)att).GetEnumType;
                            // Static public fields of an enum are its members; the instance field
                            // holding the value is left out.
                            FieldInfo[] fieldInfo = enumType.GetFields(BindingFlags.Static|BindingFlags.Public|BindingFlags.GetField);



                            for (int i = 0; i < fieldInfo.Length; ++i)
                            {
                                bool addValue = true;
                        
                                //get fileds own attribs to look for browsable
                                foreach (Attribute fieldAttrib in fieldInfo[i].GetCustomAttributes(true))
                                {
                                    if (fieldAttrib is global::System.ComponentModel.BrowsableAttribute)
                                    {
                                        // The last Browsable attribute found decides; a member
                                        // with none is shown.
                                        addValue = ((global::System.ComponentModel.BrowsableAttribute)fieldAttrib).Browsable;
                                    }                              
                                }

                                //add value if goes attrib visibles
                                if (addValue)
                                {
                                    m_enumValues.Add(fieldInfo[i].Name);
                                    // Unboxing the enum value to int works when the enum's
                                    // underlying type is int.
                                    m_intValue.Add((int)fieldInfo[i].GetValue(null));
                                }

                            }
                        }

                    }

                }
            
        }
    }
}
