/*
 * Exercises the Smart Settings front page, main view and edit page view models against the real
 * provider, checking what each UI action writes to it. Mode state outlives any single view model:
 * a fresh FrontPageViewModel reads it back. So each test first turns its mode off. The Late helper
 * resolves the settings-code enum by name and calls members that take it through dynamic binding.
 * It also records events whose handler types can only be found by reflection.
 */
using System;
using System.Collections.Generic;
using BelsaZa;
using Torritix.FeatureEnhancementPack.SmartSettings.ViewModels;
using Xunit;

namespace SmartSettings.Tests
{
    /// <summary>
    /// BelsaZa.SettingTypeCodes is an embedded interop type (TypeIdentifier), which another assembly
    /// cannot name: members that use it are reached late-bound.
    /// </summary>
    static class Late
    {
        /// <summary>
        /// The enum is looked up by full name in the provider's own assembly, because the test
        /// assembly cannot name the type at compile time.
        /// </summary>
        static readonly Type Codes = typeof(SmartSettingsProvider).Assembly.GetType("BelsaZa.SettingTypeCodes");

        public static object Code(string name)
        {
            return Enum.Parse(Codes, name);
        }

        public static ModeInfo Mode(string name)
        {
            // Both the provider and the enum value go through dynamic, so the GetMode overload is
            // chosen at run time. Each call builds a new provider, so the tests read state that
            // persists beyond any one provider object.
            return ((dynamic)new SmartSettingsProvider()).GetMode((dynamic)Code(name));
        }

        /// <summary>Records the sender and args of each raise of the event.</summary>
        public static List<Tuple<object, EventArgs>> Record(object source, string eventName)
        {
            var raised = new Recorder();
            var ev = source.GetType().GetEvent(eventName);
            // A delegate of the event's own handler type is bound to the Recorder instance. Handle
            // must accept (object, EventArgs) for this to bind to that type.
            ev.AddEventHandler(source, Delegate.CreateDelegate(ev.EventHandlerType, raised, typeof(Recorder).GetMethod("Handle")));
            return raised;
        }

        public class Recorder : List<Tuple<object, EventArgs>>
        {
            public void Handle(object sender, EventArgs e)
            {
                Add(Tuple.Create(sender, e));
            }
        }
    }

    public class FrontPageTests
    {
        [Theory]
        [InlineData("OutdoorMode")]
        [InlineData("AirplaneMode")]
        public void TurningAModeOnAndOffSwitchesTheProviderAndTheTrayState(string mode)
        {
            // Starts from off, so the assertions hold whatever state a previous run left behind.
            Late.Mode(mode).TurnOff();
            var viewModel = new MainViewModel().FrontPageViewModel;
            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var working = new List<bool>();
            // The view model reports busy through this callback: true when a switch starts and
            // false when it ends.
            viewModel.SetWorking = w => working.Add(w);
            Action<bool> set = on =>
            {
                if (mode == "AirplaneMode") viewModel.IsAirplaneModeOn = on; else viewModel.IsOutdoorsModeOn = on;
            };

            set(true);
            Assert.Equal(true, Late.Mode(mode).ModeSetting.DesiredValue);
            Assert.True(viewModel.IsSmartSettingsOn);
            Assert.Contains("IsSmartSettingsOn", changed);
            // A new front page (the next start) reads the provider's state.
            Assert.True(new FrontPageViewModel().IsSmartSettingsOn);

            set(false);
            Assert.Equal(false, Late.Mode(mode).ModeSetting.DesiredValue);
            Assert.False(viewModel.IsSmartSettingsOn);
            // Two switches, each bracketed by true then false, give these four entries in order.
            Assert.Equal(new[] { true, false, true, false }, working);
        }

        [Fact]
        public void AirplaneModeSyncUpdatesTheFrontPageWithoutSwitchingTheProviderAgain()
        {
            Late.Mode("AirplaneMode").TurnOff();
            var viewModel = new FrontPageViewModel();

            // As App.AirplaneModeSync does for "set-airplanemode-on".
            viewModel.SyncOperation = true;
            viewModel.IsAirplaneModeOn = true;
            // With SyncOperation set, the setter changed only the view model. The provider
            // therefore still reports false below.
            viewModel.SyncOperation = false;

            Assert.True(viewModel.IsAirplaneModeAvailable);
            Assert.True(viewModel.IsAirplaneModeOn);
            Assert.Equal(false, Late.Mode("AirplaneMode").ModeSetting.DesiredValue);
        }
    }

    public class EditPageTests
    {
        [Fact]
        public void EditButtonReachesTheMainViewWithTheModeAndProvider()
        {
            var main = new MainViewModel();
            var raised = Late.Record(main, "TransitionToEdit");

            main.FrontPageViewModel.EditPresentationModeCommand.Execute(null);

            Assert.Same(main, raised[0].Item1);
            // Data1 carries the settings code of the edited mode, and Data2 carries the provider.
            Assert.Equal(Late.Code("PresentationMode"), ((dynamic)raised[0].Item2).Data1);
            Assert.IsType<SmartSettingsProvider>(((dynamic)raised[0].Item2).Data2);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BackReturnsToTheFrontPageAndReappliesAModeThatIsOn(bool isModeOn)
        {
            ModeInfo mode = Late.Mode("VideoMode");
            mode.TurnOff();
            var working = new List<bool>();
            // The error callback rethrows, so any failure the view model reports ends the test.
            var viewModel = new EditModeSettingsViewModel(mode, (key, ex, location) => { throw ex; }, w => working.Add(w), isModeOn);
            var back = Late.Record(viewModel, "TransitionBack");

            viewModel.Settings[0].DesiredValue = true;
            viewModel.BackCommand.Execute(null);

            Assert.Equal(Late.Code("VideoMode"), ((dynamic)back[0].Item2).Data);
            // Back turns the mode on again only when the page was opened with isModeOn true.
            Assert.Equal(isModeOn, Late.Mode("VideoMode").ModeSetting.DesiredValue);
            Assert.Equal(true, Late.Mode("VideoMode").Settings[0].DesiredValue);
            // Back brackets its work with true then false, once.
            Assert.Equal(new[] { true, false }, working);
        }
    }
}
