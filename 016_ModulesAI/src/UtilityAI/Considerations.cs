namespace Modules.UtilityAI
{
    /// <summary>
    /// Scores one input through its curve; when the input is not available the consideration
    /// gives no score.
    /// </summary>
    public abstract class AbstractConsideration
    {
        private readonly ICurve _curve;

        protected AbstractConsideration(ICurve curve)
        {
            _curve = curve;
        }

        public bool TryScore(out double score)
        {
            if (!TryGetValue(out var value))
            {
                score = 0d;
                return false;
            }

            score = _curve.Evaluate(value);
            return true;
        }

        protected abstract bool TryGetValue(out double value);
    }

    public delegate bool ConsiderationValue(out double value);

    /// <summary>A consideration whose input comes from a method.</summary>
    public sealed class BaseConsideration : AbstractConsideration
    {
        private readonly ConsiderationValue _value;

        public BaseConsideration(ICurve curve, ConsiderationValue value) : base(curve)
        {
            _value = value;
        }

        protected override bool TryGetValue(out double value) => _value(out value);
    }

    /// <summary>
    /// A choice's score: its consideration's score, or a fixed weight that is always available.
    /// </summary>
    public sealed class Decision
    {
        private readonly AbstractConsideration _consideration;
        private readonly double _weight;

        public Decision(AbstractConsideration consideration)
        {
            _consideration = consideration;
        }

        public Decision(float weight)
        {
            _weight = weight;
        }

        public bool TryScore(out double score)
        {
            if (_consideration != null) return _consideration.TryScore(out score);
            score = _weight;
            return true;
        }
    }
}
