using System;
using System.Collections.Generic;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    public class CoreTests
    {
        [Fact]
        public void ValueHolderListList_Clone_CopiesTheHolders()
        {
            var lists = new ValueHolderListList(1) { new ValueHolderList(2), new ValueHolderList { new ValueHolder(0.5, UNIT.MM) { Name = "w" } } };

            ValueHolderListList copy = lists.Clone();
            copy[1][0].NumVal = 2;

            Assert.Equal(1, copy.DefaultIndex);
            Assert.Equal(0.5, lists[1][0].NumVal);
            Assert.Equal("w", copy[1][0].Name);
            Assert.Equal((int)UNIT.MM, copy[1][0].UNIT);
        }

        [Fact]
        public void Property_Parse_ChangesTheValueHolder_InSIUnits_AndTellsItsListeners()
        {
            var prop = new Property(UNIT_CLASS.LENGTH, new ValueHolder(0.0, UNIT.MM));
            var changed = new List<string>();
            prop.ValueHolder.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            string shown;
            Assert.True(prop.Parse("25 cm", out shown));

            Assert.Equal(0.25, prop.ValueHolder.NumVal, 9);
            Assert.Equal("25 cm", shown);
            Assert.Equal(new[] { "UNIT", "NumVal" }, changed);
            Assert.Equal("250 mm", new ValueHolder(0.25, UNIT.MM).ToString());
            Assert.Equal("90 °", new ValueHolder(Math.PI / 2, UNIT.DEG).ToString());

            changed.Clear();
            prop.ValueHolder.NumVal = 0.25;
            Assert.False(prop.Parse("25 parsecs", out shown));
            Assert.Empty(changed);
        }

        [Fact]
        public void EventProvider_DeliversANamedEventOnlyToItsHandlers_UntilDeRegister()
        {
            var provider = new EventProvider();
            var got = new List<object>();
            EPEventHandler onSettings = (s, e) => got.Add(e.Data);
            provider.Register(NamedEvents.SettingsChanged, onSettings);

            provider.Invoke(NamedEvents.SETTINGS_CHANGED, this, "first");
            provider.Invoke(NamedEvents.PositionChanged, this, "other");
            provider.DeRegister(NamedEvents.SettingsChanged, onSettings);
            provider.Invoke(NamedEvents.SettingsChanged, this, "after");

            Assert.Equal(new object[] { "first" }, got);
        }
    }
}
