// Stands in for the project's social sign-in wrapper (SocialManager.ISocial, over Google Play Games): no sign-in
// service is there, so the player is never authenticated and a sign-in attempt always fails.
using System;

namespace SocialManager
{
    public static class ISocial
    {
        /// <summary>Always false: nobody is signed in.</summary>
        public static bool IsAuthenticated()
        {
            return false;
        }

        /// <summary>Answers false at once: signing in fails.</summary>
        public static void Authenticate(Action<bool> onResult)
        {
            onResult?.Invoke(false);
        }

        /// <summary>Empty: there is no signed-in account.</summary>
        public static string GetId()
        {
            return string.Empty;
        }
    }
}
