/*
 * Debug server panel with handlers for account and social network actions. Facebook linking runs
 * as a callback chain: login, then a Graph request for the user's profile fields, then linking the
 * account and passing age and gender to analytics. Each step catches its own exceptions and only
 * logs them, so a failure ends the chain without surfacing to the caller. The logout handlers
 * unlink the account on the login server and sign out of the provider.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace Brimedor.Debug
{
    public class DebugServerPanel : AbstractDebugComponentPanel<DebugServerPanel>
    {
        protected override void CreateComponents()
        {
            // Nothing is built without a logged-in account.
            if (LoginServer.Instance.Account == null)
                return;
        }

        private void OnCollectDailyGames()
        {
            DailyGems.Collect();
        }

        private void OnClearAccountId()
        {
        }

        private void OnLoginToFacebook()
        {
            try
            {
                // Null is passed as the permissions list; the result arrives in OnFacebookLogin.
                FB.LogInWithReadPermissions(null, OnFacebookLogin);
            }
            catch (Exception e)
            {
                Log.Error(LogTag.Debug, ErrorCode.NullReference, "Exception when authenticating local player with Facebook: " + e, this);
            }
        }

        private void OnFacebookLogin(ILoginResult loginResult)
        {
            try
            {
                // The request is made regardless of what the login result holds; the profile
                // arrives in OnFacebookMe.
                FB.API("/me?fields=id,first_name,age_range,gender", HttpMethod.GET, OnFacebookMe);
            }
            catch (Exception e)
            {
                Log.Error(LogTag.Debug, ErrorCode.NullReference, "Exception when getting me from Facebook: " + e, this);
            }
        }

        private void OnFacebookMe(IGraphResult graphResult)
        {
            try
            {
                var resultDict = graphResult.ResultDictionary;
                var userId = resultDict.TryGetValue("id");
                // Missing fields become null strings instead of throwing.
                string sUserId = (userId != null ? userId.ToString() : null);
                var firstName = resultDict.TryGetValue("first_name");
                string sName = firstName != null ? firstName.ToString() : null;
                Singleton<LoginServer>.Instance.LinkSocialNetwork("Facebook", sUserId, sName);

                Dictionary<string, object> ageRange;
                int min;
                // Age is set only when age_range is a dictionary that holds an int min; otherwise
                // analytics age is left untouched.
                if (resultDict.TryGetValue("age_range", out ageRange) && ageRange.TryGetValue("min", out min))
                {
                    AnalyticsService.SetAge(min);
                }

                var gender = resultDict.TryGetValue("gender");
                string sGender = gender != null ? gender.ToString() : null;
                // Gender is sent even when it is absent, as null.
                AnalyticsService.SetGender(sGender);
            }
            catch (Exception e)
            {
                Log.Error(LogTag.Debug, ErrorCode.NullReference, "Exception when getting me from Facebook: " + e, this);
            }
        }

        private void OnLogoutFromFacebook()
        {
            // The current token's user id is read before FB.LogOut ends the session, so these two
            // calls must stay in this order.
            Singleton<LoginServer>.Instance.UnlinkSocialNetwork("Facebook", AccessToken.CurrentAccessToken.UserId);
            FB.LogOut();
        }

        private void OnLogoutFromPlayGames()
        {
            Prime31.PlayGameServices.signOut();
            Singleton<LoginServer>.Instance.UnlinkSocialNetwork("PlayGames", SocialUtil.PlayGamesId);
        }

        private void OnAlwaysReturnMultipleAccountsToggled(bool b)
        {
        }

        private void OnServerToggled(bool b)
        {
        }

        private void OnServerChanged(string s)
        {
                // Written straight into DebugSettings on every change.
                Singleton<DebugSettings>.Instance.ServerAddress = s;
        }
    }
}
