using System;
using System.Collections.Generic;

namespace Solbetor.Kinematic.Engine
{
    public partial class YuKiHumanMotorBehaviour
    {
        /// <summary>
        /// The motor turns with the look direction while any of these holds (a carrier adds one
        /// while it carries).
        /// </summary>
        public List<Func<bool>> RotationModeAsLookingCondition { get; } = new List<Func<bool>>();
    }
}
