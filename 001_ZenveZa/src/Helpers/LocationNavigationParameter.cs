/*
 * Plain holder for a single settable integer LocationType value.
 */
namespace ZenveZa.Helpers
{
    public class LocationNavigationParameter
    {
        public int LocationType { get; set; }
    }
}
