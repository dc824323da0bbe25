/*
 * An ISensor writes the facts it observes into a given world state; BaseSensor does this by
 * calling the delegate it was built with on that same state.
 */
using System;

namespace Modules.GOAP
{
    /// <summary>Writes facts it observes into the world state.</summary>
    public interface ISensor
    {
        void Sense(LocalState worldState);
    }

    public class BaseSensor : ISensor
    {
        private readonly Action<LocalState> _work;

        public BaseSensor(Action<LocalState> work)
        {
            _work = work;
        }

        public void Sense(LocalState worldState) => _work(worldState);
    }
}
