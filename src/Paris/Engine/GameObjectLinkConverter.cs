/*
 * Gives property editors a drop-down of the names of all game objects in the active scene's layer
 * and turns a chosen name into a GameObjectLink. Names are read fresh from Scene2d.Active on every
 * call, so a scene must be active. ConvertTo maps a link, an index or a name back to a listed
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Paris.Engine.Types;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Scene;

namespace Paris.Engine
{
    public class GameObjectLinkConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        /// <summary>
        /// Exclusive, so only names from the list can be chosen.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> names = GetGameObjectNameList();
            return new StandardValuesCollection(names);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            List<string> names = GetGameObjectNameList();
            if (destinationType == typeof(string))
            {
                if ( value is GameObjectLink )
                {
                    GameObjectLink goLink = (GameObjectLink)value;
                    int index = names.IndexOf( goLink.Name );
                    // A link whose object is no longer in the scene shows as an empty string.
                    if (index == -1)
                        return "";
                    return names[index];
                }
                else if (value is int)
                {
                    int index = (int)value;
                    // An index past the end gives the last name; with 3 names, 5 gives the third. A
                    // negative index, or one into an empty list, shows as an empty string.
                    if (index < 0 || names.Count == 0)
                        return "";
                    if ( index >= names.Count )
                        return names[names.Count-1];
                    return names[index];
                }
                else if (value is string)
                {
                    // A listed name gives the list's own copy; any other shows as an empty string.
                    int index = names.IndexOf((string)value);
                    if (index == -1)
                        return "";
                    return names[index];
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The name is wrapped as given, without checking that such an object exists.
                return new GameObjectLink((string)value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        private List<string> GetGameObjectNameList()
        {
            // Names are listed in layer order, and duplicates are kept.
            GameObjectLayer goLayer = Scene2d.Active.Playfield.GOLayer;
            List<string> names = new List<string>();
            foreach (GameObjectLayer.GameObjectData goData in goLayer.GameObject2dList)
            {
                names.Add(goData.m_gameObject.Name);
            }
            return names;
        }
    }
}
