/*
 * Defines a shared holder for navigation values and a presentation hint that names the type a
 * presenter should navigate to.
 */
using System;
namespace ZenveZa
{
    public class INavigationParameter
    {
        public object Parameter { get; set; }

        public int? ID { get; set; }
        public string MessageString { get; set; }
    }
    public class RandomNavigationHint : MvvmCross.ViewModels.MvxPresentationHint
    {
        /// <summary>
        /// Passes null to the base hint, so the hint carries no values other than
        /// NavigateToClassName.
        /// </summary>
        public RandomNavigationHint(Type _navigateToClassName) : base(null)
        {
            NavigateToClassName = _navigateToClassName;
        }

        public Type NavigateToClassName { get; set; }

    }
}
