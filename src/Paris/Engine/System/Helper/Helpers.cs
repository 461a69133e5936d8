/*
 * Resolves a type from its name, falling back to the assembly named by PROJECT_NAME when the plain
 * lookup fails.
 */
using System;
using System.Linq;

namespace Paris.Engine.System.Helper
{
    static public class Helpers
    {
        #region Files & Folders

        static public string PROJECT_NAME = "Paris";

        public static Type GetType(string i_sTypeName)
        {
            Type typeToLoad = null;
            typeToLoad = Type.GetType(i_sTypeName);
            // "Foo.Bar" is retried as "Foo.Bar, Paris" (using PROJECT_NAME). An assembly-qualified
            // "Foo.Bar, Paris" has ", Paris" replaced with PROJECT_NAME. The result is null if
            // every attempt fails.
            if ( typeToLoad == null )
            {
                if (i_sTypeName.Contains(','))
                {
                    i_sTypeName = i_sTypeName.Replace(", Paris", ", " + PROJECT_NAME);
                    typeToLoad = Type.GetType(i_sTypeName);
                }
                else
                {
                    typeToLoad = Type.GetType(i_sTypeName + ", " + PROJECT_NAME);
                }
            }

            return typeToLoad;
        }
        #endregion
    }
}
