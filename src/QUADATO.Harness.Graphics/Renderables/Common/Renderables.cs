/*
 * Resolves a renderable Type from its simple class name, searching two families: types derived
 * from BaseRenderable_New and types derived from BaseRenderable_NI, as listed by
 * GetDerivedHarnessTypes. Each family is indexed into a name lookup on first request and cached in
 * a static field. The combined search tries the New family first.
 */
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Třída pro práci s renderables.
    /// </summary>
    public static class Renderables
    {
        /// <summary>
        /// Built lazily by CreateRenderablesNew; stays null if building throws, so the next request
        /// tries to build it again.
        /// </summary>
        private static ILookup<string, Type> _RenderablesNew;

        private static ILookup<string, Type> _RenderablesNi;

        private static bool CreateRenderablesNew()
        {
            try
            {
                _RenderablesNew = typeof(BaseRenderable_New).GetDerivedHarnessTypes().ToLookup(t => t.Name, t => t);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool CreateRenderablesNi()
        {
            try
            {
                _RenderablesNi = typeof(BaseRenderable_NI).GetDerivedHarnessTypes().ToLookup(t => t.Name, t => t);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Vrátí obsah odpovídající zadanému jménu.
        /// </summary>
        public static Type GetRenderableNewType(string TypeName)
        {
            // The lookup is built only while the field is null; a failed build makes this return
            // null instead of throwing.
            if (_RenderablesNew == null && !CreateRenderablesNew())
            {
                return null;
            }
            // Several types may share one simple name, and only the first is returned; an unknown
            // name yields an empty sequence and so null.
            return _RenderablesNew[TypeName].FirstOrDefault();
        }

        /// <summary>
        /// Vrátí kresbu odpovídající zadanému jménu.
        /// </summary>
        public static Type GetRenderableNiType(string TypeName)
        {
            if (_RenderablesNi == null && !CreateRenderablesNi())
            {
                return null;
            }
            return _RenderablesNi[TypeName].FirstOrDefault();
        }

        /// <summary>
        /// hledá typ kresby obou modulů
        /// </summary>
        public static Type GetRenderableAllType(string TypeName)
        {
            // New types take precedence: when both families hold the same name, the NI type is
            // never returned.
            Type ret = GetRenderableNewType(TypeName);
            if (ret != null)
            {
                return ret;
            }
            return GetRenderableNiType(TypeName);
        }
    }
}
