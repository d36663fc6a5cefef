/*
 * Internal contract with one asynchronous rating check that returns a bool.
 */
using System.Threading.Tasks;

namespace ZenveZa.Services
{
	internal interface IAppRatingCheckerService
	{
		Task<bool> CheckForRatingAsync();
	}
}
