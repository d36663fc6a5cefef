/*
 * Three app lifecycle states: Resumed is zero, Paused one, Started two.
 */
namespace ZenveZa
{
    public enum AppState
    {
        Resumed = 0,
        Paused = 1,
        Started = 2
    }
}
