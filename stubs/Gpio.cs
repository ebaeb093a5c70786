// Stand-in for the host's GPIO execution builder: pin levels are kept per node in memory.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Builders.Private.LogicalBuilders
{
    /// <summary>
    /// Execution builder that acts on the pins of its target nodes.
    /// </summary>
    public class Gpio : IGpio
    {
        static readonly ConditionalWeakTable<Node, Dictionary<uint, bool>> _levels = new ConditionalWeakTable<Node, Dictionary<uint, bool>>();

        readonly List<Node> _targets;

        public Gpio(List<Node> defaultDevices)
        {
            _targets = defaultDevices;
        }

        public bool Read(uint pin)
        {
            bool level;
            Dictionary<uint, bool> pins = _levels.GetOrCreateValue(_targets[0]);
            lock (pins)
            {
                return pins.TryGetValue(pin, out level) && level;
            }
        }

        public void Write(uint pin, bool level)
        {
            foreach (Node node in _targets)
            {
                Dictionary<uint, bool> pins = _levels.GetOrCreateValue(node);
                lock (pins)
                {
                    pins[pin] = level;
                }
            }
        }
    }
}
