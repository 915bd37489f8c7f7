/*
 * Keeps an ordered list of named columns, each with a visibility flag, and lets callers use it
 * like a dictionary keyed by name, with list order as column order. Visible positions are counted
 * over visible entries only; header arrays, sort-column mapping and item lookups all rely on that
 * count. Header labels pass through the resource translation and then the user translation.
 * Filling, ordering and custom-property updates go to a report column service taken from the IoC
 * container.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;

 
namespace QUADATO.Harness.Graphics.Renderables.Lib2D {
    [Serializable]
    [SerializedClass("tablecolumnsetting")]
    public class TableColumnSetting {

        [Serialized("name")]
        protected string _name;

        [Serialized("visible")]
        protected bool _visible;

        public TableColumnSetting() {
            _name = string.Empty;
            _visible = false;
        }

        public TableColumnSetting(string name, bool visible) {
            _name = name;
            _visible = visible;
        }

        public string Name { get { return _name; } set { _name = value; } }
        public bool Visible { get { return _visible; } set { _visible = value; } }

        public TableColumnSetting Clone(){
            return new TableColumnSetting(_name, _visible);
        }

    }


    [Serializable]
    [SerializedClass("tableColumns")]
    public class TableColumns:List<TableColumnSetting>, ICustomSerializable, ITableColumns {
        /// <summary>
        /// Returned by GetVisibleIndexOfColumn when no visible entry has the name.
        /// </summary>
        public static readonly int INVALID_COLUMN_INDEX = -1;

        protected const string SHORT = "X";

        public TableColumns() {}
        public TableColumns(bool init) {
            if(init) Init();
        }

        /// <summary>
        /// Resolved from the container again on every access.
        /// </summary>
        protected Core.Interfaces.IReportColumnServiceForNailboard ReportColumnService { get { return QUADATO.Harness.Common.IoC.SimpleIoCContainer.GetInstance<Core.Interfaces.IReportColumnServiceForNailboard>(null); } }

        //Dictionary interface
        public IEnumerable<string> Keys { get { return this.Select((tcs) => tcs.Name); } }


        /// <summary>
        /// Sets visibility on an existing name or appends a new entry, so names added this way stay
        /// unique; List.Add with a setting does no such check.
        /// </summary>
        public void Add(string name, bool visible) {
            if(ContainsKey(name)) this[name].Visible = visible;
            else Add(new TableColumnSetting(name, visible));
        }

        public bool ContainsKey(string key) {
            return this.Any((tcs) => tcs.Name == key);
        }
        /// <summary>
        /// First entry with the name, or null if there is none.
        /// </summary>
        public TableColumnSetting this[string name] {
            get { return this.FirstOrDefault((tcs) => tcs.Name == name); }
        }

        /// <summary>
        /// The array is sized to the visible count or the total count. Lookups by key use the first
        /// entry with that name.
        /// </summary>
        public string[] GetHeader(bool visibleOnly){
            int column = 0;
            //if only visibles are desired, length is countColumns
            string[] res = ( visibleOnly? new string[ColsCount()]:new string[AllColsCount()]);
            //iterate all columns
            foreach(string key in Keys) {
                //must not be null or empty
                if(!string.IsNullOrEmpty(key) && ContainsKey(key)) {
                    //if all columns should be shown, or column is visible
                    if((!visibleOnly) || this[key].Visible) {
                        //determine column name (with first translation)
                        string cname=key;
                        // The label starts as the key and takes the Nailboard resource string, or
                        // else the general one. A user translation then overrides it, and the
                        // general user translation wins when both exist.
                        if(LRS.Instance.ContainsString("Nailboard", key))
                            cname = LRS.Instance["Nailboard",key,key];
                        else if(LRS.Instance.ContainsString(key))
                            cname = LRS.Instance[key,key];
                        //second translation
                        if( Core.Lrs.UserTranslation.Instance.ContainsString("Nailboard", key) )
                            cname = Core.Lrs.UserTranslation.Instance["Nailboard",key];
                        if( Core.Lrs.UserTranslation.Instance.ContainsString(key) )
                            cname = Core.Lrs.UserTranslation.Instance[key];
                        //if we are in the bounds of the string array, write it
                        if( column <= res.Length - 1 )
                            res[column++] = cname;
                    }
                }
            }
            // Slots stay null where entries were skipped for an empty name, e.g. three visible
            // columns, one of them unnamed, leave the last slot null.
            return res;
        }

        public string[] GetHeader(){
            return GetHeader(true);
        }


        /// <summary>
        /// Maps a sort index from the old visible order to the same column's index in this table's
        /// visible order. E.g. old columns A, B (hidden), C with index 1 pick C, which is then
        /// looked up here. A negative index, or a column that is missing or hidden here, gives -1.
        /// </summary>
        public int GetNewSortColumn(int oldInd, TableColumns oldCols) {
            if(oldInd <0)
                return -1;
            int newInd = -1;
            string oldColName = string.Empty;
            int count = 0;
            foreach(string key in oldCols.Keys) {
                if(oldCols[key].Visible) {
                    count++;
                }
                if(count == oldInd + 1) { //+1, because starting from 0
                    oldColName = key;
                    break;
                }
            }
            int tempCount = 0;
            foreach(string key in GetVisibleColumns()) {
                if( key.Equals(oldColName)) {
                    newInd = tempCount;
                    break;
                }
                tempCount++;
            }
            return newInd;
        }


        public IEnumerable<string> GetVisibleColumns() {
            // Returns a list copy; each name's visibility comes from its first entry.
            return Keys.Cast<string>().Where((key)=>this[key].Visible).ToList();
        }
        public bool IsColumnVisible(string colName) {
            return Keys.Cast<string>().Where((key)=>key.Equals(colName) && this[key].Visible).Any();
        }

        /// <summary>Counts the columns.</summary>
        /// <returns>The number of columns.</returns>
        public int ColsCount() {
            return this.Count((use) => use.Visible);
        }
        public int AllColsCount() {
            return Count;
        }
        
        /// <summary>SetCols to false.</summary>
        public void ClearCols() {
            // Keys are copied first, then each name's first entry is hidden.
            foreach(string key in this.Keys.ToList()) {
                this[key].Visible = false;
            }
        }

        /// <summary>
        /// Rebuilds the list in the given order from each triple's Text and Value, then appends
        /// every previous name not present as hidden. E.g. A, B, C with input C visible and A
        /// hidden becomes C, A, then B hidden.
        /// </summary>
        public void InitiateFromTableColumnSettings(IEnumerable<Core.Common.StringBoolStringTriple> columnSetings) {
            List<TableColumnSetting> origTable = new List<TableColumnSetting>();
            this.ForEach((tcs)=>origTable.Add(tcs.Clone()));
            Clear();
            columnSetings.ForEach((pair) => { Add(new TableColumnSetting(pair.Text, pair.Value)); });
            foreach(TableColumnSetting origITem in origTable) {
                if ( !ContainsKey( origITem.Name ) ) {
                    Add( origITem.Name, false );
                }
            }
        }

        /// <summary>
        /// Entry at the given position among visible entries, or null if there are fewer.
        /// </summary>
        public TableColumnSetting GetVisibleItem(int index) {
            int count = 0;
            foreach(TableColumnSetting tc in this) {
                if(tc.Visible){
                    if(count == index)
                        return tc;
                    else
                        count++;
                }
            }
            return null;
        }

        /// <summary>
        /// Position among visible entries; hidden or unknown names give INVALID_COLUMN_INDEX.
        /// </summary>
        public int GetVisibleIndexOfColumn(string columnName) {
            int count = 0;
            foreach(TableColumnSetting tc in this) {
                if(tc.Visible){
                    if(tc.Name == columnName)
                        return count;
                    else
                        count++;
                }
            }
            return INVALID_COLUMN_INDEX;
        }

        public void UpdateCustomPropsList(object flexNailboard) {
            ReportColumnService.UpdateColumnsList(this, flexNailboard);
        }

        /// <summary>
        /// Each setting is copied, so edits to the clone's entries leave this table unchanged.
        /// </summary>
        public virtual object Clone() {
            TableColumns clone = new TableColumns();
            this.ForEach((tcs)=> clone.Add(tcs.Clone()));
            return clone;
        }

        protected virtual List<string> GetColOrder() {
            return ReportColumnService.GetColOrder(this);
        }

        public virtual void Init() {
            ReportColumnService.GetColumns(this);
        }

        #region ICustomSerializable Members
        public void AfterDeserialize() {}
        public void AfterSerialize() {}
        /// <summary>
        /// Cleared before loading so deserialized entries don't add to ones already present.
        /// </summary>
        public void BeforeDeserialize() {
            this.Clear();
        }
        public void BeforeSerialize() {}
        /// <summary>
        /// Every field is serialized.
        /// </summary>
        public bool ShouldSerialize(string fieldName) {
            return true;
        }
        #endregion
    }

    
}
