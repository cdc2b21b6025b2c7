/*
 * Keeps the signed-in session alive by refreshing the auth token, with the stored user name and
 * refresh token, each time the timer manager schedules it. It runs at Critical priority, every 60
 * ticks by default. StartAuthenticatedSession re-registers it with TimerManager so that a new
 * interval takes effect; registration itself does no work.
 */
using System;
using System.Threading.Tasks;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Utilities.TimerActivities;
using DALSALIN.Mobile.Services;

namespace DALSALIN.Mobile.Utilities
{
    public class SessionTimerActivity : ISessionTimerActivity
    {
        private int desiredTimerInterval = 60;
        public int DesiredTimerInterval => desiredTimerInterval;
        public ActivityPriority Priority => ActivityPriority.Critical;

        private IAuthenticationService authenticationService;
        private IDalsalinNavigationService navigationService;
        private ICredentialsService credentialsService;
        public SessionTimerActivity(IDalsalinNavigationService navigationService, IAuthenticationService authenticationService, ICredentialsService credentialsService)
        {
            this.credentialsService = credentialsService;
            this.authenticationService = authenticationService;
            this.navigationService = navigationService;
        }

        public Task<bool> OnRegistration(int index)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns true without refreshing when no credentials are stored; a failed refresh is
        /// logged and returns false.
        /// </summary>
        public async Task<bool> OnScheduleAsync()
        {
            try
            {
                if (credentialsService.DoCredentialsExist)
                {
                    await authenticationService.RefreshAuthToken(credentialsService.UserName, credentialsService.RefreshToken);
                }
                return true;
            }
            catch (Exception ex)
            {

                App.Telemetry.Error(ex, GetType(), nameof(OnScheduleAsync));
                return false;
            }
        }

        public bool OnStopOrCompletion()
        {
            return true;
        }

        /// <summary>
        /// Unregistering first is needed because RegisterTimerActivity ignores an activity already
        /// in the list and sets the countdown only when it adds one. Re-adding starts a fresh
        /// countdown of expirationTime ticks, and later resets reuse the new interval.
        /// </summary>
        public void StartAuthenticatedSession(int expirationTime)
        { 
            TimerManager.TimerManagerInstance.UnRegisterTimerActivity(this);
            desiredTimerInterval = expirationTime;
            TimerManager.TimerManagerInstance.RegisterTimerActivity(this);
        }
        
    }
}
