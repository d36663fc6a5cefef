/*
 * Contract for showing a progress indicator for an SACProgressMessage and dismissing it.
 */
namespace ZenveZa
{
    public interface IProgessBarManager
    {
        void ShowProgressBar(SACProgressMessage progressMessage);
        void DismissProgressBar();
    }
}
