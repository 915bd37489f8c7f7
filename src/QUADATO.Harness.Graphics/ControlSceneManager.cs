/*
 * Manages one graphics scene, a tree of renderables under a root, together with master/slave
 * relations between renderable IDs and a bag of custom settings. It tracks unsaved changes by
 * subscribing to renderables' DirtyChanged events and re-raising its own. It also generates names
 * and reassigns IDs, and it saves and loads the scene. Saving writes a version marker, a compact
 * tree of IDs with flag bits, optional relations and custom settings, and then one chunk per
 * renderable (plus safety-data and STEP chunks), either to an IFlexWriter or to an IStorage.
 * Loading reverses this order and then runs Register and AfterFullLoad over the whole tree. Most
 * members dereference the root, so it must be set before Dirty, naming, save or load are used.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Events;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Controls;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.LibEntities.Enums;
using QUADATO.Harness.Core.Relations;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Core.Library.Interfaces;

namespace QUADATO.Harness.Graphics
{
    public class ControlSceneManager
    {
        /// <summary>
        /// Key suffixes appended to a renderable ID: "_S" names the chunk holding its safety data
        /// and "_STEP" the chunk holding its STEP list. Save and RemoveData build keys from them,
        /// so they must stay in step with the readers of those chunks.
        /// </summary>
        public const string RENDERABLE_DATA_SUFFIX = "_S";
        public const string RENDERABLE_STEP_SUFFIX = "_STEP";

        /// <summary>
        /// Size in bytes of the scratch buffer that safety data is streamed through on save; one
        /// buffer is allocated per Save call and refilled by FillSafetyData until it reports no
        /// more data.
        /// </summary>
        private const int bufferSize = 1000000;

        private IRenderable _rootRenderable;
        private IGraphicsControl _graphicControl;
        private bool _dirty;

        /// <summary>
        /// Replaced wholesale when relations are loaded, so a reference taken earlier from
        /// Relations no longer reflects the scene after a load with relations.
        /// </summary>
        private RelationHolder2 _relations;

        /// <summary>
        /// Serialized under structName + "Custom" on save and replaced by a new dictionary in
        /// ApplyCustomSettings, so a reference held from CustomSettings can go stale after a load.
        /// </summary>
        private Dictionary<string, object> _customSettings;

        /// <summary>
        /// Only stored and returned through RenumberDict; ReNumber returns its mapping to the
        /// caller rather than writing it here.
        /// </summary>
        private Dictionary<string, string> _renumberDict;

        public event EventHandler DirtyChanged;

        /// <summary>
        /// Null check before invoking, so raising with no subscribers does nothing.
        /// </summary>
        protected virtual void OnDirtyChange()
        {
            if (DirtyChanged != null)
            {
                DirtyChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Shared handler for the root and for any renderable added through AddDirtyManagement; any
        /// change report marks the whole scene dirty, whatever the event data says.
        /// </summary>
        private void Root_DirtyChanged(Object sender, EventArgs e)
        {
            _dirty = true;
            OnDirtyChange();
        }

        /// <summary>
        /// Every other constructor chains here, so relations and custom settings are never null,
        /// while the graphics control starts null and the root stays unset until assigned.
        /// </summary>
        public ControlSceneManager()
        {
            _graphicControl = null;
            _relations = new RelationHolder2();
            _customSettings = new Dictionary<string, object>();
            CleanSTEPInfo = false;
        }

        public ControlSceneManager(IGraphicsControl parent, IRenderable root) : this()
        {
            _graphicControl = parent;
            RootRenderable = root;
        }

        public ControlSceneManager(IRenderable root) : this()
        {
            RootRenderable = root;
        }

        /// <summary>
        /// With attach false the root is stored without subscribing to its DirtyChanged and _dirty
        /// stays false, so changes in that tree are not reported through this manager.
        /// </summary>
        public ControlSceneManager(IRenderable root, bool attach) : this()
        {
            if (attach)
            {
                RootRenderable = root;
            }
            else
            {
                _rootRenderable = root;
            }
        }

        /// <summary>
        /// When true, Save moves each saved renderable's StepList into its own "_STEP" chunk and
        /// clears it from the renderable before the renderable itself is serialized.
        /// </summary>
        public bool CleanSTEPInfo { get; set; }

        public Dictionary<string, object> CustomSettings
        {
            get { return _customSettings; }
        }

        public bool Dirty
        {
            get => _dirty;
            // Clears the root's flag, then gives every renderable visited by ForEach the new
            // value, so setting false marks the whole tree as saved. The event is raised only when
            // the value is true.
            set
            {
                _rootRenderable.Dirty = false;
                _rootRenderable.ForEach(delegate (IRenderable B) { B.Dirty = value; });
                _dirty = value;
                if (value)
                {
                    OnDirtyChange();
                }
            }
        }

        public IGraphicsControl GraphicControl
        {
            get => _graphicControl;
            set
            {
                _graphicControl = value;
            }
        }

        public RelationHolder2 Relations
        {
            get { return _relations; }
        }

        public IRenderable RootRenderable
        {
            get => _rootRenderable;
            // Moves the shared dirty handler from the old root to the new one, so only one root
            // reports at a time; _dirty is recomputed from the new root, and null is accepted.
            set
            {
                if (_rootRenderable != null)
                {
                    _rootRenderable.DirtyChanged -= Root_DirtyChanged;
                }
                _rootRenderable = value;
                _dirty = _rootRenderable != null && _rootRenderable.Dirty;
                if (_rootRenderable != null)
                {
                    _rootRenderable.DirtyChanged += Root_DirtyChanged;
                }
            }
        }

        public Dictionary<string, string> RenumberDict
        {
            get => _renumberDict;
            set => _renumberDict = value;
        }

        /// <summary>
        /// For renderables outside the root tree whose changes should also mark the scene dirty;
        /// pair each call with RemoveDirtyManagement, since the handler is added again on every
        /// call.
        /// </summary>
        public void AddDirtyManagement(IRenderable br)
        {
            br.DirtyChanged += Root_DirtyChanged;
        }

        public void RemoveDirtyManagement(IRenderable br)
        {
            br.DirtyChanged -= Root_DirtyChanged;
        }

        /// <summary>
        /// Počítá instance daného typu v segmentu
        /// </summary>
        /// <param name="RenderableType">Vyhledávaný typ rozhraní IRenderable, pokud je hledaný typ jiný, vrací -1</param>
        /// <returns>Počet nalezených instancí daného typu interface IRenderable ve Scene, nebo -1 pokud je typ vyhledávaného objektu jiný</returns>
        public int GetRenderableTypeCount(Type RenderableType)
        {
            // GetInterfaces includes inherited interfaces, so any type implementing IRenderable
            // passes; the count below matches the exact runtime type only, so subclasses of
            // RenderableType are not counted.
            if (RenderableType.GetInterfaces().Contains(typeof(IRenderable)) == false)
            {
                return -1;
            }

            int count = 0;

            RootRenderable.ForEach((Action<IRenderable>)(Item =>
            {
                if (Item.GetType() == RenderableType)
                {
                    count++;
                }
            }
            ));
            return count;
        }

        public bool IsNameContained(string Name, bool IgnoreCase)
        {
            // string.Compare with IgnoreCase true treats names differing only in case as equal, so
            // "Wire" matches "WIRE".
            return RootRenderable.Exists((Predicate<IRenderable>)(Item => string.Compare(Item.Name, Name, IgnoreCase) == 0));
        }
        /// <summary>
        /// Gives every renderable a fresh ID and returns the old-to-new map. The first pass assigns
        /// all new IDs before the second pass lets IRenumberable nodes rewrite their references, so
        /// a reference to a node visited later still finds its new ID. Relations are updated last
        /// with the same map. If an old ID occurs twice, only its first mapping is kept.
        /// </summary>
        public Dictionary<string, string> ReNumber()
        {
            string old;
            Dictionary<string, string> ids = new Dictionary<string, string>();

            EntityTreeTraverser.ForEach(RootRenderable, B =>
            {
                // Assumes every node implements IIDentifiable; the old ID is read before
                // CreateNewIDOnly replaces it.
                old = (B as IIDentifiable).ID;
                B.CreateNewIDOnly();
                if (!ids.ContainsKey(old))
                {
                    ids.Add(old, (B as IIDentifiable).ID);
                }
            });

            EntityTreeTraverser.ForEach(RootRenderable, B =>
            {
                if (B is IRenumberable r)
                {
                    r.Renumber(ids);
                }
            });

            _relations.ReNumber(ids);

            return ids;
        }
        public static string GetRenderableLrsName(Type RenderableType)
        {
            string typName = RenderableType.Name;
            // Pins are named from the library's pin prefix setting; every other type is looked up
            // in the LRS singleton under "Graphics" using the class name.
            if (RenderableType == typeof(R3DPin))
            {
                return LibrarySettings.Instance.PinNamePrefix;
            }
            return Singleton<Common.LrsSystem.LRS>.Instance["Graphics", typName, typName];
        }

        /// <summary>
        /// Test best fitting name for B
        /// </summary>
        /// <param name="b">Given entity</param>
        /// <param name="forcedTypeName">Type name ued for generating nameable prefix. Used in case of arrangements where name has form conname name in other case name...</param>
        public string GenerateName(IRenderable b, string forcedTypeName)
        {
            // Scans the whole scene once through the local function rs to find the highest number
            // in use, then returns one more. Example with a separator of "_" and type name "Wire":
            // existing names "Wire", "Wire_2" and "Wire_5" give lastNo 5, so the result is
            // "Wire_6". A lone "Wire" gives lastNo 0 and the result "Wire_1"; no match at all also
            // gives "Wire_1".
            string typName = forcedTypeName ?? GetRenderableLrsName(b.GetType());
            string fulltypname = typName;
            if (typName.Length > 0)
            {
                fulltypname = fulltypname + Settings.Common.NameSeparator;
            }
            // lastNo stays -1 when no renderable of the same type has a matching name; lastCpd
            // tracks the highest connection point number found on any non-plain pin.
            int lastNo = -1;
            int lastCpd = 0;

            RootRenderable.ForEach(rs);

            // Non-plain pins are numbered after connection point designations rather than names,
            // always with the type prefix and separator. Example: a highest designation number of
            // 4 gives prefix + "5".
            if (b is R3DPin p && p.PinType != PinType.Plain)
            {
                //generate name from last connpoint designation
                return fulltypname + (lastCpd + 1).ToString();
            }

            // With an empty type name every same-type name that parses as an integer counts, so
            // names "3" and "7" give "8".
            if (typName.Length == 0)
            {
                if (lastNo != -1)
                {
                    return typName + (++lastNo).ToString();
                }
                else
                {
                    return typName + "1";
                }
            }
            else
            {
                if (lastNo != -1)
                {
                    return typName + Settings.Common.NameSeparator + (++lastNo).ToString();
                }
                else
                {
                    return typName + Settings.Common.NameSeparator + "1";
                }
            }

            void rs(IRenderable B)
            {
                // Non-plain pins are compared by their PinDesignation instead of their Name.
                string curBB = B.Name;
                //R3DPin must have correlated with connpoint designations                
                if (B is R3DPin pin && pin.PinType != PinType.Plain)
                {
                    curBB = pin.PinDesignation;
                    int st = 0;
                    // Only a prefix at the very start of the whole designation string is cut off;
                    // with prefix "P_" and separator ",", "P_2,4" yields entries "2" and "4".
                    if (pin.ConnectionPointDesignations?.StartsWith(fulltypname) ?? false)
                    {
                        st = fulltypname.Length;
                    }
                    // Each designation entry that does not parse counts as 0, and the highest
                    // entry is kept across all non-plain pins of any type. Example: entries "2",
                    // "x" and "4" give 4. When the string is null or yields no entries the
                    // candidate is 0, so lastCpd never drops.
                    lastCpd = Math.Max(pin.ConnectionPointDesignations?.Substring(st).Split(new string[] { Settings.Common.ConnPointDesignationsSeparator }, StringSplitOptions.RemoveEmptyEntries).Select(cpd => { return int.TryParse(cpd, out int v) ? v : 0; }).IsNotNullOrEmpty() ?? false ?
                        pin.ConnectionPointDesignations?.Substring(st).Split(new string[] { Settings.Common.ConnPointDesignationsSeparator }, StringSplitOptions.RemoveEmptyEntries).Select(cpd => { return int.TryParse(cpd, out int v) ? v : 0; }).Max() ?? -1 : 0,
                        lastCpd);
                }

                // Only renderables of exactly the same runtime type as b take part in name
                // numbering.
                if (B.GetType() == b.GetType() && curBB != null)
                {
                    if (curBB == typName)
                    {
                        lastNo = 0;
                    }
                    else if (curBB.StartsWith(fulltypname))
                    {
                        // The rest after the prefix must be a whole integer: "Wire_12" counts as
                        // 12, while "Wire_12a" is ignored.
                        if (int.TryParse(curBB.Substring(fulltypname.Length), out int n))
                        {
                            if (lastNo < n)
                            {
                                lastNo = n;
                            }
                        }
                    }
                }
            }
        }

        // check current graphics data and modify names if necessary
        public bool CheckAndRepair()
        {
            // Uses |= rather than ||, so every IDataValidator in the tree runs its ValidateData
            // even after one has already reported a change.
            bool modified = false;
            RootRenderable.ForEach(delegate (IRenderable br)
            {
                if (br.ObjectIs<IDataValidator>())
                {
                    modified |= (br as IDataValidator).ValidateData();
                }
            }
            );

            return modified;
        }

        public bool HasRelations(IRenderable renderable)
        {
            return _relations.HasRelations(renderable.ID);
        }

        /// <summary>
        /// Each given relation becomes the second argument of AddRelation with ID on the first
        /// side, the same order AddRelation below uses for master and slave. The new side copies
        /// the type, the order and the supported actions.
        /// </summary>
        public void SetSlaveRelations(string ID, List<IRelation> relations)
        {
            foreach (IRelation r in relations)
            {
                TransformRenderableRelation rn = new TransformRenderableRelation(ID, r.Type);
                rn = AddSupportedActions(rn, r.RelationSupportedActions);
                rn.Order = r.Order;
                _relations.AddRelation(rn, r);
            }
        }

        /// <summary>
        /// Mirror of SetSlaveRelations: each given relation takes the first side and the new entry
        /// for ID the second.
        /// </summary>
        public void SetMasterRelations(string ID, List<IRelation> relations)
        {
            foreach (IRelation r in relations)
            {
                TransformRenderableRelation rn = new TransformRenderableRelation(ID, r.Type);
                rn = AddSupportedActions(rn, r.RelationSupportedActions);
                rn.Order = r.Order;
                _relations.AddRelation(r, rn);
            }
        }

        /// <summary>
        /// Appends to the list the relation already holds and returns the same instance, so callers
        /// may reassign or ignore the result.
        /// </summary>
        private TransformRenderableRelation AddSupportedActions(TransformRenderableRelation trR, List<RelationAction> lRA)
        {
            foreach (RelationAction rA in lRA)
            {
                trR.RelationSupportedActions.Add(rA);
            }
            return trR;
        }

        public List<IRelation> GetSlaveRelations(string ID)
        {
            return _relations.GetSlaves(ID, false).ToList();
        }

        public List<IRelation> GetMasterRelations(string ID)
        {
            return _relations.GetMasters(ID, false).ToList();
        }

        /// <summary>
        /// Přidat vztah
        /// </summary>
        /// <param name="master">Master renderable</param>
        /// <param name="slave">Slave renderable</param>
        /// <param name="relType">Typ vztahu</param>
        /// <param name="order">Pořadí vztahu</param>
        public void AddRelation(IRenderable master, IRenderable slave, RelationType relType, int order, List<RelationAction> actions)
        {
            AddRelation(master, slave, relType, order, actions, null, null);
        }
        /// <summary>
        /// Both sides share one actions list instance, so changing it through one side shows on the
        /// other. The order is the same on both sides, while each side carries its own data object.
        /// </summary>
        public void AddRelation(IRenderable master, IRenderable slave, RelationType relType, int order, List<RelationAction> actions, object masterData, object slaveData)
        {
            TransformRenderableRelation rMaster = new TransformRenderableRelation(master.ID, relType);
            TransformRenderableRelation rSlave = new TransformRenderableRelation(slave.ID, relType);

            rMaster.RelationSupportedActions = actions;
            rSlave.RelationSupportedActions = actions;

            rMaster.Order = order;
            rSlave.Order = order;

            rMaster.Data = masterData;
            rSlave.Data = slaveData;

            _relations.AddRelation(rMaster, rSlave);
        }

        /// <summary>
        /// Vrátí seznam renderables, které jsou master (určitý typ renderable)
        /// </summary>
        /// <typeparam name="LT">Typ Renderable</typeparam>
        /// <param name="renderable">Renderable</param>
        /// <returns>Seznam renderables</returns>
        public List<LT> GetMasterRndrsIs<T, LT>(IRenderable renderable) where LT : class
        {
            return new List<LT>();
        }

        /// <summary>
        /// Vrátí seznam renderables, které jsou slave (určitý typ renderable)
        /// </summary>
        /// <typeparam name="LT">Typ Renderable</typeparam>
        /// <param name="renderable">Renderable</param>
        /// <returns>Seznam renderables</returns>
        public List<LT> GetSlavedRndrsIs<T, LT>(IRenderable renderable) where LT : class
        {
            return new List<LT>();
        }

        public void Save(IFlexWriter writer, string structName, bool forceDirty, bool SaveRelations)
        {
            Save(writer, structName, forceDirty, SaveRelations, null);
        }

        /// <summary>
        /// Writes in a fixed order: version, deletion markers, the ID tree, relations, control
        /// settings, custom settings, and then each dirty renderable (or every one when
        /// forceDirty). Deleted IDs get null written under the ID, "_S" and "_STEP" keys. When
        /// forceDirty is set the dirty flags are left untouched.
        /// </summary>
        public void Save(IFlexWriter writer, string structName, bool forceDirty, bool SaveRelations, List<string> deletedRends)
        {
            byte[] buffer = new byte[bufferSize];

            writer.Write("version", ApplicationInfo.CompatibilityRndrVersion, true);

            ID_flag_TreeNode g = new ID_flag_TreeNode("ROOT", -1);

            int renderableCnt;

            if ((deletedRends != null) && (deletedRends.Count > 0))
            {
                foreach (string r in deletedRends)
                {
                    writer.Write(r, null, false);
                    writer.Write(r + ControlSceneManager.RENDERABLE_DATA_SUFFIX, null, false);
                    writer.Write(r + ControlSceneManager.RENDERABLE_STEP_SUFFIX, null, false);
                }
            }
            renderableCnt = 0;
            // FillGUIDStructure calls BeforeStructureSerialize on every node; AfterSceneSave at
            // the end gives each node its matching AfterStructureSerialize.
            FillGUIDStructure(_rootRenderable.Children, g, ref renderableCnt);
            byte[] b = FileManager.SerializeObject(g);

            writer.Write(structName, b, false);

            if (SaveRelations)
            {
                b = FileManager.SerializeObject(_relations);
                writer.Write(structName + "Relations", b, false);
            }

            if (_graphicControl != null)
            {
                // The control is told to save its own settings before the custom settings
                // dictionary is serialized.
                _graphicControl.SaveSettings();
            }

            if (_customSettings.Count > 0)
            {
                b = SerCustomData(_customSettings);
                writer.Write(structName + "Custom", b, false);
            }

            _rootRenderable.ForEach(delegate (IRenderable B)
            {
                if (B.Dirty || forceDirty)
                {
                    // StepGUID is set to the node's own ID and StepList is cleared before the node
                    // is serialized, so the STEP data lives only in the "_STEP" chunk.
                    if (B.StepList != null && CleanSTEPInfo == true)
                    {
                        // store STEP data under the renderable id
                        B.StepGUID = B.ID;
                        string stepName = B.ID + RENDERABLE_STEP_SUFFIX;
                        writer.Write(stepName, FileManager.SerializeObject(B.StepList), false);
                        B.StepList = null;
                    }

                    b = FileManager.SerializeObject(B);
                    writer.Write(B.ID, b, false);

                    // Safety data is streamed: BeginFillSafetyData returns a byte count used to
                    // open the chunk, and each FillSafetyData call fills the buffer and reports in
                    // rbc how many bytes to append. The loop stops on the first false, and the
                    // data and chunk are then closed in that order.
                    if (B.GenerateSafetyData)
                    {
                        int rbc = B.BeginFillSafetyData();
                        string fid = B.ID + RENDERABLE_DATA_SUFFIX;
                        writer.BeginUpdateChunk(fid, rbc);
                        bool ok;
                        do
                        {
                            ok = B.FillSafetyData(buffer, out rbc);
                            if (ok)
                            {
                                writer.UpdateChunk(fid, buffer, rbc);
                            }

                        } while (ok);

                        B.EndFillSafetyData();
                        writer.EndUpdateChunk(fid);
                    }
                    if (!forceDirty)
                    {
                        B.Dirty = false;
                    }
                }
            });
            AfterSceneSave();
        }

        /// <summary>
        /// Lighter variant: writes no relations, no STEP or safety-data chunks, marks only the
        /// plain ID key of deleted renderables, and never clears dirty flags.
        /// </summary>
        public void Save(IFlexWriter writer, string structName, bool forceDirty, List<string> deletedRends, ProgressHandler progressHandler)
        {
            writer.Write("version", ApplicationInfo.CompatibilityRndrVersion, true);

            ID_flag_TreeNode g = new ID_flag_TreeNode("ROOT", -1);

            int renderableCnt;

            if ((deletedRends != null) && (deletedRends.Count > 0))
            {
                foreach (string r in deletedRends)
                {
                    writer.Write(r, null, false);
                }
            }
            renderableCnt = 0;
            FillGUIDStructure(_rootRenderable.Children, g, ref renderableCnt);

            float _act = 0.0f;
            // Progress step per renderable; with 4 renderables in the tree the handler receives
            // 0.25, 0.5, 0.75 and 1.0.
            float _add = 1.0f / (float)renderableCnt;

            byte[] b = FileManager.SerializeObject(g);

            writer.Write(structName, b, false);

            if (_graphicControl != null)
            {
                _graphicControl.SaveSettings();
            }

            if (_customSettings.Count > 0)
            {
                b = SerCustomData(_customSettings);
                writer.Write(structName + "Custom", b, false);
            }

            _rootRenderable.ForEach(delegate (IRenderable B)
            {
                progressHandler?.Invoke(this, _act += _add);

                if (B.Dirty || forceDirty)
                {
                    b = FileManager.SerializeObject(B);
                    writer.Write(B.ID, b, false);
                }
            });
            AfterSceneSave();
        }

        /// <summary>
        /// Storage variant of the full save. It does nothing if the provider or its read-write
        /// storage is missing, removes duplicate deleted IDs, saves only renderables that are dirty
        /// and clears their flag, and reports progress per visited node.
        /// </summary>
        public void Save(int StorageID, string structName, bool SaveRelations, ProgressHandler prg, List<string> deletedRends, ILibraryProvider libProvider)
        {
            IStorage currentStorage = libProvider?.GetStorageReadWrite();
            if (currentStorage == null)
            {
                return;
            }

            byte[] buffer = new byte[bufferSize];

            currentStorage.StorageSaveImmediately(StorageID, "version", ApplicationInfo.CompatibilityRndrVersion, true);

            ID_flag_TreeNode g = new ID_flag_TreeNode("ROOT", -1);

            int renderableCnt;

            if ((deletedRends != null) && (deletedRends.Count > 0))
            {
                foreach (string r in deletedRends.Distinct())
                {
                    currentStorage.StorageSaveImmediately(StorageID, r, null, false);
                    currentStorage.StorageSaveImmediately(StorageID, r + ControlSceneManager.RENDERABLE_DATA_SUFFIX, null, false);
                    currentStorage.StorageSaveImmediately(StorageID, r + ControlSceneManager.RENDERABLE_STEP_SUFFIX, null, false);
                }
            }
            renderableCnt = 0;
            FillGUIDStructure(_rootRenderable.Children, g, ref renderableCnt);

            float _act = 0.0f;
            // renderableCnt counts every node below the root, including ignored ones, so each
            // visited node advances the progress by the same share.
            float _add = 1.0f / (float)renderableCnt;

            byte[] save_data = FileManager.SerializeObject(g);
            currentStorage.StorageSaveImmediately(StorageID, structName, save_data, false);
            if (SaveRelations)
            {
                save_data = FileManager.SerializeObject(_relations);
                currentStorage.StorageSaveImmediately(StorageID, structName + "Relations", save_data, false);
            }

            if (_graphicControl != null)
            {
                _graphicControl.SaveSettings();
            }

            if (_customSettings != null && _customSettings.Count > 0)
            {
                save_data = SerCustomData(_customSettings);
                currentStorage.StorageSaveImmediately(StorageID, structName + "Custom", save_data, false);
            }

            _rootRenderable.ForEach(delegate (IRenderable B)
            {
                _act += _add;
                prg?.Invoke(this, _act);

                if (B.Dirty == true)
                {
                    if (B.StepList != null && CleanSTEPInfo == true)
                    {
                        // store STEP data under the renderable id
                        B.StepGUID = B.ID;
                        string stepName = B.ID + RENDERABLE_STEP_SUFFIX;
                        currentStorage.StorageSaveImmediately(StorageID, stepName, FileManager.SerializeObject(B.StepList), false);
                        B.StepList = null;
                    }

                    save_data = FileManager.SerializeObject(B);
                    currentStorage.StorageSaveImmediately(StorageID, B.ID, save_data, false);

                    if (B.GenerateSafetyData)
                    {
                        int rbc = B.BeginFillSafetyData();

                        string fid = B.ID + ControlSceneManager.RENDERABLE_DATA_SUFFIX;

                        // Same chunked safety-data protocol as the writer version, using
                        // StorageBeginSave, StorageSave and StorageEndSave around the
                        // FillSafetyData loop.
                        currentStorage.StorageBeginSave(StorageID, fid, rbc);

                        bool ok;
                        do
                        {
                            ok = B.FillSafetyData(buffer, out rbc);
                            if (ok)
                            {
                                currentStorage.StorageSave(StorageID, fid, buffer, rbc);
                            }
                        } while (ok);

                        B.EndFillSafetyData();
                        currentStorage.StorageEndSave(StorageID, fid);
                    }
                    B.Dirty = false;
                }
            });
            AfterSceneSave();

            // Progress is reset to 0 after the save so a bar bound to it returns to empty.
            prg?.Invoke(this, 0f);
        }

        public void Save(int storageId, string structName, bool saveRelations, ProgressHandler prg, List<string> deletedRends)
        {
            Save(storageId, structName, saveRelations, prg, deletedRends, LibrarySystem.ProviderWrite);
        }

        /// <summary>
        /// Writes null under the window's structure, custom and relations keys, and under each
        /// renderable's ID, "_S" and "_STEP" keys. Every step is skipped when no read-write storage
        /// is available.
        /// </summary>
        public void RemoveData(int storageId, string windowId)
        {
            IStorage currentStorage = LibrarySystem.ProviderWrite?.GetStorageReadWrite();

            //remove data
            currentStorage?.StorageSaveImmediately(storageId, windowId, null, false);
            currentStorage?.StorageSaveImmediately(storageId, windowId + "Custom", null, false);
            currentStorage?.StorageSaveImmediately(storageId, windowId + "Relations", null, false);

            _rootRenderable.ForEach(node =>
            {
                currentStorage?.StorageSaveImmediately(storageId, node.ID, null, false);
                currentStorage?.StorageSaveImmediately(storageId, node.ID + RENDERABLE_DATA_SUFFIX, null, false);
                currentStorage?.StorageSaveImmediately(storageId, node.ID + RENDERABLE_STEP_SUFFIX, null, false);
            });
        }

        /// <summary>
        /// Builds the saved ID tree depth first, mirroring the renderable hierarchy below the given
        /// nodes, and counts every node visited. The flag literals 1, 2, 4 and 8 equal
        /// FLAG_TRANSFER_RND, FLAG_SUPPORT_RND, FLAG_ENDPOINT_RND and FLAG_LEADING_POINT. Example:
        /// a hidden R3DEndPoint gets 1 | 4 = 5. Ignored nodes are still written; the loaders decide
        /// what to skip.
        /// </summary>
        private void FillGUIDStructure(IEnumerable<IRenderable> rl, ID_flag_TreeNode t, ref int cnt)
        {
            foreach (IRenderable r in rl)
            {
                r.BeforeStructureSerialize();
                int flags = 0;
                if (!r.TreeNodeVisible || r.TransferSelection)
                {
                    flags |= 1;
                }
                if (r is R3DGrid || r is R3DRadialGrid || r is R3DSupportPlane)
                {
                    flags |= 2;
                }
                if (r is R3DEndPoint)
                {
                    flags |= 4;
                }
                if (r is R3DLeadingClip)
                {
                    flags |= 8;
                }
                if (r.IgnoreNode)
                {
                    flags |= ControlSceneManager.FLAG_IGNORERND;
                }
                if (r is R3DCoordinateSystemBase)
                {
                    flags |= ControlSceneManager.FLAG_COORDSYS;
                }

                ID_flag_TreeNode tn = new ID_flag_TreeNode(r.ID, flags);
                t.AddChild(tn);
                cnt++;

                FillGUIDStructure(r.Children, tn, ref cnt);
            }
        }

        private void AfterSceneSave()
        {
            _rootRenderable.ForEach(delegate (IRenderable B) { B.AfterStructureSerialize(); });
        }

        /// <summary>
        /// ASCII byte forms of the two marker strings, kept as public static arrays.
        /// </summary>
        static public byte[] NEW_SER_FLAG_BIN = System.Text.ASCIIEncoding.ASCII.GetBytes("NEW_SER_FLAG");
        static public byte[] NEW_SER_POOL_BIN = System.Text.ASCIIEncoding.ASCII.GetBytes("NEW_SER_POOL");

        /// <summary>
        /// A missing "version" chunk is accepted. Otherwise both values are ASCII decimal text and
        /// the data loads only if its version is not newer than the application's; stored "12"
        /// against current "14" passes, while "15" fails.
        /// </summary>
        private bool TestVersion(IFlexReader fr)
        {
            byte[] ver = fr.ReadChunk("version");
            if (ver == null)
            {
                return true;
            }

            return int.Parse(Encoding.ASCII.GetString(ver)) <= int.Parse(Encoding.ASCII.GetString(ApplicationInfo.CompatibilityRndrVersion));
        }

        private bool TestVersion(int fid, IStorageRead storage)
        {
            byte[] ver = storage.StorageGetDataBuffer(fid, "version", true);
            if (ver == null)
            {
                return true;
            }

            return int.Parse(Encoding.ASCII.GetString(ver)) <= int.Parse(Encoding.ASCII.GetString(ApplicationInfo.CompatibilityRndrVersion));
        }

        public int LoadEntityGraphics(IFlexReader fr, string structName, bool LoadRelations, bool renumber)
        {
            Dictionary<string, string> tdr;
            return LoadEntityGraphics(fr, structName, LoadRelations, renumber, out tdr);
        }

        /// <summary>
        /// Load order matters: the tree is rebuilt first, relations are then replaced so
        /// renumbering also rewrites them, and Register runs over the whole tree before any
        /// AfterFullLoad, so every node is registered before one reacts to a completed load.
        /// Returns the number of renderables created, or 0 when the version fails or the structure
        /// chunk is missing.
        /// </summary>
        public int LoadEntityGraphics(IFlexReader fr, string structName, bool LoadRelations, bool renumber, out Dictionary<string, string> renumberDict)
        {
            renumberDict = null;

            if (!TestVersion(fr))
            {
                FlexMessageBox.Error("Library", "csm_version_fail");
                return 0;
            }

            // Timing accumulators filled by createRendStructure, reset for each load.
            ts = 0;
            tsc = 0;

            byte[] b = fr.ReadChunk(structName);
            if (b == null)
            {
                return 0;
            }

            // The three RenderableConfig switches are global; they are turned off while
            // renderables are deserialized and restored afterwards to the values saved here.
            bool orgGG = RenderableConfig.Generate_names;
            bool orgGD = RenderableConfig.Process_Dirty;
            bool orgGI = RenderableConfig.InitialRegisterInHash;

            RenderableConfig.Generate_names = false;
            RenderableConfig.Process_Dirty = false;
            RenderableConfig.InitialRegisterInHash = false;

            ID_flag_TreeNode n = (ID_flag_TreeNode)FileManager.DeserializeObject(b);
            int segnct = 0;
            createRendStructure(fr, n, _rootRenderable, ref segnct);
            if (LoadRelations)
            {
                b = fr.ReadChunk(structName + "Relations");
                if ((b != null) && (b.Length > 0))
                {
                    _relations = (RelationHolder2)FileManager.DeserializeObject(b);
                }
            }

            if (renumber)
            {
                renumberDict = ReNumber();
            }

            RootRenderable.ForEach(delegate (IRenderable B)
            {
                B.Register();
            });
            RootRenderable.ForEach(delegate (IRenderable B)
            {
                B.AfterFullLoad();
            });

            b = fr.ReadChunk(structName + "Custom");
            if ((b != null) && (b.Length > 0))
            {
                ApplyCustomSettings(_graphicControl, b);
            }

            RenderableConfig.Generate_names = orgGG;
            RenderableConfig.Process_Dirty = orgGD;
            RenderableConfig.InitialRegisterInHash = orgGI;

            return segnct;
        }

        /// <summary>
        /// Pool variant: builds renderables bound to the given library pool, with no relations, no
        /// renumbering and no handling of the ignore flag, and reads custom settings through
        /// LoadCustomSettings.
        /// </summary>
        public int LoadEntityGraphics(IFlexReader fr, ILibPool pool, string structName)
        {
            if (!TestVersion(fr))
            {
                FlexMessageBox.Error("Library", "csm_version_fail");
                return 0;
            }

            ts = 0;
            tsc = 0;

            byte[] b = fr.ReadChunk(structName);
            if (b == null)
            {
                return 0;
            }

            bool orgGG = RenderableConfig.Generate_names;
            bool orgGD = RenderableConfig.Process_Dirty;
            bool orgGI = RenderableConfig.InitialRegisterInHash;

            RenderableConfig.Generate_names = false;
            RenderableConfig.Process_Dirty = false;
            RenderableConfig.InitialRegisterInHash = false;

            ID_flag_TreeNode n = (ID_flag_TreeNode)FileManager.DeserializeObject(b);

            int segnct = 0;
            CreateRendStructure(fr, n, pool, _rootRenderable, ref segnct);

            RootRenderable.ForEach(delegate (IRenderable B)
            {
                B.Register();
            });
            RootRenderable.ForEach(delegate (IRenderable B)
            {
                B.AfterFullLoad();
            });

            LoadCustomSettings(_graphicControl, fr, structName);

            RenderableConfig.Generate_names = orgGG;
            RenderableConfig.Process_Dirty = orgGD;
            RenderableConfig.InitialRegisterInHash = orgGI;

            return segnct;
        }

        public void LoadCustomSettings(IGraphicsControl ctr, IFlexReader fr, string structName)
        {
            byte[] gsettings = fr.ReadChunk(structName + "Custom");
            if ((gsettings != null) && (gsettings.Length > 0))
            {
                ApplyCustomSettings(ctr, gsettings);
            }
        }

        /// <summary>
        /// Načte data do grafic scene
        /// </summary>
        /// <param name="structName">name of datapack (window name id)</param>
        /// <param name="LoadRelations">if set to <c>true</c> load relations</param>
        /// <param name="renumber">if set to <c>true</c> Load structure with new id's - renumbering</param>
        /// <returns>
        /// Segment count
        /// </returns>
        public int LoadEntityGraphics(int APIpartStorageID, IStorageRead storage, IRenderable parent, string structName, bool LoadRelations, bool renumber, out Dictionary<string, string> renumberDict, string partGV)
        {
            renumberDict = null;

            if (APIpartStorageID <= 0 || storage == null)
            {
                return 0;
            }

            if (!TestVersion(APIpartStorageID, storage))
            {
                FlexMessageBox.Error("Library", "csm_version_fail");
                return 0;
            }

            byte[] b = storage.StorageGetDataBuffer(APIpartStorageID, structName);

            if (b == null)
            {
                return 0;
            }

            bool orgGG = RenderableConfig.Generate_names;
            bool orgGD = RenderableConfig.Process_Dirty;
            bool orgGI = RenderableConfig.InitialRegisterInHash;

            RenderableConfig.Generate_names = false;
            RenderableConfig.Process_Dirty = false;
            RenderableConfig.InitialRegisterInHash = false;

            var n = (ID_flag_TreeNode)FileManager.DeserializeObject(b);

            int segnct = 0;
            // partGV, when not null, is stamped as PartGUIDVer on every loaded renderable.
            CreateRendStructure(APIpartStorageID, storage, n, parent, ref segnct, partGV);

            if (LoadRelations)
            {
                b = storage.StorageGetDataBuffer(APIpartStorageID, structName + "Relations");
                if ((b != null) && (b.Length > 0))
                {
                    _relations = (RelationHolder2)FileManager.DeserializeObject(b);
                }
            }

            if (renumber)
            {
                renumberDict = ReNumber();
            }

            RootRenderable.ForEach(delegate (IRenderable B)
            {
                B.Register();
            });
            RootRenderable.ForEach(delegate (IRenderable B)
            {
                B.AfterFullLoad();
            });

            LoadCustomSettings(_graphicControl, storage, APIpartStorageID, structName);

            RenderableConfig.Generate_names = orgGG;
            RenderableConfig.Process_Dirty = orgGD;
            RenderableConfig.InitialRegisterInHash = orgGI;

            return segnct;
        }

        public void LoadCustomSettings(IGraphicsControl ctr, IStorageRead storage, int fid, string structName)
        {
            byte[] gsettings = storage.StorageGetDataBuffer(fid, structName + "Custom");
            if ((gsettings != null) && (gsettings.Length > 0))
            {
                ApplyCustomSettings(ctr, gsettings);
            }
        }

        /// <summary>
        /// Tick totals for deserialization (ts) and for attaching nodes (tsc), summed over the
        /// nodes of one load.
        /// </summary>
        long ts;
        long tsc;

        /// <summary>
        /// Vytvoří strukturu renderables, přidá je pod node
        /// STRUKTURA je čtená READERem!!!!
        /// </summary>
        /// <param name="fr">The fr.</param>
        /// <param name="structs">The structs.</param>
        /// <param name="node">Node, kam se přidají další vytvořené Node</param>
        private void createRendStructure(IFlexReader fr, IEnumerable<ID_flag_TreeNode> structs, IRenderable node, ref int segnct)
        {
            long tn;
            IRenderable parent = node;
            // crsAddNode1 is a shared field; it is read only between its assignment and the
            // recursive call in the same iteration, and each recursive call resets it.
            crsAddNode1 = node;
            foreach (ID_flag_TreeNode n in structs)
            {
                if (n.Flags.TestFlag(ControlSceneManager.FLAG_IGNORERND))
                {
                    crsAddNode1 = parent;
                }
                else
                {
                    byte[] b = fr.ReadChunk(n.ID);

                    tn = DateTime.Now.Ticks;
                    var rnd = (IRenderable)FileManager.DeserializeObject(b);

                    tn = DateTime.Now.Ticks - tn;
                    ts += tn;

                    tn = DateTime.Now.Ticks;

                    rnd._needUpdate = RenderableUpdateType.All;

                    rnd.ReaderStream = fr;

                    // save readed guid => save with original guid
                    rnd.OriginalGUIDForLoad = rnd.ID;

                    node.Add(rnd);
                    segnct++;
                    tn = DateTime.Now.Ticks - tn;
                    tsc += tn;

                    rnd.Dirty = false;
                    crsAddNode1 = rnd;
                }

                createRendStructure(fr, n, crsAddNode1, ref segnct);
            }
            node.AfterEstablished();
        }

        /// <summary>
        /// On the first call every ID in the subtree is collected and fetched from storage in one
        /// batch, and the same dictionary is passed down the recursion. A node with no entry or a
        /// null buffer is skipped together with its whole subtree. A null structure returns before
        /// AfterEstablished.
        /// </summary>
        private void CreateRendStructure(int fid, IStorageRead storage, IEnumerable<ID_flag_TreeNode> structs, IRenderable node, ref int segnct, string partGV, Dictionary<string, byte[]> dataBuffers = null)
        {
            IRenderable parent = node;
            crsAddNode1 = node;
            if (structs == null)
            {
                return;
            }

            if (dataBuffers == null)
            {
                // Collects the IDs of the given nodes and of their nested Children, including
                // nodes flagged to be ignored.
                var ids = structs.SelectRecursive(p => p.Children).Select(p => p.ID).ToList();
                dataBuffers = storage.StorageGetDataBuffers(fid, ids, false);
            }

            foreach (ID_flag_TreeNode n in structs)
            {
                if (n.Flags.TestFlag(ControlSceneManager.FLAG_IGNORERND))
                {
                    crsAddNode1 = parent;
                }
                else
                {
                    if (dataBuffers.TryGetValue(n.ID, out byte[] data) == false || data == null)
                    {
                        continue;
                    }

                    var rnd = (IRenderable)FileManager.DeserializeObject(data);

                    rnd._needUpdate = RenderableUpdateType.All;
                    rnd.LoadStorageID = fid;
                    rnd.Storage = storage;

                    // save readed guid => save with original guid
                    rnd.OriginalGUIDForLoad = rnd.ID;

                    if (partGV != null)
                    {
                        rnd.PartGUIDVer = partGV;
                    }

                    node.Add(rnd);
                    segnct++;
                    rnd.Dirty = false;
                    crsAddNode1 = rnd;
                }

                CreateRendStructure(fid, storage, n, crsAddNode1, ref segnct, partGV, dataBuffers);
            }
            node.AfterEstablished();
        }

        /// <summary>
        /// Every node is deserialized, since the ignore flag is not tested here. A renderable that
        /// fails to deserialize is logged and skipped together with its subtree, and the parent
        /// still gets AfterEstablished.
        /// </summary>
        private void CreateRendStructure(IFlexReader fr, IEnumerable<ID_flag_TreeNode> structs, ILibPool pool, IRenderable node, ref int segnct)
        {
            long tn;

            foreach (ID_flag_TreeNode n in structs)
            {
                byte[] b = fr.ReadChunk(n.ID);

                tn = DateTime.Now.Ticks;
                var rnd = (IRenderable)FileManager.DeserializeObject(b);

                if (rnd != null)
                {
                    tn = DateTime.Now.Ticks - tn;
                    ts += tn;

                    tn = DateTime.Now.Ticks;

                    rnd._needUpdate = RenderableUpdateType.All;
                    rnd.LibPool = pool;
                    node.Add(rnd);
                    segnct++;
                    tn = DateTime.Now.Ticks - tn;
                    tsc += tn;
                    rnd.Dirty = false;

                    CreateRendStructure(fr, n, pool, rnd, ref segnct);
                }
                else
                {
                    Log.Write("ControlSceneManager.createRendStructure", $"Renderable #{n.ID} cannot be deserialized.");
                }
            }
            node.AfterEstablished();
        }

        IRenderable crsAddNode1;

        /// <summary>
        /// Converts the dictionary into an ObjPairList of ID/value pairs for serialization;
        /// ApplyCustomSettings rebuilds the dictionary from that list.
        /// </summary>
        private byte[] SerCustomData(Dictionary<string, object> sd)
        {
            ObjPairList opl = new ObjPairList();
            foreach (KeyValuePair<string, object> kvp in sd)
            {
                ObjPair o = new ObjPair();
                o.ID = kvp.Key;
                o.Value = kvp.Value;
                opl.Add(o);
            }
            return FileManager.SerializeObject(opl);
        }

        /// <summary>
        /// Accepts either an ObjPairList, where a later pair with the same ID overwrites an earlier
        /// one, or a plain dictionary. Any other object or any exception leaves _customSettings
        /// unchanged. The finally block still hands the current settings to the control, so it is
        /// always loaded whenever one is given.
        /// </summary>
        private void ApplyCustomSettings(IGraphicsControl grc, byte[] b)
        {
            try
            {
                object o = FileManager.DeserializeObject(b);
                if (o is ObjPairList)
                {
                    Dictionary<string, object> newDic = new Dictionary<string, object>();
                    foreach (ObjPair op in (ObjPairList)o)
                    {
                        newDic[op.ID] = op.Value;
                    }
                    _customSettings = newDic;
                }
                else if (o is Dictionary<string, object>)
                {
                    _customSettings = o as Dictionary<string, object>;
                }
            }
            catch { }
            finally
            {
                if (grc != null)
                {
                    grc.LoadSettings(_customSettings);
                }
            }
        }

        /// <summary>
        /// Flags which are transfered with renderable treenode in renderables structure
        /// </summary>
        public const int
            FLAG_TRANSFER_RND = 1,
            FLAG_SUPPORT_RND = 2,
            FLAG_ENDPOINT_RND = 4,
            FLAG_LEADING_POINT = 8,
            FLAG_IGNORERND = 16,
            FLAG_COORDSYS = 32,
            FLAG_HANDLE = 64,
            FLAG_MAIN_HANDLE = 128,
            FLAG_MOUNTING_POINT = 256;
    }
}
