/*
 * Lets a caller report one advise event through Add.
 */
namespace Matrix.Workstation.AdviseEvents
{
    internal interface IAdviseEventReporter
    {
        void Add(AdviseEvent adviseEvent);
    }
}
