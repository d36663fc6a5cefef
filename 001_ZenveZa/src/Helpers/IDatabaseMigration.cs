/*
 * Contract with one parameterless method that performs a database migration.
 */
namespace ZenveZa.Helpers
{
    public interface IDatabaseMigration
    {
        void PerformMigration();
    }
}
