/*
 * Holds one normal or offnormal status choice, where id -1 means any and -2 means not applicable.
 * For offnormal entries, the cache passes the label without star and id suffix as sortName.
 */
namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicStatusViewModel : NamedValue
    {
        public NetLogicStatusViewModel(int id, string name, bool isSingleSided, string sortName = null) : base(id, name)
        {
            IsSingleSided = isSingleSided;
            SortName = sortName.DefaultIfEmpty(name);
        }

        public string SortName { get; }

        public bool IsSingleSided { get; }

        public bool IsAny => Id == -1;

        public bool IsNotApplicable => Id == -2;
    }
}
