/*
 * Leaf condition that carries network, node, device, device-type and status values. Its result is
 * simply the IsSatisfied flag, which is set from outside, XOR IsInverted.
 */
namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicCondition : LogicCondition
    {
        public int? Network { get; set; }

        public string Node { get; set; }

        public string Device { get; set; }

        public int? DeviceType { get; set; }

        public int? Status { get; set; }

        public bool IsOffnormal { get; set; }

        public bool IsSatisfied { get; set; }

        public override bool Evaluate()
        {
            return IsInverted ^ IsSatisfied;
        }
    }
}
