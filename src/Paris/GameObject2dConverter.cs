/*
 * Makes a property grid show only the properties that carry a GameObjectAttributes attribute,
 * whatever their other attributes are.
 */
using System;
using System.ComponentModel;
using Paris.Damage;

namespace Paris
{
    public class GameObject2dConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {

            PropertyDescriptorCollection allProperties = TypeDescriptor.GetProperties(value,attributes);

            PropertyDescriptorCollection filterProperties = new PropertyDescriptorCollection(null);

            foreach (PropertyDescriptor prop in allProperties)
            {
                bool isOwnAttribType=false;
                // The loop stops at the first matching attribute, so a property is added at most
                // once.
                for (int i = 0; i < prop.Attributes.Count && !isOwnAttribType; ++i)
                {
                    if (prop.Attributes[i] is global::Paris.Engine.GameObjectAttributes)
                    {
                        isOwnAttribType=true;
                        filterProperties.Add(prop);
                    }
                }
            }

            return filterProperties;

        }
    }
}
