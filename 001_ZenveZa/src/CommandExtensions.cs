using System.Windows.Input;

namespace ZenveZa
{
    /// <summary>
    /// Lets the screens run a command that takes no parameter.
    /// </summary>
    public static class CommandExtensions
    {
        public static void Execute(this ICommand command)
        {
            command.Execute(null);
        }
    }
}
