/*
 * Two save states: Completed is zero and SaveAsDraft is one.
 */
namespace ZenveZa
{
    public enum DraftStatus
    {
        Completed = 0,
        SaveAsDraft = 1
    }
}
