// Stand-in for MvvmCross (not served here): the one setup of an Android app. The first activity (or whoever
// asks first) creates the app's Setup class, gives it the context, and initializes it once.
using System;
using Android.Content;
using MvvmCross.Core;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>A setup that runs on Android and needs the context before it is initialized.</summary>
    public interface IMvxAndroidSetup
    {
        void PlatformInitialize(Context context);
    }

    public class MvxAndroidSetupSingleton
    {
        static readonly object s_lock = new object();
        static MvxAndroidSetupSingleton s_instance;

        MvxAndroidSetupSingleton(MvxSetup setup)
        {
            Setup = setup;
        }

        /// <summary>The app's setup (its class named Setup).</summary>
        public MvxSetup Setup { get; }

        /// <summary>
        /// Creates the singleton on the first call: the app's Setup class is made and given the context
        /// (an activity gives itself). Later calls return the same singleton.
        /// </summary>
        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context context)
        {
            lock (s_lock)
            {
                if (s_instance == null)
                {
                    var setupType = MvxSetup.FindSetupType()
                        ?? throw new InvalidOperationException("No class named Setup deriving from MvxSetup is loaded.");
                    var setup = (MvxSetup)Activator.CreateInstance(setupType);
                    if (setup is IMvxAndroidSetup androidSetup)
                        androidSetup.PlatformInitialize(context);
                    s_instance = new MvxAndroidSetupSingleton(setup);
                }

                return s_instance;
            }
        }

        /// <summary>Initializes the setup once; later calls return at once.</summary>
        public void EnsureInitialized()
        {
            Setup.EnsureInitialized();
        }
    }
}
