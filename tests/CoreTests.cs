/*
 * Checks small core types: a list of value-holder lists and its clone, a dimension's text after
 * measuring its points, change notifications from a value holder, and delivery and removal of
 * named events.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Events;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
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
            // Changing the copy must leave the original at 0.5, so the clone holds its own holders
            // rather than sharing them.
            copy[1][0].NumVal = 2;

            Assert.Equal(1, copy.DefaultIndex);
            Assert.Equal(0.5, lists[1][0].NumVal);
            Assert.Equal("w", copy[1][0].Name);
            Assert.Equal((int)UNIT.MM, copy[1][0].UNIT);
        }

        [Fact]
        public void R2DDimension_ShowsItsLengthInTheUnitOfItsText()
        {
            // The measured points lie 0.5 apart ((0.3, 0.4) from the origin), and the text "25 cm"
            // sets the unit to show.
            var dim = new R2DDimension(new Point3(0f, 0f, 0f), new Point3(0.3f, 0.4f, 0f), new Point3(0f, 1f, 0f), DimOrientation.INVALID, false, "25 cm", TextBrackets.None, FlexFont.Default, false);
            Assert.Equal("25 cm", dim.Text);

            dim.ComputeValueFromPosition();

            // 0.5 shown in centimetres reads "50 cm", in the unit of the old text.
            Assert.Equal("50 cm", dim.Text);
        }

        [Fact]
        public void ValueHolder_TellsItsListenersOfRealChangesOnly()
        {
            var vh = new ValueHolder(0.5, UNIT.MM);
            var changed = new List<string>();
            // Records the property name with the holder's text at the moment of the event.
            vh.PropertyChanged += (s, e) => changed.Add(e.PropertyName + "=" + vh);

            // Setting the value and unit the holder already has must raise nothing.
            vh.NumVal = 0.5;
            vh.UNIT = (int)UNIT.MM;
            vh.NumVal = 0.25;
            vh.UNIT = (int)UNIT.CM;

            // 0.25 is shown as 250 mm, then as 25 cm once the unit changes.
            Assert.Equal(new[] { "NumVal=250 mm", "UNIT=25 cm" }, changed);
        }

        [Fact]
        public void EventProvider_DeliversANamedEventOnlyToItsHandlers_UntilDeRegister()
        {
            // as the graphics controls do: registered by method, deregistered by a new delegate of that method
            var events = new EventProvider();
            events.Register(NamedEvents.SettingsChanged, OnSettingsChanged);

            // This uses the other spelling of the event's name, and the handler still receives
            // "first".
            events.Invoke(NamedEvents.SETTINGS_CHANGED, this, "first");
            events.Invoke(NamedEvents.PositionChanged, this, "other");
            // A fresh delegate for the same method and target compares equal, so it removes the
            // registered one.
            events.DeRegister(NamedEvents.SettingsChanged, new EPEventHandler(OnSettingsChanged));
            events.Invoke(NamedEvents.SettingsChanged, this, "after");

            Assert.Equal(new object[] { "first" }, _got);
        }

        /// <summary>
        /// xUnit makes a new class instance per test, so this list starts empty in each.
        /// </summary>
        private readonly List<object> _got = new List<object>();

        private void OnSettingsChanged(object sender, EPEventArg e)
        {
            _got.Add(e.Data);
        }
    }
}
