/*
 * List of value-holder rows that also remembers which row to show first, clamping that index
 * against the current row count.
 */
using System.Collections.Generic;
using QUADATO.Harness.Core.Props.Collections;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    public class ValueHolderListList : List<ValueHolderList>
    {
        private int _defInd;

        public int DefaultIndex
        {
            // The constructor stores the index before rows are added, so it is checked against
            // Count on each read.
            get { return _defInd < 0 || _defInd >= Count ? 0 : _defInd; }
            set
            {
                _defInd = ((value >= 0) && (value < Count)) ? value : 0;
            }
        }

        public ValueHolderListList(int defaultIndex)
        {
            this._defInd = defaultIndex;
        }

        public ValueHolderListList Clone()
        {
            // Keeps the raw stored index and calls Clone on each row.
            var _list = new ValueHolderListList(_defInd);
            foreach( var x in this)
            {
                _list.Add(x.Clone());
            }
            return _list;
        }
    }
}
