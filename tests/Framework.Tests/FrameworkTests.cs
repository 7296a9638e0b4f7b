/*
 * Tests the shared UI framework pieces: DelegateCommand, property-change notification through
 * SelectionItem and PropertyChangedHandler, the DWM helper's result checks and composition
 * queries, and hex-string parsing. The handler tests show that a registration is keyed by the
 * property named in its lambda, and that a null property name reaches every registered handler.
 * DwmTests swaps the global Trace listeners for a collector in its constructor and puts them back
 * in Dispose, which xUnit calls after each test, so the helper's alerts can be counted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Torritix.FeatureEnhancementPack.Common.Framework.Commands;
using Torritix.FeatureEnhancementPack.Common.Framework.Domain;
using Torritix.FeatureEnhancementPack.Common.Framework.Extensions;
using Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper;
using Xunit;

namespace Framework.Tests
{
    public class CommandTests
    {
        [Fact]
        public void ExecuteRunsTheAction()
        {
            int runs = 0;
            new DelegateCommand(() => runs++).Execute(null);
            Assert.Equal(1, runs);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CanExecuteFollowsTheFunctionAndIsTrueWithout(bool allowed)
        {
            // Without a predicate, CanExecute is true.
            Assert.True(new DelegateCommand(() => { }).CanExecute(null));
            Assert.Equal(allowed, new DelegateCommand(() => { }, () => allowed).CanExecute(null));
        }
    }

    public class ViewModelTests
    {
        [Fact]
        public void SetterRaisesPropertyChangedWithTheMemberName()
        {
            var item = new SelectionItem<string>();
            var names = new List<string>();
            item.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            item.IsSelected = true;
            item.Item = "x";
            // Each setter raises the event once, in order, named after its property.
            Assert.Equal(new[] { "IsSelected", "Item" }, names);
        }

        [Fact]
        public void HandlerRunsOnlyForItsPropertyWithTheSourceAndTheLastRegistrationWins()
        {
            var item = new SelectionItem<int>();
            var calls = new List<string>();
            var handler = new PropertyChangedHandler<SelectionItem<int>>(item);
            // The second registration for IsSelected replaces this one, so "first" never appears.
            handler.RegisterHandler(() => item.IsSelected, s => calls.Add("first"));
            handler.RegisterHandler(() => item.IsSelected, s => calls.Add(s == item ? "second" : "other"));
            // No handler is registered for IsEnabled, so this change runs nothing.
            item.IsEnabled = true;
            item.IsSelected = true;
            // A single "second" shows the handler received the item itself as its source.
            Assert.Equal(new[] { "second" }, calls);
        }

        class AllChanged : System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public int Value { get; set; }
            /// <summary>
            /// A null property name is the INotifyPropertyChanged way of saying that every property
            /// changed.
            /// </summary>
            public void Raise() { PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(null)); }
        }

        [Fact]
        public void ANullPropertyNameRunsEveryHandler()
        {
            var source = new AllChanged();
            int calls = 0;
            new PropertyChangedHandler<AllChanged>(source).RegisterHandler(() => source.Value, s => calls++);
            source.Raise();
            // One registration gives one call.
            Assert.Equal(1, calls);
        }
    }

    public class DwmTests : IDisposable
    {
        class Collector : TraceListener
        {
            /// <summary>
            /// Only WriteLine is recorded, so each alert counts as one line.
            /// </summary>
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { Lines.Add(message); }
        }

        readonly TraceListener[] saved;
        readonly Collector alerts = new Collector();

        public DwmTests()
        {
            // Copies the current listeners so that Dispose can restore them.
            saved = new TraceListener[Trace.Listeners.Count];
            Trace.Listeners.CopyTo(saved, 0);
            Trace.Listeners.Clear();
            Trace.Listeners.Add(alerts);
        }

        public void Dispose()
        {
            Trace.Listeners.Clear();
            Trace.Listeners.AddRange(saved);
            // ThrowExceptionTypes is static, so it is reset to keep a test that sets it from
            // affecting the others.
            Dwm.ThrowExceptionTypes = DwmExceptionTypes.None;
        }

        [Fact]
        public void SuccessIsSilentAndFailureIsOnlyAlerted()
        {
            NativeMethods.SUCCEEDED(NativeMethods.S_OK);
            Assert.Empty(alerts.Lines);
            // A failure code produces one traced line and no exception.
            NativeMethods.SUCCEEDED(unchecked((int)0x80263001));
            Assert.Single(alerts.Lines);
        }

        [Fact]
        public void FailureThrowsWhenFlaggedAndNobodyTakesTheAlert()
        {
            Dwm.ThrowExceptionTypes = DwmExceptionTypes.DesktopWindowManager;
            // With the flag set, a failure is still only alerted while a listener is present.
            NativeMethods.SUCCEEDED(-1);
            Trace.Listeners.Clear();
            // Once no listener is left, the same failure throws DwmException.
            Assert.Throws<DwmException>(() => NativeMethods.SUCCEEDED(-1));
        }

        [Fact]
        public void CompositionIsOffWhereThereIsNoDwm()
        {
            // On the test host the feature is unavailable and composition reports off.
            Assert.False(Dwm.IsFeatureAvailable());
            Assert.False(Dwm.Composition.Enabled);
            Assert.False(new DwmEventArgs(DwmEvent.CompositionChanged).CompositionEnabled);
        }
    }

    public class StringExtensionTests
    {
        [Fact]
        public void HexPairsBecomeBytesAndOddLengthIsRejected()
        {
            // Two hex digits per byte, in either case.
            Assert.Equal(new byte[] { 0x0A, 0xFF }, "0aFF".ToBytesFromHex());
            // An odd number of digits throws ArgumentException.
            Assert.Throws<ArgumentException>(() => "abc".ToBytesFromHex());
        }
    }
}
