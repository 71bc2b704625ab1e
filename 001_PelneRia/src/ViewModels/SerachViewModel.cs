/*
 * The class is exported through MEF as SerachViewModel and receives a window manager by
 * constructor injection. It fetches the event aggregator from IoC and subscribes itself, and holds
 * no other state.
 */
using System;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using PelneRia.Services;

namespace PelneRia.ViewModels
{
    [Export(typeof(SerachViewModel))]
    public class SerachViewModel : PropertyChangedBase
    {
        readonly IEventAggregator _event;
        readonly IWindowManager _windowManager;
        [ImportingConstructor]
        public SerachViewModel(IWindowManager windowManager)
        {
            _windowManager = windowManager;
            _event = IoC.Get<IEventAggregator>();

            _event.Subscribe(this);

        }
    }
}
