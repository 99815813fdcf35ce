// Stand-in for UniRx, written for this build: a reactive bool and the main-thread dispatcher.
using System;

namespace UniRx
{
    public class BoolReactiveProperty
    {
        public BoolReactiveProperty(bool initialValue)
        {
            Value = initialValue;
        }

        public bool Value { get; set; }
    }

    public static class MainThreadDispatcher
    {
        /// <summary>Runs the action on the main thread in the next frame.</summary>
        public static void Post(Action<object> action, object state)
        {
            UnityStub.Host.Post(() => action(state));
        }
    }
}
