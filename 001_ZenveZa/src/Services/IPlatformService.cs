/*
 * Contract for platform queries: mail account setup, showing an app rating view, the app version
 * and the build number.
 */
using System;
using System.Threading.Tasks;

namespace ZenveZa.Services
{
    public interface IPlatformService
    {
        Boolean IsMailAccountConfigured();

        Task<Boolean> DisplayAppRatingView();

        Version AppVersion { get; }

        String BuildNumber { get; }
    }
}
