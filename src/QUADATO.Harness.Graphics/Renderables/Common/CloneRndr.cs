using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    /// <summary>
    /// Clones renderables by saving them through a scratch scene of type T into a temporary file
    /// and loading them back; new T() is why T needs a parameterless constructor.
    /// </summary>
    public class CloneRndr<T> where T : class, IRenderable, new()
    {

        /// <summary>
        /// Clones the specified RNDR.
        /// </summary>
        /// <param name="rndr">The RNDR.</param>
        /// <returns></returns>
        public T Clone(T rndr)
        {
            // Goes through the list overload. Returns null when no clone comes back.
            List<T> lst = new List<T>();
            lst.Add(rndr);
            var rlst = Clone(lst);
            if ((rlst != null) && (rlst.Count > 0))
                return rlst[0];
            return default(T);
        }

        /// <summary>
        /// Clones the specified list of RNDRs. All renderables will be cloned into one renderable at the root level.
        /// </summary>
        /// <param name="rndrs">The list of RNDRs.</param>
        /// <returns></returns>
        public List<T> Clone(List<T> rndrs)
        {
            Dictionary<string, string> a;
            return Clone(rndrs, true, out a);
        }


        /// <summary>
        /// Clones the specified list of RNDRs. All renderables will be cloned into one renderable at the root level.
        /// </summary>
        /// <param name="rndrs">The list of RNDRs.</param>
        /// <param name="renumber">if set to <c>true</c> [renumber].</param>
        /// <param name="renumRndrs">The renum RNDRS.</param>
        /// <returns></returns>
        public List<T> Clone(List<T> rndrs, bool renumber, out Dictionary<string, string> renumRndrs)
        {
            // Assigned first, so callers get an empty map even when the writer cannot be opened.
            renumRndrs = new Dictionary<string, string>();
            var scene = new T(); //Clone into own renderable for serialization
            var csm = new ControlSceneManager(scene);
            var stream = TempFileManager.CreateTempFile();
            IFlexWriter fw = FileManager.OpenUpdate(stream, FlexStreamFileType.ei_bc_temp);
            if (fw != null)
            {
                // Save must run before Load. The writer is also read from, so Load sees exactly
                // what Save wrote.
                Save(rndrs, csm, scene, fw);
                var rootNode = Load(csm, renumber, out renumRndrs, fw);
                try
                {
                    // Errors while finalizing are ignored, because the clones are already loaded
                    // at this point.
                    FileManager.FinalizeWriterStream(fw);
                    fw = null;
                }
                catch (Exception) { }
                if (rootNode != null)
                {
                    List<T> ret = new List<T>();
                    //put childs into list for return value
                    ret.AddRange(rootNode.Children.OfType<T>());

                    // renumRndrs maps old ID to new ID. It is inverted here, e.g. {"a" -> "b"}
                    // becomes {"b" -> "a"}, so each clone can find its original.
                    Dictionary<string, string> newOld = new Dictionary<string, string>();
                    foreach (var kvp in renumRndrs)
                    {
                        newOld[kvp.Value] = kvp.Key;
                    }
                    // AfterClone is called only for renderables whose ID is a new ID in the map,
                    // with the original looked up by its old ID.
                    rootNode.ForEach(0, (B) =>
                    {
                        if (newOld.ContainsKey(B.ID))
                        {
                            var orig = RenderableConfig.Find(newOld[B.ID]);
                            B.AfterClone(orig);
                        }
                    });
                    return ret;
                }
            }
            // Returns an empty list, never null, when the writer cannot be opened or nothing was
            // loaded.
            return new List<T>();
        }

        private void Save(IEnumerable<IRenderable> rndrs, ControlSceneManager csm, IRenderable scene, IFlexWriter fw)
        {
            foreach (var r in rndrs)
                scene.Add(r);
            csm.Save(fw, "MainStruct", true, false);
            // The originals are parented to the scratch scene only while saving and are removed
            // again right after.
            scene.ClearChildrenOnly();
        }

        private IRenderable Load(ControlSceneManager csm, bool renumber, out Dictionary<string, string> renumRndrs, IFlexReader fr)
        {
            csm.LoadEntityGraphics(fr, "MainStruct", false, renumber, out renumRndrs);
            var root = csm.RootRenderable;
            return root;
        }
    }
}
