/*
 * Serves as a shared abstract base for splice column sets on top of ConnectableTableCols. Its Init
 * and GetColOrder only defer to the base, giving subclasses a common type to derive from.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    public abstract class SpliceColumns : ConnectableTableCols
    {
        public SpliceColumns() : base() { }

        public SpliceColumns(bool init) : base(init) { }

        public override void Init()
        {
            base.Init();
        }

        protected override List<string> GetColOrder()
        {
            return base.GetColOrder();
        }
    }
}
