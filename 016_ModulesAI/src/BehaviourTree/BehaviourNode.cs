namespace Modules.BehaviourTree
{
    public enum BehaviourResult
    {
        Success,
        Failure,
        Running
    }

    public interface IBehaviourNode
    {
        BehaviourResult Run(float deltaTime);
        void Abort();
    }

    /// <summary>
    /// A node that is enabled on its first run, updated while it runs, and disabled when it ends
    /// (Success or Failure) or is aborted.
    /// </summary>
    public abstract class BehaviourNode : IBehaviourNode
    {
        private bool _isRunning;

        public BehaviourResult Run(float deltaTime)
        {
            if (!_isRunning)
            {
                _isRunning = true;
                OnEnable();
            }

            var result = OnUpdate(deltaTime);
            if (result != BehaviourResult.Running)
            {
                _isRunning = false;
                OnDisable();
            }

            return result;
        }

        /// <summary>Stops a running node; a node that is not running is left alone.</summary>
        public void Abort()
        {
            if (!_isRunning) return;
            _isRunning = false;
            OnAbort();
            OnDisable();
        }

        protected abstract BehaviourResult OnUpdate(float deltaTime);
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnAbort() { }
    }
}
